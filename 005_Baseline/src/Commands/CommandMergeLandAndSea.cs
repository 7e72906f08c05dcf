/*
 * Adds a Baseline command to ArcMap that checks licences, collects settings in a dialog and runs
 * the land-and-sea merge while a progress bar is shown. The command is registered in the
 * MxCommands component category. OnCreate stores the host application and enables the command only
 * for an ArcMap (IMxApplication) host. Enabled also requires the Baseline ArcMap extension to be
 * switched on. OnClick passes control from the shared BaselineSystem singleton to LicenseManager,
 * then to the FunctionMergeLandAndSeaUI dialog and then to FunctionMergeLandSea, whose progress
 * and message callbacks feed the progressor. Errors are shown to the user and logged at both
 * production and debug-detail level, and the progressor is hidden whatever the outcome.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Baseline.Core;
using Baseline.Functions;
using Baseline.Localization;
using Baseline.Util;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using Progressor;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;

namespace Baseline.Commands
{
    /// <summary>
    /// A command that handles the click event of the merge-land-and-sea menu item.
    /// </summary>
    [Guid("abbb1bc6-7dd9-4a53-ac3b-63fca7af7492")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandMergeLandAndSea")]
    public sealed class CommandMergeLandAndSea : BaseCommand
    {
        #region private fields

        /// <summary>
        /// Host application set by OnCreate. Enabled uses it to look up the extension and OnClick
        /// uses its window handle to parent the progressor, so both depend on OnCreate having
        /// received an IApplication hook.
        /// </summary>
        private IApplication _application;

        #endregion

        #region COM Registration Function(s)

        /// <summary>
        /// Runs when the assembly is registered for COM, so the command is also added to the ArcMap
        /// commands category.
        /// </summary>
        [ComRegisterFunction]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Counterpart of RegisterFunction, run at unregistration to take the command out of that
        /// category again.
        /// </summary>
        [ComUnregisterFunction]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces escape to literal braces, so a class GUID g yields
            // HKEY_CLASSES_ROOT\CLSID\{g}, the registry key of this COM class.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            // Builds the same CLSID key as registration, so the removal targets exactly the entry
            // that was added.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);
        }

        #endregion
        #endregion

        public CommandMergeLandAndSea()
        {
            // These fields are inherited from BaseCommand, which ArcMap reads to label the command
            // in menus, tooltips and the status bar.
            m_category = "Baseline"; //localizable text
            m_caption = "&Merge Land and Sea";  //localizable text 
            m_message = "Merge Land variant into Sea variant and vice-versa";  //localizable text
            m_toolTip = "Merge Land and Sea variants";  //localizable text
            m_name = "Baseline_CommandMergeLandAndSea";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")
            // A missing or invalid bitmap resource is only traced, so the command is still
            // created, without an icon.
            try
            {
                //the bitmap used in the button/menu
                m_bitmap = Baseline.Properties.Resources.MergeLandAndSea;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overridden Class Methods

        /// <summary>
        /// Gets whether this command is enabled; requires the ArcMap extension to be enabled
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // Starts false so the command stays disabled when no extension is found.
                var enabled = false;
                // The UID is given the extension's ProgID string rather than a GUID.
                UID uidExt = new UIDClass {Value = "Baseline.ArcMapExtension"};
                IExtension extension = _application.FindExtensionByCLSID(uidExt);
                // When no extension is returned, enabled stays false.
                if (extension != null)
                {
                    // Only the esriESEnabled state counts, so an extension that is loaded but
                    // switched off by the user leaves the command disabled.
                    enabled = ((IExtensionConfig)extension).State ==
                              esriExtensionState.esriESEnabled;
                }
                // Also requires base.Enabled, which reflects m_enabled from OnCreate, so a
                // non-ArcMap host stays disabled even when the extension is on.
                return (base.Enabled) && enabled;
            }
        }

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            // A null hook returns at once, leaving _application null.
            if (hook == null)
                return;

            // The as operator yields null instead of throwing when the hook is not an
            // IApplication.
            _application = hook as IApplication;

            // Only an ArcMap host enables the command.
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
            // Shared singleton that owns the log and tells whether a function may start now.
            BaselineSystem system = BaselineSystem.GetInstance();
            // When a function cannot be started, the user is asked. Yes aborts this click, while
            // No carries on regardless.
            if (system.CanStartFunction() == false)
            {
                if (BaselineMessageBox.ShowYesNo(Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                    return;
            }

            // Both an ArcInfo-level licence and 3D Analyst must pass before any dialog is shown;
            // failing either one ends the click after a message.
            if (LicenseManager.CheckLicenseLevel("ArcInfo", true) == false || LicenseManager.Check3DAnalystLicense == false)
            {
                BaselineMessageBox.ShowMessage("ArcInfo/Advanced license AND 3D Analyst are required for this function");
                return;
            }
            // Declared outside the try so the finally block can reach it. It stays null when the
            // dialog is cancelled or an error occurs before it is built.
            Progressor.Progressor progressor = null;
            try
            {
                system.Log.Info(EnumLogType.DebugDetail, "Command 'Merge Land and Sea' activated");
                // Show FunctionUI
                FunctionMergeLandAndSeaUI ui = new FunctionMergeLandAndSeaUI();
                // The dialog returns the settings object that is handed to the function, or null
                // when the user cancels.
                Object resultObject = ui.Execute();
                if (resultObject != null)
                {
                    // Start Progressor
                    FunctionMergeLandSea function = new FunctionMergeLandSea();
                    // MaxCount comes from the function's ProgressSteps, so the bar's range matches
                    // the step counts the function reports through ProgressUpdate.
                    progressor = new Progressor.Progressor(Progressor.Progressor.ProgressorType.ProgressBar, false, true)
                    {
                        Title = "Baseline Merge Land and Sea",
                        Message = "Start Merge Land and Sea",
                        MaxCount = function.ProgressSteps
                    };
                    // Parents the progress window on ArcMap's main window handle.
                    progressor.Show(new ApplicationWindow(_application.hWnd));

                    // Link progressor to function
                    function.ProgressUpdate = (count) =>
                    {
                        // The function reports its current step and the value is written straight
                        // into the progressor.
                        progressor.Count = count;
                    };
                    function.MessageUpdate = (message) =>
                    {
                        // Status text from the function replaces the progressor's message line.
                        progressor.Message = message;
                    };

                    // Execute function
                    function.Execute(resultObject);

                    // Reached only when Execute returns without throwing. The command name fills
                    // the placeholder of the localized finished message.
                    BaselineMessageBox.ShowMessage(String.Format(Baseline_UI.DlgMessageFunctionFinished, "Merge Land and Sea"));

                }
                else
                {
                    // A cancelled dialog is not treated as an error: it is only logged, and the
                    // success line below is still written.
                    system.Log.Info(EnumLogType.DebugDetail, "Function cancelled");
                }
                system.Log.Info(EnumLogType.DebugDetail, "Command 'Merge Land and Sea' successfully finished");
            }
            catch (BaselineException baselineException)
            {
                // BaselineException messages go to an error box and to the production log, along
                // with a timestamp in day-month-year hour:minute:second form.
                BaselineMessageBox.ShowError(baselineException.Message);
                system.Log.Error(EnumLogType.Production, baselineException.Message);
                system.Log.Info(EnumLogType.Production, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}",
                                                                      DateTime.Now));
                // The function logger is finished between the production and debug-detail entries,
                // so the debug lines are written after it.
                system.Log.FinishFunctionLogger();
                system.Log.Error(EnumLogType.DebugDetail, baselineException.Message);
                system.Log.Info(EnumLogType.DebugDetail, "Command 'Merge Land and Sea' incorrectly finished");
            }
            catch (Exception exception)
            {
                string details = exception.Message;
                // A generic COM E_FAIL message gives no cause, so the user is pointed to the
                // ArcToolbox geoprocessing history folder under the roaming application data.
                if (exception.Message.Contains("HRESULT E_FAIL has been returned from a call to a COM component"))
                    details += "\nCheck the ArcToolbox History for more details about what went wrong with the Geoprocessor\n%appdata%\\ESRI\\DesktopX.X\\ArcToolbox\\History";
                // Unlike the BaselineException branch, this branch uses a plain MessageBox and
                // also logs the stack trace at both levels.
                MessageBox.Show(details);
                system.Log.Error(EnumLogType.Production, details);
                system.Log.Error(EnumLogType.Production, exception.StackTrace);
                system.Log.Info(EnumLogType.Production, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}",
                                                                      DateTime.Now));
                system.Log.FinishFunctionLogger();
                system.Log.Error(EnumLogType.DebugDetail, details);
                system.Log.Error(EnumLogType.DebugDetail, exception.StackTrace);
                system.Log.Info(EnumLogType.DebugDetail, "Command 'Merge Land and Sea' incorrectly finished");
            }
            finally
            {
                // Hides the progress window after success or after a caught error. It is null when
                // it was never created.
                if (progressor != null)
                    progressor.Hide();
            }
        }
        #endregion
    }
}
