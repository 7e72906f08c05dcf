/*
 * Adds an ArcMap command that applies a projection through FunctionSetProjection. The input comes
 * from FunctionSetProjectionUI. After the function runs, it checks whether the map layers match
 * the projection code in the Baseline settings and adds a warning to the completion message if
 * they differ. Enabled depends on the Baseline extension reporting esriESEnabled, and a Progressor
 * window follows the work.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using BaselineResources = Baseline.Localization.Baseline_UI;
using Progressor;

namespace Baseline
{
    [ProgId("Baseline.CommandSetProjection"),
     Guid("b54bdaff-d5c5-4e7e-9033-216a8be08344"),
     ClassInterface(ClassInterfaceType.None)]
    public sealed class CommandSetProjection : BaseCommand
    {
        #region ArcGIS Component Category Registrar generated code

        [ComRegisterFunction, ComVisible(false)]
        private static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction, ComVisible(false)]
        private static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // Tripled braces wrap the GUID in literal braces, giving
            // HKEY_CLASSES_ROOT\CLSID\{b54bdaff-d5c5-4e7e-9033-216a8be08344} as the registered
            // key.
            MxCommands.Register($@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}");
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            MxCommands.Unregister($@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}");
        }

        #endregion

        #endregion

        /// <summary>
        /// Set only by OnCreate. Enabled and OnClick use it for the extension lookup and the
        /// progress-window owner.
        /// </summary>
        private IApplication m_application;

        public CommandSetProjection()
        {
            m_category = "Baseline";
            m_caption = BaselineResources.CommandSetProjection_Caption;
            m_message = BaselineResources.CommandSetProjection_Message;
            m_toolTip = BaselineResources.CommandSetProjection_Tooltip;
            // Evaluates to "Baseline_CommandSetProjection".
            m_name = "Baseline_" + GetType().Name;

            try
            {
                // A failure to load the icon is traced and swallowed, so construction still
                // succeeds.
                m_bitmap = Properties.Resources.CoordinateSystem16;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        public override void OnCreate(object hook)
        {
            if (hook == null) return;

            // A hook that is not an IApplication leaves m_application null, while m_enabled below
            // is still set from the hook type.
            m_application = hook as IApplication;

            //Disable if it is not ArcMap
            m_enabled = (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication);
        }

        public override bool Enabled
        {
            get
            {
                bool isExtensionEnabled = false;
                ESRI.ArcGIS.esriSystem.UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                // The UID holds the ProgId of ArcMapExtension. If no extension is found,
                // isExtensionEnabled stays false.
                ESRI.ArcGIS.esriSystem.IExtension extension = m_application.FindExtensionByCLSID(uid);
                if (extension != null)
                {
                    isExtensionEnabled = ((ESRI.ArcGIS.esriSystem.IExtensionConfig)extension).State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled;
                }
                // Requires both the ArcMap-only flag from OnCreate, carried by base.Enabled, and
                // an extension state of esriESEnabled.
                return base.Enabled && isExtensionEnabled;
            }
        }

        public override void OnClick()
        {

            BaselineSystem baseline = BaselineSystem.GetInstance();
            // When CanStartFunction is false, answering Yes returns at once, and even the finally
            // logging below is skipped. Answering No runs the function anyway.
            if (!baseline.CanStartFunction() && BaselineMessageBox.ShowYesNo(BaselineResources.DlgMessageAbortFunction) == DialogResult.Yes)
                return;

            // Outside try so that finally can hide it. It stays null when the dialog is cancelled
            // or fails first.
            Progressor.Progressor progressor = null;

            try
            {
                baseline.Log.Info(EnumLogType.Debug, "Command SetProjection activated");
                FunctionSetProjectionUI functionSetProjectionUI = new FunctionSetProjectionUI();
                // A null result is treated as a cancel.
                object functionResult = functionSetProjectionUI.Execute();
                if (functionResult != null)
                {
                    FunctionSetProjection functionSetProjection = new FunctionSetProjection();
                    progressor = new Progressor.Progressor(false) { Title = "Baseline", Message = BaselineResources.ProgressMessageSetProjection, MaxCount = functionSetProjection.ProgressSteps };
                    progressor.Show(new ApplicationWindow(m_application.hWnd));
                    // Each count the function reports goes straight to the window, and MaxCount
                    // was set from ProgressSteps.
                    functionSetProjection.ProgressUpdate = count => progressor.Count = count;
                    functionSetProjection.Execute(functionResult);

                    int projectionCode;
                    string projectionWarning = string.Empty;
                    // The layer check runs only if the settings value parses as an int. For
                    // example, "12345" passes 12345 to CompareProjectionOfMapLayers, while an
                    // empty or non-numeric value skips the check and gives no warning. A false
                    // result means the layers differ from that code.
                    if (int.TryParse(baseline.Settings.Projection, out projectionCode) && !baseline.MapHelper.CompareProjectionOfMapLayers(projectionCode))
                    {
                        baseline.Log.Warn(EnumLogType.User, BaselineResources.WarningDifferentProjectionOnMap);
                        // The leading ". " and line break attach the warning as a second sentence
                        // after the standard finished message.
                        projectionWarning = ". " + Environment.NewLine + BaselineResources.WarningDifferentProjectionOnMap;
                    }

                    // Without a mismatch, projectionWarning is empty and only the finished message
                    // is shown.
                    BaselineMessageBox.ShowMessage($"{string.Format(BaselineResources.DlgMessageFunctionFinished, BaselineResources.CommandSetProjection_Caption)}{projectionWarning}");
                }
                else
                {
                    baseline.Log.Info(EnumLogType.Debug, "Function cancelled");
                }
                baseline.Log.Info(EnumLogType.Debug, "Command SetProjection successfully finished");
            }
            catch (BaselineException be)
            {
                BaselineMessageBox.ShowError(be.Message);
                baseline.Log.Error(EnumLogType.User, be.Message);
                // Only the user and debug logs are written here, with no FinishFunctionLogger
                // call. The general handler below also records the stack trace.
                baseline.Log.Info(EnumLogType.User, $"Function incorrectly finished at {DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}");
                baseline.Log.Error(EnumLogType.Debug, be.Message);
                baseline.Log.Info(EnumLogType.Debug, "Command SetProjection incorrectly finished");
            }
            catch (Exception e)
            {
                BaselineMessageBox.ShowError(e.Message);
                baseline.Log.Error(EnumLogType.User, e.Message);
                baseline.Log.Error(EnumLogType.User, e.StackTrace);
                baseline.Log.Info(EnumLogType.User, $"Function incorrectly finished at {DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}");
                baseline.Log.Error(EnumLogType.Debug, e.Message);
                baseline.Log.Error(EnumLogType.Debug, e.StackTrace);
                baseline.Log.Info(EnumLogType.Debug, "Command SetProjection incorrectly finished");
            }
            finally
            {
                // Logged on success, cancel and error alike, after either handler has run. The
                // null check skips hiding when no window was made.
                baseline.Log.Info(EnumLogType.Debug, "Command SetProjection finished");
                progressor?.Hide();
            }
        }
    }
}
