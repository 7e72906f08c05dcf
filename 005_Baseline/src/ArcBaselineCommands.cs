/*
 * Two ArcMap commands in the "Baseline" category, each registered as a COM class and enabled only
 * while the Baseline ArcMap extension is switched on. The projection command gathers parameters
 * from a dialog, runs the projection function behind a progress window, and warns if map layers
 * then differ from the configured projection. The Swan conversion command first checks licences,
 * then gathers parameters and validates the conversion. It may run an RGF conversion to turn a GRD
 * grid into RGF and may rebuild a rooster geodatabase before running the Swan conversion. Both
 * commands report failures through a message box and the batch and general logs, and hide their
 * progress windows in a finally block.
 */
using System;
using System.Windows.Forms;
using Baseline.FormFactory;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using Baseline.FormFactory.DAO;
using Baseline.FormFactory.Translator;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Baseline.Functions;
using System.IO;
using Baseline.FormFactory.Interface;
using ESRI.ArcGIS.Geometry;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Catalog;
using Progressor;

namespace Baseline
{
    /// <summary>
    /// ArcMap command that sets the projection; its COM GUID and ProgId must stay stable, because
    /// registration writes the GUID into the registry key handed to MxCommands.
    /// </summary>
    [Guid("b54bdaff-d5c5-4e7e-9033-216a8be08344")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandSetProjection")]
    public sealed class CommandSetProjection : BaseCommand
    {
        /// <summary>
        /// Set by OnCreate and read by Enabled and OnClick for the extension lookup and the parent
        /// window handle; it stays null if OnCreate received a null hook.
        /// </summary>
        private IApplication m_application;

        #region COMRegisterFunction
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        /// <param name="registerType"></param>
        [ComRegisterFunction, ComVisible(false)]
        private static void RegisterFunction(Type registerType) {
            // Runs when the assembly is registered for COM; it forwards the concrete type so its
            // GUID can be put into the registry path.
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        /// <param name="registerType"></param>
        [ComUnregisterFunction, ComVisible(false)]
        private static void UnregisterFunction(Type registerType) {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Add additional code within the function body.  
        /// </summary>
        /// <param name="registerType"></param> 
        private static void ArcGISCategoryRegistration(Type registerType)
        {
           // Type.GUID formats without braces, so they are added here, giving a key like
           // HKEY_CLASSES_ROOT\CLSID\{b54bdaff-d5c5-4e7e-9033-216a8be08344}.
           MxCommands.Register(@"HKEY_CLASSES_ROOT\CLSID\{" + registerType.GUID + "}");
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Add additional code within the function body.  
        /// </summary>
        /// <param name="registerType"></param>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
           // Builds the same key as registration, so the entry removed is the one that was added.
           MxCommands.Unregister(@"HKEY_CLASSES_ROOT\CLSID\{" + registerType.GUID + "}");
        }

        #endregion

        public CommandSetProjection()
        {
            // The category string groups the command with the other Baseline commands in the
            // ArcMap customize dialog.
            m_category = "Baseline";
            m_caption = Localization.Baseline_UI.CommandSetProjection_Caption;
            m_message = Localization.Baseline_UI.CommandSetProjection_Message;
            m_toolTip = Localization.Baseline_UI.CommandSetProjection_Tooltip;
            m_name = "Baseline_CommandSetProjection";

            try
            {
                // A failure to load the icon is only traced, so the command is still created, just
                // without a bitmap.
                m_bitmap = Properties.Resources.CoordinateSystem16;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }

        }

        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            // With no hook there is nothing to bind to; m_application stays null and m_enabled
            // keeps its default.
            if (hook == null)
                return;

            // Stored even outside ArcMap, but the command is then disabled by the check below.
            m_application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
        }

        #endregion // Overridden Class Methods
        
        /// <summary>
        /// Polled by ArcMap to grey the button: it is usable only when the base state (set in
        /// OnCreate) is enabled and the Baseline extension is found and switched on.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                bool isValid = false;

                UID id = new UIDClass();
                // The extension is looked up by its ProgId string set as the UID value; if it is
                // not loaded the lookup yields null and the command stays disabled.
                id.Value = "Baseline.ArcMapExtension";
                IExtension ex = m_application.FindExtensionByCLSID(id);

                if (ex != null)
                {
                    // Every found extension is cast to IExtensionConfig; only the esriESEnabled
                    // state counts as valid.
                    IExtensionConfig cfg = (IExtensionConfig)ex;
                    isValid = (cfg.State == esriExtensionState.esriESEnabled);
                }

                return base.Enabled && isValid;
            }
        }
        /// <summary>
        /// Runs the projection workflow: dialog, function run with progress, optional projection
        /// check, then a completion message.
        /// </summary>
        public override void OnClick()
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();
            // When another function cannot be started, the user is asked; only a Yes answer stops
            // here, and any other answer carries on with this command.
            if (!baseline.CanStartFunction())
                if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                return;
            
            // Declared outside the try so the finally block can hide the window whatever path is
            // taken.
            Progressor.Progressor _progressor = null;
            try
            {
                baseline.Log.Info(EnumLogType.Log, "Command SetProjection activated");

                FunctionSetProjectionUI functionUI = new FunctionSetProjectionUI();
                // A null result means the user cancelled the dialog; no function runs and only the
                // cancellation is logged.
                object functionParam = functionUI.Execute();
                if (functionParam != null)
                {
                    FunctionSetProjection function = new FunctionSetProjection();

                    _progressor = new Progressor.Progressor(false);
                    _progressor.Title = "Baseline";
                    _progressor.Message = Localization.Baseline_UI.ProgressMessageSetProjection;
                    // The progress maximum comes from the function's own step count, so the
                    // callback below can report raw step numbers.
                    _progressor.MaxCount = function.ProgressSteps;
                    // The progress window is parented to the ArcMap main window through its
                    // handle.
                    _progressor.Show(new ApplicationWindow(m_application.hWnd));
                    // The function reports each step through this callback, which moves the
                    // progress bar; it must be set before Execute.
                    function.ProgressUpdate = (count) => { _progressor.Count = count; };

                    function.Execute(functionParam);

                    string suffix = string.Empty;
                    int projSetting;
                    // The layer check runs only when the projection setting parses as an integer;
                    // a non-numeric setting skips it and adds no warning.
                    if (int.TryParse(baseline.Settings.Projection, out projSetting) && !baseline.MapHelper.CompareProjectionOfMapLayers(projSetting))
                    {
                        baseline.Log.Warn(EnumLogType.Batch, Localization.Baseline_UI.WarningDifferentProjectionOnMap);
                        // The warning is both logged and appended to the completion text, on a new
                        // line after a period.
                        suffix = ". " + Environment.NewLine + Localization.Baseline_UI.WarningDifferentProjectionOnMap;
                    }

                    BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished,
                        Localization.Baseline_UI.DlgSetProjection_Title) + suffix);
                }
                else
                    baseline.Log.Info(EnumLogType.Log, "Function cancelled");

                // Also reached after a cancelled dialog, so "successfully finished" is logged in
                // that case too.
                baseline.Log.Info(EnumLogType.Log, "Command SetProjection successfully finished");
            }
            catch (BaselineException ex)
            {
                // Baseline exceptions are shown and logged by message alone; unlike the general
                // branch below, no stack trace is written.
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Batch, ex.Message);
                // The timestamp is written day-month-year with a 24-hour clock.
                baseline.Log.Info(EnumLogType.Batch, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));

                baseline.Log.Error(EnumLogType.Log, ex.Message);
                baseline.Log.Info(EnumLogType.Log, "Command SetProjection incorrectly finished");
            }
            catch (Exception ex)
            {
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Batch, ex.Message);
                baseline.Log.Error(EnumLogType.Batch, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Batch, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));

                baseline.Log.Error(EnumLogType.Log, ex.Message);
                baseline.Log.Error(EnumLogType.Log, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Log, "Command SetProjection incorrectly finished");
            }
            finally
            {
                // Logged after success, cancellation or failure alike; hiding the progressor is
                // needed only if it was created.
                baseline.Log.Info(EnumLogType.Log, "Command SetProjection finished");
                if (_progressor != null)
                    _progressor.Hide();
            }
        }

    }

    /// <summary>
    /// ArcMap command that converts model data for Swan; like the projection command it registers
    /// under its fixed GUID and needs the Baseline extension to be enabled.
    /// </summary>
    [Guid("63A8FA93-5E80-41FA-AE9B-B20723CE63E1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandConversionSwan")]
    public sealed class CommandConversionSwan : BaseCommand
    {
        /// <summary>
        /// Set in OnCreate; Enabled, OnClick and ExecuteFunctionConvertRgf use it for the extension
        /// lookup and the window handle.
        /// </summary>
        private IApplication _application;

        #region COMRegisterFunction
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        /// <param name="registerType"></param>
        [ComRegisterFunction, ComVisible(false)]
        private static void RegisterFunction(Type registerType) {
            ArcGisCategoryRegistration(registerType);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        /// <param name="registerType"></param>
        [ComUnregisterFunction, ComVisible(false)]
        private static void UnregisterFunction(Type registerType) {
            // Required for ArcGIS Component Category Registrar support
            ArcGisCategoryUnregistration(registerType);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Add additional code within the function body.  
        /// </summary>
        /// <param name="registerType"></param> 
        private static void ArcGisCategoryRegistration(Type registerType)
        {
            MxCommands.Register(@"HKEY_CLASSES_ROOT\CLSID\{" + registerType.GUID + "}");
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Add additional code within the function body.  
        /// </summary>
        /// <param name="registerType"></param>
        private static void ArcGisCategoryUnregistration(Type registerType)
        {
            MxCommands.Unregister(@"HKEY_CLASSES_ROOT\CLSID\{" + registerType.GUID + "}");
        }

        #endregion

        public CommandConversionSwan()
        {
            m_category = "Baseline";
            m_caption = Localization.Baseline_UI.CommandConversionSwan_Caption;
            m_message = Localization.Baseline_UI.CommandConversionSwan_Message;
            m_toolTip = Localization.Baseline_UI.CommandConversionSwan_Tooltip;
            m_name = "Baseline_CommandConversionSwan";

            try
            {
                // Icon load failures are traced and otherwise ignored, leaving the command without
                // a bitmap.
                m_bitmap = Properties.Resources.CommandConversionSwan;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overridden Class Methods

        /// <summary>
        /// Same rule as the projection command: base state enabled and the Baseline extension found
        /// with state esriESEnabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                bool isValid = false;

                UID id = new UIDClass();
                id.Value = "Baseline.ArcMapExtension";
                IExtension ex = _application.FindExtensionByCLSID(id);

                if (ex != null)
                {
                    IExtensionConfig cfg = (IExtensionConfig)ex;
                    isValid = (cfg.State == esriExtensionState.esriESEnabled);
                }

                return base.Enabled && isValid;
            }
        }
        
        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            if (hook == null)
                return;

            _application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            // Same start check as the projection command: only a Yes to the abort question stops
            // the command.
            BaselineSystem baseline = BaselineSystem.GetInstance();
            if (!baseline.CanStartFunction())
                if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                    return;

            // The three licence checks run in order and the first that fails ends the command with
            // a message; only the ArcInfo failure is also logged.
            if (!LicenseManager.CheckLicenseLevel("ArcInfo", true))
            {
                BaselineMessageBox.ShowMessage("ArcInfo/Advanced license required for this function");
                baseline.Log.Error(EnumLogType.Log, "ArcInfo/Advanced license required for this function");
                return;
            }

            if (!LicenseManager.Check3DAnalystLicense)
            {
                BaselineMessageBox.ShowMessage("3D Analyst license required for this function");
                return;
            }

            if (!LicenseManager.CheckSpatialAnalystLicense)
            {
                BaselineMessageBox.ShowMessage("Spatial Analyst license required for this function");
                return;
            }

            // Created only once the parameters are known; the finally block hides it if it exists.
            Progressor.Progressor _progressor = null;
            try
            {
                baseline.Log.Info(EnumLogType.Log, "Command ConversionSwan activated");

                FunctionConversionModelUI functionUI = new FunctionConversionModelUI();
                // A null result means the dialog was cancelled.
                object param = functionUI.Execute(false);
                if (param != null)
                {
                    // The model type is fixed to Swan for this command. The UI parameters
                    // are passed through unchanged.
                    var function = new FunctionConversionModel(ModelType.Swan, param);

                    _progressor = new Progressor.Progressor(false)
                    {
                        Title = "Baseline", 
                        Message = Localization.Baseline_UI.ProgressMessageConversionSwan,
                        MaxCount = function.ProgressSteps
                    };
                    _progressor.Show(new ApplicationWindow(_application.hWnd));
                    function.ProgressUpdate = (count) => { _progressor.Count = count; };

                    // Validation runs before any GRD or rooster work, so a BaselineException from
                    // it stops the command before files are touched.
                    function.Validate();
                    
                    // The dialog result is read by position as a list: index 0 is the variant
                    // path, 2 the folder for the rooster geodatabase, 3 the .swn input file, 5 the
                    // elevation model name and 7 the clip feature class. A different shape fails
                    // the cast and lands in the general catch.
                    var variantPath = (string) ((List<object>) param)[0];
                    // A variant with an elevation raster only adds a log line; the conversion
                    // continues either way.
                    if (GdbWorkspaceHelper.VariantContainsElevationRaster(variantPath))
                    {
                        const string message = "Sea variant chosen. A Spherical GRID is required!";
                        baseline.Log.Info(EnumLogType.Log, message);
                    }

                    var clipFeatureClass = (IFeatureClass) ((List<object>) param)[7];
                    var fullPathToSwnInputFile = (string)((List<object>)param)[3];

                    // A false result means the user rejected the existing RGF file; the Swan
                    // conversion is then skipped and logged as cancelled.
                    if (ConvertGrdToRgf(variantPath, fullPathToSwnInputFile, baseline, clipFeatureClass))
                    {
                        // The rooster step runs only when the chosen elevation model equals the
                        // terrain model name joined with the terrain suffix.
                        if (((string) ((List<object>) param)[5]).Equals(
                            DataProtocol.Elevationmodel.TerrainElevationmodelName +
                            DataProtocol.Elevationmodel.Terrain))
                        {
                            // The rooster geodatabase path is the folder at index 2 joined with
                            // the template name from the settings.
                            var roosterGeodatabaseFullPath = Path.Combine((string) ((List<object>) param)[2],
                                baseline.Settings.BaswaqRgfTemplateGdb);

                            // CreateNewRooster returns true when it built a new geodatabase and
                            // false when the user kept the existing one.
                            var msg = CreateNewRooster(variantPath, roosterGeodatabaseFullPath, fullPathToSwnInputFile, baseline, clipFeatureClass) ? "A new rooster geodatabase was created" : "Conversion Swan will use existing rooster geodatabase";
                            baseline.Log.Info(EnumLogType.Log, msg);
                        }

                        // The main conversion runs last, after any GRD-to-RGF and rooster
                        // conversions, so it can use their output.
                        function.Execute();

                        baseline.Log.Info(EnumLogType.Log, "Command ConversionSwan successfully finished");
                        BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgConversionSwan_Title));
                    }
                    else
                    {
                        baseline.Log.Info(EnumLogType.Log, "Function cancelled");
                    }
                }
                else
                {
                    baseline.Log.Info(EnumLogType.Log, "Function cancelled");
                }
            }
            catch (BaselineException ex)
            {
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Batch, ex.Message);
                baseline.Log.Error(EnumLogType.Batch, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Batch, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                // Unlike the projection command, the failure paths here also close the function
                // logger after the batch entries.
                baseline.Log.FinishFunctionLogger();

                baseline.Log.Error(EnumLogType.Log, ex.Message);
                baseline.Log.Info(EnumLogType.Log, "Command ConversionSwan incorrectly finished");
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
                // A generic COM failure from geoprocessing gets a hint naming the ArcToolbox
                // history folder where the tool messages are kept.
                if (ex.Message.Contains("HRESULT E_FAIL has been returned from a call to a COM component"))
                    exceptionMessage += "\nCheck the ArcToolbox History for more details about what went wrong with the Geoprocessor\n" +
                                  @"%appdata%\ESRI\DesktopX.X\ArcToolbox\History";

                BaselineMessageBox.ShowError(exceptionMessage);

                baseline.Log.Error(EnumLogType.Batch, exceptionMessage);
                baseline.Log.Error(EnumLogType.Batch, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Batch, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                baseline.Log.FinishFunctionLogger();

                baseline.Log.Error(EnumLogType.Log, exceptionMessage);
                baseline.Log.Error(EnumLogType.Log, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Log, "Command ConversionSwan incorrectly finished");
            }
            finally
            {
                // Only the outer progressor is hidden here; nested RGF runs hide their own.
                if (_progressor != null)
                    _progressor.Hide();
            }
        }

        /// <summary>
        /// Decides whether the grid in the Swan input file must be converted from GRD to RGF,
        /// running the conversion if so; it returns false only when the user declines an existing
        /// RGF file.
        /// </summary>
        private bool ConvertGrdToRgf(string variantPath, string fullPathToSwnInputFile, BaselineSystem baseline, IFeatureClass clipFeatureClass)
        {
            var swanData = new SwanData(fullPathToSwnInputFile);

            baseline.Log.Info(EnumLogType.Log, "Swan input file: " + fullPathToSwnInputFile);
            baseline.Log.Info(EnumLogType.Log, "Swan gridtype: " + swanData.GridType);
            baseline.Log.Info(EnumLogType.Log, "Swan gridtype description: " + swanData.GridTypeDescription);
            baseline.Log.Info(EnumLogType.Log, "Swan gridtype extension: " + swanData.GridTypeExtension);
            baseline.Log.Info(EnumLogType.Log, "Swan grid file: " + swanData.GridFilenameGrd);

            // SwanGridTypeRectilinear
            if (swanData.GridType == "SwanGridTypeRectilinear")
            {
                baseline.Log.Info(EnumLogType.Log, "GridType = Rectilinear, ConversionRGF not required at this point.");
                return true;
            }

            // RGF
            if (swanData.GridTypeExtension.Equals("rgf", StringComparison.InvariantCultureIgnoreCase))
            {
                baseline.Log.Info(EnumLogType.Log, "GridTypeExtension = rgf, ConversionRGF not required at this point.");
                return true;
            }

            // File that is referenced already at RGF extension
            if (!swanData.GridFilenameRgf.Equals(string.Empty))
            {
                if (BaselineMessageBox.ShowYesNo("Swan file references a .GRD file but a file with the same name with .RGF extension also exists: " + swanData.GridFilenameRgf + ". Baseline will use this file. Are you sure you want to proceed with this RGF file?") == DialogResult.No)
                {
                    return false;
                }
                return true;
            }

            baseline.Log.Info(EnumLogType.Log, "ConversionRGF called from within ConversionSwan (ConvertGrdToRgf)");

            // Parameter list for the RGF function: variant, .swn file, an options map with
            // onlyroosmnl set to false, clip feature class, and the "grd_to_rgf" mode string as a
            // fifth entry.
            var convertGrdToRgfParam = new List<object>
            {
                variantPath, //Variant
                fullPathToSwnInputFile, //SWAN input file *.swn
                new Dictionary<string, bool> { { "onlyroosmnl", false } },
                clipFeatureClass,
                "grd_to_rgf"
            };
            // Any exception from the conversion is not caught here; it reaches the catch blocks of
            // OnClick and stops the Swan conversion.
            ExecuteFunctionConvertRgf(baseline, convertGrdToRgfParam);
            return true;
        }


        /// <summary>
        /// Builds the rooster geodatabase with the RGF function unless it already exists and the
        /// user chooses to keep it; returns true only when a new one was built.
        /// </summary>
        private bool CreateNewRooster(string variantPath, string roosterGeodatabaseFullPath, string fullPathToSwnInputFile, BaselineSystem baseline, IFeatureClass clipFeatureClass)
        {
            // The geodatabase path is tested as a directory; the user is asked only when it
            // exists, and answering Yes keeps it and skips the conversion.
            if (Directory.Exists(roosterGeodatabaseFullPath) &&
                BaselineMessageBox.ShowYesNo("Rooster geodatabase already exists (" + roosterGeodatabaseFullPath + "). Do you want to use this existing geodatabase for conversion Swan? If not ('No'): a new rooster geodatabase will be created based on selected Swan input file") == DialogResult.Yes)
            {
                return false;
            }

            baseline.Log.Info(EnumLogType.Log, "ConversionRGF called from within ConversionSwan (CreateNewRooster)");

            // Same list as in ConvertGrdToRgf but without the "grd_to_rgf" mode string, so the RGF
            // function gets four entries here.
            var convertGrdToRgfParam = new List<object>
            {
                variantPath, //Variant
                fullPathToSwnInputFile, //SWAN input file *.swn
                new Dictionary<string, bool> { { "onlyroosmnl", false } },
                clipFeatureClass
            };
            ExecuteFunctionConvertRgf(baseline, convertGrdToRgfParam);

            return true;
        }


        /// <summary>
        /// Runs one RGF conversion with its own progress window; its exceptions pass to the caller,
        /// and the finally block only hides the window.
        /// </summary>
        private void ExecuteFunctionConvertRgf(BaselineSystem baseline, List<object> functionParameters)
        {
            var functionConvertRgf = new FunctionConvertRgf(functionParameters);
            Progressor.Progressor progressor = null;
            try
            {
                progressor = new Progressor.Progressor(false)
                {
                    Title = "Baseline", 
                    Message = Localization.Baseline_UI.ProgressMessageConvertRGF, 
                    MaxCount = functionConvertRgf.ProgressSteps
                };

                // This window opens while the outer Swan progressor is still shown, both parented
                // to the ArcMap main window.
                progressor.Show(new ApplicationWindow(_application.hWnd));
                functionConvertRgf.ProgressUpdate = (count) => { progressor.Count = count; };

                // Validate is called before Execute, so invalid parameters fail before any
                // conversion work starts.
                functionConvertRgf.Validate();
                functionConvertRgf.Execute();

                baseline.Log.Info(EnumLogType.Log, "ConversionRgf successfully finished");
            }
            finally
            {
                if (progressor != null)
                    progressor.Hide();
            }
        }

        #endregion // Overridden Class Methods
    } 
}
