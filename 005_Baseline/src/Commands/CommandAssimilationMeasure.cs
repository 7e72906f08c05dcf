/*
 * Runs the assimilation of measures in ArcMap as a staged workflow. The stages are an optional
 * abort prompt, a license gate, input collection, validation of the measure list, a protocol
 * check, a user confirmation and the execution itself. A single Progressor window is reused across
 * the stages: its message, MaxCount and count are reset before each stage, and the function
 * reports progress and messages to it through callbacks. Validation and protocol-check failures
 * are recorded in local strings that the finally block passes to WriteFinishedToLog, and the same
 * block always hides the progressor.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Baseline.Localization;
using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;

namespace Baseline.Commands
{
    [ClassInterface(ClassInterfaceType.None), Guid("9c50c92e-c74a-4639-b57e-5e8edfa59131"), ProgId("Baseline.CommandAssimilationMeasure")]
    public sealed class CommandAssimilationMeasure : BaseCommand
    {
        private IApplication _application;

        #region COM Registration Function(s)

        [ComRegisterFunction, ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction, ComVisible(false)]
        public static void UnregisterFunction(Type registerType)
        {
            ArcGISCategoryUnregistration(registerType);
        }

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        #endregion

        public CommandAssimilationMeasure()
        {
            m_category = "Baseline";
            m_caption = Baseline_UI.CommandAssimilationMeasure_Caption;
            m_message = Baseline_UI.CommandAssimilationMeasure_Message;
            m_toolTip = Baseline_UI.CommandAssimilationMeasure_Tooltip;
            m_name = "Baseline_CommandAssimilationMeasure";
            try
            {
                m_bitmap = Resources.RasterFunctionRemap;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overriden Class Methods

        public override bool Enabled
        {
            get
            {
                bool isActive = false;
                UID uid = new UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                IExtension ext = _application.FindExtensionByCLSID(uid);
                if (ext != null)
                    isActive = ((ext as IExtensionConfig).State == esriExtensionState.esriESEnabled);
                return (base.Enabled && isActive);
            }
        }

        public override void OnCreate(object hook)
        {
            if (hook == null)
                return;
            _application = hook as IApplication;

            //Disable if it is not ArcMap.
            if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        public override void OnClick()
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();
            // When BaselineSystem reports that a function cannot start now, the user chooses: Yes
            // returns without doing anything, and No continues despite the warning.
            if (!baseline.CanStartFunction())
            {
                if(BaselineMessageBox.ShowYesNo(Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                { 
                    return;
                }
            }

            // Both the ArcInfo/Advanced level and a 3D Analyst license are required; if either
            // check fails, the method shows a message and returns before any logging or dialog.
            if (!LicenseManager.CheckLicenseLevel("ArcInfo", true) || !LicenseManager.Check3DAnalystLicense)
            {
                BaselineMessageBox.ShowMessage("ArcInfo/Advanced license AND 3D Analyst are required for this function");
                return;
            }

            // These are declared outside the try so that the finally block can still reach them
            // after an exception. The two result strings start empty, which means no error was
            // recorded.
            FunctionAssimilateMeasures function = null;
            string protocolCheckResult = string.Empty;
            string measuresValidResult = string.Empty;
            Progressor.Progressor progressor = null;
            try
            {
                baseline.Log.Info(EnumLogType.Function, "Command Assimilation Measure activated");
                FunctionAssimilateMeasuresUI functionUI = new FunctionAssimilateMeasuresUI();
                // The dialog and the function both receive false; the same value is passed to
                // FunctionAssimilateMeasures below.
                object prInfo = functionUI.Execute(false);
                if (prInfo != null)
                {
                    function = new FunctionAssimilateMeasures(prInfo, false);
                    progressor = new Progressor.Progressor(false);
                    progressor.Title = "Baseline";
                    progressor.Message = Baseline_UI.ProgressMessageValidationMeasureList;
                    // The validation stage uses a fixed scale of 2 steps.
                    progressor.MaxCount = 2;
                    progressor.Show(new ApplicationWindow(_application.hWnd));
                    // The callback is wired before MeasuresValid is read, so any count the
                    // function reports from then on moves the progressor.
                    function.ProgressUpdate = count =>
                    {
                        progressor.Count = count;
                    };
                    if (!function.MeasuresValid)
                    {
                        // The "Baseline." text is removed wherever it occurs in the full type name
                        // before ".log" is added. For example, a name such as
                        // Baseline.Functions.FunctionAssimilateMeasures would become
                        // Functions.FunctionAssimilateMeasures.log.
                        string logName = string.Format(function.GetType().ToString().Replace("Baseline.", "") + ".log");
                        BaselineMessageBox.ShowMessage(string.Format(Baseline_UI.MessageAssimilateMeasuresInvalid, logName));
                        measuresValidResult = "Errors found during validation";
                    }
                    else
                    {
                        // The progressor is rescaled only when the check really runs. MaxCount is
                        // set one above ProgressSteps, and progress is reset first so that counts
                        // from validation do not carry over.
                        if (!function.CanProtocolCheckBeSkipped())
                        {
                            progressor.Message = Baseline_UI.ProgressMessageCheckVariant;
                            progressor.MaxCount = function.ProgressSteps + 1;
                            function.ResetProgress();
                            progressor.Refresh();
                        }
                        // ProtocolCheck is called whether or not it can be skipped. On failure,
                        // the message names the protocol check log file and the result string is
                        // set.
                        if (!function.ProtocolCheck())
                        {
                            BaselineMessageBox.ShowMessage(string.Format(Baseline_UI.MessageProtocolCheckInvalid, DataProtocol.Files.ProtocolCheckLogFile));
                            protocolCheckResult = "Errors found during protocolcheck";
                        }
                        else if (BaselineMessageBox.ShowYesNo(Baseline_UI.MessageAssimilateMeasuresValid + "\n" + Baseline_UI.DlgAssimilateMeasures_Start) == DialogResult.Yes)
                        {
                            progressor.Message = Baseline_UI.ProgressMessageAssimilateMeasures;
                            // For execution the scale is exactly ProgressSteps, and the message
                            // callback lets the function replace the progressor text stage by
                            // stage.
                            progressor.MaxCount = function.ProgressSteps;
                            function.ResetProgress();
                            progressor.Refresh();
                            function.MessageUpdate = message =>
                            {
                                progressor.Message = message;
                            };
                            function.Execute();
                            BaselineMessageBox.ShowMessage(string.Format(Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgAssimilateMeasures_Title));
                        }
                    }
                }
                else
                    baseline.Log.Info(EnumLogType.Function, "Function cancelled");
                baseline.Log.Info(EnumLogType.Function, "Command Assimilation Measure successfully finished");
            }
            catch (BaselineException ex)
            {
                BaselineMessageBox.ShowError(ex.Message);
                baseline.Log.Error(EnumLogType.Module, ex.Message);
                baseline.Log.Info(EnumLogType.Module, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                baseline.Log.Error(EnumLogType.Function, ex.Message);
                baseline.Log.Info(EnumLogType.Function, "Command Assimilation Measure incorrectly finished");
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                // The text of a failed geoprocessor COM call is matched, and a hint pointing to
                // the ArcToolbox history folder is appended to the message.
                if (ex.Message.Contains("HRESULT E_FAIL has been returned from a call to a COM component"))
                    message += "\nCheck the ArcToolbox History for more details about what went wrong with the Geoprocessor\n%appdata%\\ESRI\\DesktopX.X\\ArcToolbox\\History";
                // Unexpected errors use a plain MessageBox, and the extended message is the one
                // written to both logs.
                MessageBox.Show(message);
                baseline.Log.Error(EnumLogType.Module, message);
                baseline.Log.Error(EnumLogType.Module, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Module, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                baseline.Log.Error(EnumLogType.Function, message);
                baseline.Log.Error(EnumLogType.Function, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Function, "Command Assimilation Measure incorrectly finished");
            }
            finally
            {
                if (function != null)
                    function.WriteFinishedToLog((measuresValidResult == string.Empty) ? protocolCheckResult : measuresValidResult);
                if (progressor != null)
                    progressor.Hide();
            }
        }
        #endregion
    }
}
