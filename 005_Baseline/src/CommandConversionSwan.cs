/*
 * Adds an ArcMap toolbar command that runs the Swan model conversion, together with the COM hooks
 * that put it in the ArcMap command category. OnCreate stores the host application, and later
 * calls use it: Enabled checks the extension state through it, and both progress windows take
 * their owner handle from it. OnClick collects settings from a dialog, builds and validates the
 * model, and makes sure the Swan grid is available as RGF through ConvertGrdToRgf. It then, for
 * one elevation model only, lets CreateNewRooster rebuild the rooster geodatabase, and finally
 * executes the model. Both helpers hand their work to ExecuteFunctionConvertRgf, which runs an RGF
 * conversion with its own progress window while the outer one stays open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Baseline.Localization;
using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using Progressor;

namespace Baseline
{
    /// <summary>
    /// A button for running the Baseline Conversion Swan function.
    /// </summary>
    [Guid("63A8FA93-5E80-41FA-AE9B-B20723CE63E1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandConversionSwan")]
    public sealed class CommandConversionSwan : BaseCommand
    {
        #region Private construction

        /// <summary>
        /// Set in OnCreate from the hook; stays null when the hook is null or is not an
        /// IApplication.
        /// </summary>
        private IApplication application;

        #endregion Private construction

        #region Interface registration

        /// <summary>
        /// Required signature for ArcGIS to register the interface.
        /// </summary>
        /// <param name="registerType">The type to register.</param>
        [ComRegisterFunction]
        [ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            // Called during COM registration; the class GUID comes from the Guid attribute on this
            // class.
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Required signature for ArcGIS to unregister the interface.
        /// </summary>
        /// <param name="registerType">The type to register.</param>
        [ComUnregisterFunction]
        [ComVisible(false)]
        public static void UnregisterFunction(Type registerType)
        {
            ArcGISCategoryUnregistration(registerType);
        }

        /// <summary>
        /// Registration code.
        /// </summary>
        /// <param name="registerType">The type to register.</param>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces in the format string become literal braces, so a GUID
            // 63A8FA93-... yields HKEY_CLASSES_ROOT\CLSID\{63A8FA93-...}.
            MxCommands.Register(
                string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        /// <summary>
        /// Unregistration code.
        /// </summary>
        /// <param name="registerType">The type to register.</param>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            MxCommands.Unregister(
                string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        #endregion Interface registration

        #region Public construction

        /// <summary>
        /// Construction.
        /// </summary>
        public CommandConversionSwan()
        {
            // These base-class fields supply the category, caption, status message, tooltip and
            // name that ArcMap shows for the command.
            m_category = "Baseline";
            m_caption = Baseline_UI.CommandConversionSwan_Caption;
            m_message = Baseline_UI.CommandConversionSwan_Message;
            m_toolTip = Baseline_UI.CommandConversionSwan_Tooltip;
            m_name = @"Baseline_CommandConversionSwan";
            // A missing or unreadable bitmap is only traced, so the command is still constructed,
            // just without an icon.
            try
            {
                m_bitmap = Resources.CommandConversionSwan;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #endregion Public construction

        #region Overrides

        /// <summary>
        /// Check state for enabling button.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // The extension is looked up every time ArcMap asks for the state, so the button
                // is disabled when the extension is absent or turned off, even if base.Enabled is
                // true.
                bool extensionEnabled = false;
                UID extensionUid = new UIDClass();
                extensionUid.Value = "Baseline.ArcMapExtension";
                IExtension extension = application.FindExtensionByCLSID(extensionUid);
                if (extension != null)
                {
                    extensionEnabled = ((IExtensionConfig)extension).State == esriExtensionState.esriESEnabled;
                }

                return base.Enabled && extensionEnabled;
            }
        }

        /// <summary>
        /// Fired when button is created.
        /// </summary>
        /// <param name="hook">The hook.</param>
        public override void OnCreate(object hook)
        {
            if (hook == null)
            {
                return;
            }

            // The "as" cast leaves application null for a hook that is not an IApplication.
            application = hook as IApplication;

            // Determine if the command is hosted in ArcMap.
            if (hook is IMxApplication)
            {
                // m_enabled feeds base.Enabled, so in any host other than ArcMap the command stays
                // disabled.
                m_enabled = true;
                return;
            }

            m_enabled = false;
        }

        /// <summary>
        /// Fired when button is clicked.
        /// </summary>
        public override void OnClick()
        {
            var baseline = BaselineSystem.GetInstance();
            // When the system reports it cannot start a function, the user is asked; answering Yes
            // abandons the click, and any other answer carries on anyway.
            if (!baseline.CanStartFunction())
            {
                if (BaselineMessageBox.ShowYesNo(Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                {
                    return;
                }
            }

            // Declared outside the try so that the finally block can hide the window on every
            // path, including exceptions.
            Progressor.Progressor progressor = null;
            try
            {
                baseline.Log.Info(EnumLogType.LogPanelAndLogfile, "Command ConversionSwan activated");

                var modelUi = new FunctionConversionModelUI(ModelType.Swan);

                // A null result, whether the dialog returned nothing or something other than a
                // List<object>, is logged as a cancellation.
                var settings = modelUi.Execute(false, false, false, false, false) as List<object>;
                if (settings != null)
                {
                    var model = new FunctionConversionModel(ModelType.Swan, settings);

                    // MaxCount is taken from the model so the bar's range matches the counts the
                    // model reports through ProgressUpdate.
                    progressor = new Progressor.Progressor(false)
                    {
                        Title = "Baseline", Message = Baseline_UI.ProgressMessageConversionSwan,
                        MaxCount = model.ProgressSteps
                    };
                    // Wrapping ArcMap's window handle makes ArcMap the owner of the progress
                    // window.
                    progressor.Show(new ApplicationWindow(application.hWnd));

                    model.ProgressUpdate += count => { progressor.Count = count; };

                    // Validation runs before the grid conversion and geodatabase steps, so
                    // anything it throws reaches the catch blocks before those steps begin.
                    model.Validate();

                    // Settings are positional: index 3 holds the Swan input file path, and a
                    // non-string value there throws into the general catch.
                    var fullPathToSwnInputFile = (string) settings[3];
                    // Returns false only when the user declines the existing RGF file, and that
                    // path is logged as a cancellation.
                    if (ConvertGrdToRgf(fullPathToSwnInputFile, baseline))
                    {
                        // The comparison is exact and case-sensitive against the concatenated
                        // model and terrain names, so any other elevation model skips the rooster
                        // step.
                        if (((string) settings[5]).Equals(GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName + GeoDatabaseHelper.DataProtocol.Elevationmodels.Terrain)) //Bodemhoogte_RIJN13
                        {
                            // The rooster geodatabase is expected inside the folder held at
                            // settings index 2.
                            var roosterGeodatabaseFullPath = Path.Combine((string) settings[2], baseline.Settings.BaswaqRgfTemplateGeoDatabase);
                            baseline.Log.Info(EnumLogType.LogPanelAndLogfile, CreateNewRooster(roosterGeodatabaseFullPath, fullPathToSwnInputFile, baseline) ? "A new rooster geodatabase is created" : "Conversion Swan will use existing rooster geodatabase");
                        }

                        // Execution comes after the grid and rooster steps so the model sees the
                        // converted files.
                        model.Execute();

                        BaselineMessageBox.ShowMessage(string.Format(Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgConversionSwan_Title));
                    }
                    else
                    {
                        baseline.Log.Info(EnumLogType.LogPanelAndLogfile, "Function cancelled");
                    }
                }
                else
                {
                    baseline.Log.Info(EnumLogType.LogPanelAndLogfile, "Function cancelled");
                }

                baseline.Log.Info(EnumLogType.LogPanelAndLogfile, "Command ConversionSwan successfully finished");
            }
            catch (BaselineException bex)
            {
                // Known errors report only their message, to the user, the message panel and the
                // log file; the timestamp uses day-month-year with 24-hour time.
                BaselineMessageBox.ShowError(bex.Message);
                baseline.Log.Error(EnumLogType.MessagePanel, bex.Message);
                baseline.Log.Info(EnumLogType.MessagePanel, $"Function incorrectly finished at {DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}");
                baseline.Log.Error(EnumLogType.LogPanelAndLogfile, bex.Message);
                baseline.Log.Info(EnumLogType.LogPanelAndLogfile, "Command ConversionSwan incorrectly finished");
            }
            catch (Exception ex)
            {
                // Any other error additionally writes its stack trace to both logs.
                BaselineMessageBox.ShowError(ex.Message);
                baseline.Log.Error(EnumLogType.MessagePanel, ex.Message);
                baseline.Log.Error(EnumLogType.MessagePanel, ex.StackTrace);
                baseline.Log.Info(EnumLogType.MessagePanel, $"Function incorrectly finished at {DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}");
                baseline.Log.Error(EnumLogType.LogPanelAndLogfile, ex.Message);
                baseline.Log.Error(EnumLogType.LogPanelAndLogfile, ex.StackTrace);
                baseline.Log.Info(EnumLogType.LogPanelAndLogfile, "Command ConversionSwan incorrectly finished");
            }
            finally
            {
                // Still null when the dialog was cancelled or an error occurred before the window
                // was created.
                if (progressor != null)
                {
                    progressor.Hide();
                }
            }
        }

        /// <summary>
        /// Returns true when no conversion is needed or one has been run, and false only when the
        /// user answers No to using the existing RGF file.
        /// </summary>
        private bool ConvertGrdToRgf(string fullPathToSwnInputFile, BaselineSystem baseline)
        {
            var modelInputs = new SwanData(fullPathToSwnInputFile);

            // Rectilinear grids and grids already referencing an rgf file (the extension match
            // ignores case) need no conversion.
            if (modelInputs.GridType == "SwanGridTypeRectilinear")
            {
                return true;
            }

            if (modelInputs.GridTypeExtension.Equals("rgf", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            // A non-empty RGF name means a same-named .RGF file exists next to the referenced
            // grid; any answer other than No, including closing the prompt, accepts it.
            if (!modelInputs.GridFilenameRgf.Equals(string.Empty))
            {
                var dialogResult = BaselineMessageBox.ShowYesNo(
                    $"Swan file references a .GRD file but a file with the same name with .RGF extension also exists: {modelInputs.GridFilenameRgf}. Baseline will use this file. Are you sure you want to proceed with this RGF file?");
                return dialogResult != DialogResult.No;
            }

            baseline.Log.Info(EnumLogType.LogPanelAndLogfile, "ConversionRGF called from within ConversionSwan");


            // Parameters are positional; the trailing "grd_to_rgf" entry is what sets this call
            // apart from the one in CreateNewRooster.
            var settings = new List<object>
            {
                baseline.Settings.ActiveVariant,
                fullPathToSwnInputFile,
                new Dictionary<string, bool>() {{"onlyroosmnl", false}},
                "grd_to_rgf"
            };

            // Errors are not caught here, so they abort OnClick through its catch blocks.
            ExecuteFunctionConvertRgf(baseline, settings);

            return true;
        }

        /// <summary>
        /// Returns true when a new rooster geodatabase was built; if the folder is missing it is
        /// built without asking, and if it exists the user's Yes keeps the existing one and returns
        /// false.
        /// </summary>
        private bool CreateNewRooster(string roosterGeodatabaseFullPath, string fullPathToSwnInputFile, BaselineSystem baseline)
        {
            var option = true;
            if (Directory.Exists(roosterGeodatabaseFullPath) && 
                (BaselineMessageBox.ShowYesNo(
                     $"Rooster geodatabase already exists ({roosterGeodatabaseFullPath}). Do you want to use this existing geodatabase for conversion Swan? If not ('No'): a new rooster geodatabase will be created based on selected Swan input file") == DialogResult.Yes))
            {
                option = false;
            }

            if (!option)
            {
                return false;
            }

            baseline.Log.Info(EnumLogType.LogPanelAndLogfile, "ConversionRGF called from within ConversionSwan");


            // The same parameters as in ConvertGrdToRgf but without the fourth entry.
            var settings = new List<object>
            {
                baseline.Settings.ActiveVariant,
                fullPathToSwnInputFile,
                new Dictionary<string, bool>() {{"onlyroosmnl", false}}
            };

            ExecuteFunctionConvertRgf(baseline, settings);

            return true;
        }

        /// <summary>
        /// Opens a second progress window alongside the caller's, hides it in finally, and lets
        /// every exception propagate to OnClick.
        /// </summary>
        private void ExecuteFunctionConvertRgf(BaselineSystem baseline, List<object> functionParameters)
        {
            // Created before the try, so a constructor failure never opens a progress window.
            var convertRgf = new FunctionConvertRgf(functionParameters);

            Progressor.Progressor progressor = null;
            try
            {
                progressor = new Progressor.Progressor(false)
                {
                    Title = "Baseline",
                    Message = Baseline_UI.ProgressMessageConvertRGF,
                    MaxCount = convertRgf.ProgressSteps
                };
                // Relies on application having been set by OnCreate to supply the owner handle.
                progressor.Show(new ApplicationWindow(application.hWnd));

                convertRgf.ProgressUpdate += count => { progressor.Count = count; };

                convertRgf.Validate();
                // Validate must run before Execute, so invalid parameters fail before any output
                // is written.
                convertRgf.Execute();

                baseline.Log.Info(EnumLogType.LogPanelAndLogfile, "ConversionRgf successfully finished");
            }
            finally
            {
                if (progressor != null)
                {
                    progressor.Hide();
                }
            }
        }

        #endregion Overrides
    }
}
