/*
 * Adds an ArcMap command that runs the Baseline erase function. COM registration places the class
 * in the ArcMap command category. OnCreate stores the application hook, and Enabled makes the
 * command available only while the Baseline extension is enabled. OnClick checks that a function
 * may start and that the required licenses are present, then collects arguments through
 * FunctionEraseUI and runs FunctionErase behind a progress dialog that is fed by its update
 * delegates. Failures are shown to the user and logged to both screen and log file, and the dialog
 * is hidden on every path.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

using ESRI.ArcGIS.ADF.BaseClasses;

using Baseline;
using Utils;

using Localization = Baseline.Localization;


namespace Baseline.Commands
{
    /// <summary>
    /// Summary description for CommandErase.
    /// </summary>
    [Guid("f6986450-da44-4da2-a4eb-9afb56e8ec17")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandErase")]
    public sealed class CommandErase : BaseCommand
    {
        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        [ComUnregisterFunction()]
        [ComVisible(false)]
        public static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region Category Registrar Methods
        /// <summary>
        /// Required method for ArcGIS Component Category registration - 
        /// Do not modify the contents of this method with the code editor
        /// </summary>
        /// <param name="registerType"></param>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces in the format string produce literal braces, so the key reads
            // like HKEY_CLASSES_ROOT\CLSID\{f6986450-...} for this class's GUID.
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration - 
        ///  Do not modify the contents of this method with the code editor
        /// </summary>
        /// <param name="registerType"></param>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            // Removes the registration made above, using the same key built from the class GUID.
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        #endregion
        #endregion
        #region private fields
        /// <summary>
        /// Set in OnCreate and dereferenced without a null check in Enabled and OnClick, so both
        /// rely on OnCreate having received a non-null hook.
        /// </summary>
        private ESRI.ArcGIS.Framework.IApplication _application = null;
        #endregion

        /// <summary>
        /// Required default constructor
        /// </summary>
        public CommandErase()
        {
            // The category and name are fixed strings, while the caption, message and tooltip come
            // from localized resources.
            m_category = "Baseline";
            m_caption = Localization.Baseline_UI.CommandErase_Caption;
            m_message = Localization.Baseline_UI.CommandErase_Message;
            m_toolTip = Localization.Baseline_UI.CommandErase_Tooltip;
            m_name = "Baseline_CommandErase";
            try
            {
                // A failed bitmap load is only traced, so the command is still constructed, just
                // without an icon.
                m_bitmap = Baseline.Properties.Resources.LayerMasking;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overridden Class Methods

        public override void OnCreate(object hook)
        {
            // With a null hook, _application stays null and m_enabled keeps its default.
            if (hook == null)
                return;

            //Remember hook
            _application = hook as ESRI.ArcGIS.Framework.IApplication;

            // The command is enabled only inside ArcMap; any other host leaves it disabled.
            if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
        }

        public override bool Enabled
        {
            get
            {
                // Only enable if the Baseline extension is enabled
                bool enabled = false;
                // The extension is looked up by its ProgID string through FindExtensionByCLSID.
                ESRI.ArcGIS.esriSystem.UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                ESRI.ArcGIS.esriSystem.IExtension extension = _application.FindExtensionByCLSID(uid);
                // If the extension is not loaded, enabled stays false and the command is greyed
                // out.
                if (extension != null)
                    enabled = (((ESRI.ArcGIS.esriSystem.IExtensionConfig)extension).State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled) ? true : false;

                // Both the base state set in OnCreate and the extension state must be true.
                return base.Enabled & enabled;
            }
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            BaselineSystem aBaselineSystem = BaselineSystem.GetInstance();

            // When another function blocks starting, a Yes to the abort prompt ends the click; any
            // other answer carries on anyway.
            if (aBaselineSystem.CanStartFunction() == false)
            {
                if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes) { return; }
            }

            // Both the ArcInfo level and 3D Analyst are required. Either failure shows the same
            // message and returns before any logging or progress dialog.
            if (!LicenseManager.CheckLicenseLevel("ArcInfo", true))
            {
                BaselineMessageBox.ShowMessage("ArcInfo/Advanced license AND 3D Analyst are required for this function");
                return;
            }
            else if (!LicenseManager.Check3DAnalystLicense)
            {
                BaselineMessageBox.ShowMessage("ArcInfo/Advanced license AND 3D Analyst are required for this function");
                return;
            }

            // Declared outside the try so the finally block can hide it.
            Progressor.Progressor progressor = null;
            try
            {
                aBaselineSystem.Log.Info(EnumLogType.Logfile, "Command Erase activated");
                FunctionEraseUI functionUI = new FunctionEraseUI();
                // A null result means the dialog was cancelled, so nothing runs and only the
                // cancellation is logged.
                object argValue = functionUI.Execute();

                if (argValue != null)
                {
                    FunctionErase function = new FunctionErase();

                    progressor = new Progressor.Progressor(Progressor.Progressor.ProgressorType.Advance, false, true);
                    progressor.Title = "Baseline Erase";
                    progressor.Message = "Start " + Localization.Baseline_UI.ProgressMessageErase;
                    // The bar's maximum comes from ProgressSteps, so the counts the function
                    // reports through ProgressUpdate fill it proportionally.
                    progressor.MaxCount = function.ProgressSteps;
                    progressor.Show(new ApplicationWindow(_application.hWnd));

                    // Set Progress Event to update the progress bar
                    function.ProgressUpdate = delegate(int count) { progressor.Count = count; };
                    // The delegates capture progressor and are assigned before Execute, so every
                    // update the function raises reaches the open dialog.
                    function.MessageUpdate = delegate(string message) { progressor.Message = message; };
                    function.Message2Update = delegate(string message) { progressor.Message2 = message; };

                    // Execute function
                    function.Execute(argValue);

                    // The completion message also warns that list files in the MetaInfoLijsten
                    // directory are no longer valid.
                    BaselineMessageBox.ShowMessage(
                        string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgErase_Title) + "\r\n\r\n" +
                        string.Format(Localization.Baseline_UI.WarningListFilesNoLongerValid, DataProtocol.Directories.MetaInfoLijsten));
                }
                else
                {
                    aBaselineSystem.Log.Info(EnumLogType.Logfile, "Function cancelled");
                }
                // This is logged after a cancellation as well as after a completed run.
                aBaselineSystem.Log.Info(EnumLogType.Logfile, "Command Erase successfully finished");
            }
            catch (BaselineException exp)
            {
                BaselineMessageBox.ShowError(exp.Message);
                // Screen entries are written before FinishFunctionLogger and log file entries
                // after it; the same order is used in the general handler below.
                aBaselineSystem.Log.Error(EnumLogType.Screen, exp.Message);
                aBaselineSystem.Log.Info(EnumLogType.Screen, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                aBaselineSystem.Log.FinishFunctionLogger();
                aBaselineSystem.Log.Error(EnumLogType.Logfile, exp.Message);
                aBaselineSystem.Log.Info(EnumLogType.Logfile, "Command Erase incorrectly finished");
            }
            catch (Exception exp)
            {
                string msg = exp.Message;
                // A generic COM failure from the geoprocessor gets a hint pointing to the
                // ArcToolbox history folder.
                if (exp.Message.Contains("HRESULT E_FAIL has been returned from a call to a COM component"))
                {
                    msg += "\nCheck the ArcToolbox History for more details about what went wrong with the Geoprocessor\n%appdata%\\ESRI\\DesktopX.X\\ArcToolbox\\History";
                }
                MessageBox.Show(msg);
                aBaselineSystem.Log.Error(EnumLogType.Screen, msg);
                // Only this general handler logs the stack trace; BaselineException messages are
                // logged without one.
                aBaselineSystem.Log.Error(EnumLogType.Screen, exp.StackTrace);
                aBaselineSystem.Log.Info(EnumLogType.Screen, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                aBaselineSystem.Log.FinishFunctionLogger();
                aBaselineSystem.Log.Error(EnumLogType.Logfile, msg);
                aBaselineSystem.Log.Error(EnumLogType.Logfile, exp.StackTrace);
                aBaselineSystem.Log.Info(EnumLogType.Logfile, "Command Erase incorrectly finished");
            }
            finally
            {
                // Null when the dialog was cancelled or the run failed before the progressor was
                // created; otherwise it is hidden after both success and failure.
                if (progressor != null)
                    progressor.Hide();
            }
        }
        #endregion
    }
}
