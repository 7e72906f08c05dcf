/*
 * Adds an ArcMap command that runs step 2 of the roughness-element conversion. It mirrors the
 * step-1 command except for the step number, captions and log texts. OnCreate stores the host
 * application, and Enabled requires the Baseline extension to report esriESEnabled. OnClick passes
 * the step-2 dialog result to FunctionConversionRoughnessElements under a Progressor window and
 * reports errors to the user and to both logs.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using BaselineResources = Baseline.Localization.Baseline_UI;
using Progressor;

namespace Baseline
{
    [ProgId("Baseline.CommandConversionRoughnessElementsStep2"),
     Guid("C5B27AD1-664D-4CFE-9CEA-3817B4E0A7C6"),
     ClassInterface(ClassInterfaceType.None)]
    public sealed class CommandConversionRoughnessElementsStep2 : BaseCommand
    {
        #region ArcGIS Component Category Registrar generated code

        [ComRegisterFunction, ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction, ComVisible(false)]
        public static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The tripled braces wrap the GUID in literal braces, giving
            // HKEY_CLASSES_ROOT\CLSID\{c5b27ad1-664d-4cfe-9cea-3817b4e0a7c6}.
            MxCommands.Register($@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}");
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            MxCommands.Unregister($@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}");
        }

        #endregion

        /// <summary>
        /// Assigned only in OnCreate. Enabled and OnClick dereference it afterwards.
        /// </summary>
        private IApplication application;

        public CommandConversionRoughnessElementsStep2()
        {
            m_category = "Baseline";
            m_caption = BaselineResources.CommandConversionRoughnessElementsStep2_Caption;
            m_message = BaselineResources.CommandConversionRoughnessElementsStep2_Message;
            m_toolTip = BaselineResources.CommandConversionRoughnessElementsStep2_Tooltip;
            // Evaluates to "Baseline_CommandConversionRoughnessElementsStep2".
            m_name = "Baseline_" + GetType().Name;

            try
            {
                // Uses the same bitmap as the step-1 command. A load failure is only traced,
                // leaving the command without an icon.
                m_bitmap = Properties.Resources.CommandConversionSobekWaq2Prof;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        public override bool Enabled
        {
            get
            {
                bool isExtensionEnabled = false;
                // Looks up the extension by the ProgId declared on ArcMapExtension. UID.Value
                // accepts that ProgID string in place of a GUID.
                UID uid = new UIDClass { Value = "Baseline.ArcMapExtension" };
                IExtension extension = application.FindExtensionByCLSID(uid);
                if (extension != null)
                {
                    isExtensionEnabled = ((IExtensionConfig)extension).State == esriExtensionState.esriESEnabled;
                }
                // Enabled only when the hook was an ArcMap application and the extension is found
                // and reports esriESEnabled.
                return base.Enabled && isExtensionEnabled;
            }
        }

        public override void OnCreate(object hook)
        {
            if (hook == null) return;

            application = hook as IApplication;

            //Disable if it is not ArcMap
            m_enabled = (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication);
        }

        public override void OnClick()
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();
            // A false CanStartFunction prompts the user. Yes aborts the click, and No proceeds
            // with the function anyway.
            if (!baseline.CanStartFunction() && BaselineMessageBox.ShowYesNo(BaselineResources.DlgMessageAbortFunction) == DialogResult.Yes)
                return;

            // Kept outside try so that finally can reach it. It is still null after a cancel or an
            // early failure.
            Progressor.Progressor progressor = null;

            try
            {
                baseline.Log.Info(EnumLogType.Debug,"Command Waq2prof (conversion roughness elements - step 2) activated");
                FunctionConversionRoughnessElementsUI functionConversionRoughnessElementsUI = new FunctionConversionRoughnessElementsUI();
                // Step2 makes the shared dialog collect step-2 input. A null return means the user
                // cancelled.
                object functionResult = functionConversionRoughnessElementsUI.Execute((int)FunctionConversionRoughnessElements.Step.Step2);
                if (functionResult != null)
                {
                    FunctionConversionRoughnessElements functionConversionRoughnessElements = new FunctionConversionRoughnessElements();
                    // The progress maximum is the function's ProgressSteps, and the message fills
                    // in the step-2 caption.
                    progressor = new Progressor.Progressor(false)
                    { Title = "Baseline", Message = string.Format(BaselineResources.ProgressMessageConversionRoughnessElements, BaselineResources.CommandConversionRoughnessElementsStep2_Caption), MaxCount = functionConversionRoughnessElements.ProgressSteps };
                    progressor.Show(new ApplicationWindow(application.hWnd));
                    // The callback writes each reported count to the window, so progress follows
                    // the function's own counting.
                    functionConversionRoughnessElements.ProgressUpdate = count => progressor.Count = count;
                    functionConversionRoughnessElements.Execute(functionResult);
                    // "2" has no placeholder in the shared completion message and is not shown.
                    BaselineMessageBox.ShowMessage(string.Format(BaselineResources.DlgMessageFunctionFinished, (string.Format(BaselineResources.DlgConversionToRoughnessElementsTitle)),"2"));
                }
                else
                {
                    baseline.Log.Info(EnumLogType.Debug, "Function cancelled");
                }
                baseline.Log.Info(EnumLogType.Debug, "Command Waq2prof (conversion roughness elements - step 2) successfully finished");
            }
            catch (BaselineException be)
            {
                BaselineMessageBox.ShowError(be.Message);
                // Error order: user-log lines first, then FinishFunctionLogger, then debug-log
                // lines. Non-Baseline exceptions below also record the stack trace in both logs.
                baseline.Log.Error(EnumLogType.User, be.Message);
                baseline.Log.Info(EnumLogType.User, string.Format($"Function incorrectly finished at {DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}"));
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.Debug, be.Message);
                baseline.Log.Info(EnumLogType.Debug, "Command Waq2prof (conversion roughness elements - step 2) incorrectly finished");
            }
            catch (Exception e)
            {
                BaselineMessageBox.ShowError(e.Message);
                baseline.Log.Error(EnumLogType.User, e.Message);
                baseline.Log.Error(EnumLogType.User, e.StackTrace);
                baseline.Log.Info(EnumLogType.User, $"Function incorrectly finished at {DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}");
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.Debug, e.Message);
                baseline.Log.Error(EnumLogType.Debug, e.StackTrace);
                baseline.Log.Info(EnumLogType.Debug, "Command Waq2prof (conversion roughness elements - step 2) incorrectly finished");
            }
			finally
			{
                // Hides the window whether the function finished, was cancelled or threw. It does
                // nothing when no window was created.
                progressor?.Hide();
            }
        }
    }
}
