/*
 * Adds an ArcMap command that runs step 1 of the roughness-element conversion. OnCreate stores the
 * host application, Enabled keeps the command active only while the Baseline extension reports
 * itself enabled, and OnClick collects step-1 input through FunctionConversionRoughnessElementsUI.
 * It then passes that input to FunctionConversionRoughnessElements while a Progressor window
 * follows its progress. Failures are shown to the user and written to the user and debug logs of
 * the shared BaselineSystem instance.
 */
using System;
using System.Diagnostics;
using System.Drawing;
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
    [ProgId("Baseline.CommandConversionRoughnessElementsStep1"),
     Guid("1A00C2C6-75C7-4610-A06C-1C45A4EEB140"),
     ClassInterface(ClassInterfaceType.None)]
    public sealed class CommandConversionRoughnessElementsStep1 : BaseCommand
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
            // The tripled braces produce literal braces around the GUID, so the key reads
            // HKEY_CLASSES_ROOT\CLSID\{1a00c2c6-75c7-4610-a06c-1c45a4eeb140}, which is the default
            // lowercase, hyphenated Guid text.
            MxCommands.Register($@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}");
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            MxCommands.Unregister($@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}");
        }

        #endregion

        /// <summary>
        /// Set only in OnCreate and read by Enabled and OnClick, so both of them rely on OnCreate
        /// having received an IApplication hook.
        /// </summary>
        private IApplication application;

        public CommandConversionRoughnessElementsStep1()
        {
            m_category = "Baseline";
            m_caption = BaselineResources.CommandConversionRoughnessElementsStep1_Caption;
            m_message = BaselineResources.CommandConversionRoughnessElementsStep1_Message;
            m_toolTip = BaselineResources.CommandConversionRoughnessElementsStep1_Tooltip;
            // Evaluates to "Baseline_CommandConversionRoughnessElementsStep1", because GetType
            // returns the runtime class.
            m_name = "Baseline_" + GetType().Name;

            try
            {
                // A resource failure is only traced, so the command is still constructed, without
                // an icon.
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
                // UID.Value takes a ProgID as well as a GUID string. This value matches the ProgId
                // of ArcMapExtension, whose IExtensionConfig.State is read below.
                UID uid = new UIDClass { Value = "Baseline.ArcMapExtension" };
                IExtension extension = application.FindExtensionByCLSID(uid);
                if (extension != null)
                {
                    isExtensionEnabled = ((IExtensionConfig)extension).State == esriExtensionState.esriESEnabled;
                }
                // Both conditions must hold. base.Enabled carries the ArcMap-only flag set in
                // OnCreate, and the extension must report esriESEnabled. If no extension is found,
                // the command stays disabled.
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
            // If CanStartFunction returns false, the user is asked. Yes returns without running
            // anything. No carries on as if the check had passed.
            if (!baseline.CanStartFunction() && BaselineMessageBox.ShowYesNo(BaselineResources.DlgMessageAbortFunction) == DialogResult.Yes)
                return;

            // Declared outside try so that finally can hide it. It stays null when the dialog is
            // cancelled or when an error comes before it is created.
            Progressor.Progressor progressor = null;

            try
            {
                baseline.Log.Info(EnumLogType.Debug, "Command Waq2prof (conversion roughness elements - step 1) activated");
                FunctionConversionRoughnessElementsUI functionConversionRoughnessElementsUI = new FunctionConversionRoughnessElementsUI();
                // The step number selects the step-1 input dialog. A null result is treated as a
                // cancel and skips the conversion.
                object functionResult = functionConversionRoughnessElementsUI.Execute((int) FunctionConversionRoughnessElements.Step.Step1);
                if (functionResult != null)
                {
                    FunctionConversionRoughnessElements functionConversionRoughnessElements = new FunctionConversionRoughnessElements();
                    progressor = new Progressor.Progressor(false)
                    {Title = "Baseline", Message = string.Format(BaselineResources.ProgressMessageConversionRoughnessElements, BaselineResources.CommandConversionRoughnessElementsStep1_Caption), MaxCount = functionConversionRoughnessElements.ProgressSteps};
                    // The window is owned by the ArcMap main window through its hWnd.
                    progressor.Show(new ApplicationWindow(application.hWnd));
                    // MaxCount came from ProgressSteps above. Each count the function reports is
                    // written straight to the window, so the function itself moves the bar.
                    functionConversionRoughnessElements.ProgressUpdate = count => progressor.Count = count;
                    functionConversionRoughnessElements.Execute(functionResult);
                    // The trailing "1" (step 2 passes "2") has no placeholder in the shared finished
                    // message and is not shown.
                    BaselineMessageBox.ShowMessage(string.Format(BaselineResources.DlgMessageFunctionFinished, (string.Format(BaselineResources.DlgConversionToRoughnessElementsTitle)), "1"));
                }
                else
                {
                    baseline.Log.Info(EnumLogType.Debug, "Function cancelled");
                }
                baseline.Log.Info(EnumLogType.Debug, "Command Waq2prof (conversion roughness elements - step 1) successfully finished");
            }
            catch (BaselineException be)
            {
                BaselineMessageBox.ShowError(be.Message);
                // User-log entries are written before FinishFunctionLogger and debug entries after
                // it. The general handler below keeps that order and also logs the stack trace.
                baseline.Log.Error(EnumLogType.User, be.Message);
                baseline.Log.Info(EnumLogType.User, string.Format($"Function incorrectly finished at {DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}"));
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.Debug, be.Message);
                baseline.Log.Info(EnumLogType.Debug, "Command Waq2prof (conversion roughness elements - step 1) incorrectly finished");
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
                baseline.Log.Info(EnumLogType.Debug, "Command Waq2prof (conversion roughness elements - step 1) incorrectly finished");
            }
            finally
            {
                // Runs on success, cancel and error alike. The null check covers every path on
                // which no window was created.
                progressor?.Hide();
            }
        }
    }
}
