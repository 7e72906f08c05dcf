/*
 * Adds an ArcMap command that registers itself in the MxCommands component category when the
 * assembly is registered for COM, and runs the WAQUA initialisation function when clicked.
 * OnCreate stores the hook application, and Enabled later uses it to find the Baseline extension,
 * so the command is enabled only in ArcMap while that extension is enabled. OnClick asks the
 * singleton BaselineSystem whether a function may start, collects parameters from
 * FunctionWaqIniUI, and runs FunctionWaqIni behind a progress window. Results are reported through
 * message boxes and the Baseline log, and the progress window is always hidden at the end.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;
using Baseline.UI;
using ESRI.ArcGIS.esriSystem;
using System.Diagnostics;
using Baseline.Localization;
using Progressor;

namespace Baseline.Commands
{
    /// <summary>
    /// Summary description for CommandWaqIni.
    /// </summary>
    [Guid("e812fd94-9c55-4ea2-99df-d6128f85d75b")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandWaqIni")]
    public sealed class CommandWaqIni : BaseCommand
    {
        #region Private Fields
        /// <summary>
        /// Set in OnCreate from the hook; it stays null when the hook is null or is not an
        /// IApplication. Enabled and OnClick both read it.
        /// </summary>
        private IApplication application; 
        #endregion

        #region Public Methods
        #region COM Registration Function(s)

        /// <summary>
        /// Runs when the assembly is registered for COM and forwards to the category registration
        /// so that ArcMap can list this command.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType); 
        }
 
        [ComUnregisterFunction()]
        [ComVisible(false)]
        public static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces are escaped literal braces, so the key ends in the GUID wrapped
            // in braces, as in HKEY_CLASSES_ROOT\CLSID\{guid}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(regKey);
        }
        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            // Builds the same key as registration, so unregistering removes exactly the entry that
            // was added.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(regKey);
        }

        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Caption, message and tooltip come from localized resources; the category and the
        /// internal name are fixed strings.
        /// </summary>
        public CommandWaqIni()
        {
            base.m_category = "Baseline";
            base.m_caption = Baseline_UI.CommandWaqIni_Caption;
            base.m_message = Baseline_UI.CommandWaqIni_Message;
            base.m_toolTip = Baseline_UI.CommandWaqIni_Tooltip;
            base.m_name = "Baseline_CommandWaqIni";
            
            // A failure to load the bitmap is only traced and not rethrown, so the command is
            // still constructed, just without its icon.
            try
            {
                m_bitmap = Properties.Resources.CommandConversionWaqua;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overriden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            // With a null hook, application stays null and m_enabled keeps its base value.
            if (hook == null)
                return;

            // The as cast yields null instead of throwing when the hook is not an IApplication.
            application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        /// <summary>
        /// Combines the base flag, which OnCreate sets only for ArcMap, with the extension state.
        /// If the extension is not found, result stays false and the command is disabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // check if extension available
                bool result = false;
                UID uid = new UIDClass();
                // The extension is looked up by its ProgID string rather than by a GUID.
                uid.Value = "Baseline.ArcMapExtension";
                IExtension extension = application.FindExtensionByCLSID(uid);
                if (extension != null)
                {
                    // Only esriESEnabled counts, so an extension that is loaded but switched off
                    // by the user also disables the command.
                    result = (extension as IExtensionConfig).State == esriExtensionState.esriESEnabled;
                }
                return base.Enabled && result;
            }
        }
        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            // When a function cannot start, the user is asked whether to abort. Yes leaves without
            // doing anything, and No carries on and runs the function anyway.
            if (!baseline.CanStartFunction())
            {
                if (BaselineMessageBox.ShowYesNo(Baseline_UI.DlgMessageAbortFunction) ==
                    System.Windows.Forms.DialogResult.Yes)
                    return;
            }

            // Declared outside the try block so that the finally block can hide the window
            // whatever path is taken.
            Progressor.Progressor progressor = null; 
            try
            {
                #region Log command starting
                baseline.Log.Info(EnumLogType.File, "Command WaqIni activated");
                #endregion

                FunctionWaqIniUI functionUI = new FunctionWaqIniUI();
                // A null result means the dialog was cancelled; any other object is passed
                // unchanged to FunctionWaqIni.Execute.
                object functionParameters = functionUI.Execute();
       
                if (functionParameters != null)
                {
                    FunctionWaqIni function = new FunctionWaqIni();

                    progressor = new Progressor.Progressor(false);
                    progressor.Title = "Baseline";
                    progressor.Message = Baseline_UI.ProgressMessageWaqIni;
                    // Using the function's own step count lets the counts sent through
                    // ProgressUpdate fill the bar exactly, for example count 5 of 10 shows half.
                    progressor.MaxCount = function.ProgressSteps;
                    // Parents the progress window to the ArcMap main window through its hWnd.
                    progressor.Show(new ApplicationWindow(application.hWnd));
                    // The handler must be assigned before Execute, otherwise the steps reported
                    // during execution never reach the window.
                    function.ProgressUpdate =
                        new BaselineFunction.ProgressHandler((count) =>
                            {
                                progressor.Count = count;
                            }
                        );


                    function.Execute(functionParameters);
                    BaselineMessageBox.ShowMessage(
                        string.Format(Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgWaqIni_Title)
                        );
                }
                else
                {
                    #region Log cancelled
                    baseline.Log.Info(EnumLogType.File, "Function cancelled");
                    #endregion
                }
                #region Log command succesfully finished
                // Also written after a cancel, because the cancel branch does not leave the try
                // block early.
                baseline.Log.Info(EnumLogType.File, "Command WaqIni successfully finished");
                #endregion
            }
            catch (BaselineException ex)
            {
                // BaselineException is caught before the general Exception, as C# requires for a
                // more specific type. Only its message is logged, while other exceptions also log
                // their stack trace.
                BaselineMessageBox.ShowError(ex.Message);
                #region Log command incorrectly finished
                baseline.Log.Error(EnumLogType.Notify, ex.Message);
                baseline.Log.Info(EnumLogType.Notify,
                    string.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                // The function logger is finished after the Notify entries are written; the File
                // entries come after that call.
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.File, ex.Message);
                baseline.Log.Info(EnumLogType.File, "Command WaqIni incorrectly finished");
                #endregion
            }
            catch (Exception ex)
            {
                BaselineMessageBox.ShowError(ex.Message);
                #region Log command incorrectly finished
                baseline.Log.Error(EnumLogType.Notify, ex.Message);
                baseline.Log.Error(EnumLogType.Notify, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Notify,
                    string.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.File, ex.Message);
                baseline.Log.Error(EnumLogType.File, ex.StackTrace);
                baseline.Log.Info(EnumLogType.File, "Command WaqIni incorrectly finished");
                #endregion
            }
            finally
            {
                // The window is created only after parameters are confirmed, so it is null after a
                // cancel or an early failure, and the check avoids hiding a window that was never
                // shown.
                if (progressor != null)
                    progressor.Hide();
            }
        }
        #endregion
    }
}
