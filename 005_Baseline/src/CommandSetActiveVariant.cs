/*
 * Lets the user choose the active variant from ArcMap. Enabled follows the state of the Baseline
 * extension. After the start-function check, OnClick gets input from FunctionSetActiveVariantUI
 * and, if the user submits it, runs FunctionSetActiveVariant behind a progressor that receives
 * only count updates. Completion is reported on the ArcMap status bar rather than in a dialog, and
 * every outcome is logged through the BaselineSystem singleton.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using Progressor;

namespace Baseline
{
    /// <summary>
    /// Summary description for CommandSetActiveVariant.
    /// </summary>
    [Guid("89880228-d907-4940-9a13-992d434634e2")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandSetActiveVariant")]
    public sealed class CommandSetActiveVariant : BaseCommand
	{
        /// <summary>
        /// Set in OnCreate; Enabled, the progressor's parent window and the status bar message in
        /// OnClick all read it.
        /// </summary>
        private IApplication _application;

		#region COM Registration Function(s)
		[ComRegisterFunction()]
		[ComVisible(false)]
		static void RegisterFunction(Type registerType)
		{
			// Required for ArcGIS Component Category Registrar support
			ArcGISCategoryRegistration(registerType);
		}

		[ComUnregisterFunction()]
		[ComVisible(false)]
		static void UnregisterFunction(Type registerType)
		{
			//Required for ArcGIS Component Category Registrar support
			ArcGISCategoryUnregistration(registerType);
		}

		#region ArcGIS Component Category Registrar generated code
		/// <summary>
		/// Required method for ArcGIS Component Category registration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryRegistration(Type registerType)
		{
			// The doubled braces produce literal braces, giving
			// HKEY_CLASSES_ROOT\CLSID\{89880228-d907-4940-9a13-992d434634e2} for this class.
			MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
		}
		/// <summary>
		/// Required method for ArcGIS Component Category unregistration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryUnregistration(Type registerType)
		{
			MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
		}

		#endregion
		#endregion

		/// <summary>
		/// Localized texts are fixed here, at construction, from the UI culture current at that
		/// moment.
		/// </summary>
		public CommandSetActiveVariant()
		{
			m_category = "Baseline"; //localizable text 
            m_caption = Localization.Baseline_UI.CommandSetActiveVariant_Caption;  //localizable text 
            m_message = Localization.Baseline_UI.CommandSetActiveVariant_Message; //localizable text 
            m_toolTip = Localization.Baseline_UI.CommandSetActiveVariant_Tooltip; //localizable text 
			m_name = "Baseline_CommandSetActiveVariant";
			
			try
			{
                // A failure to load the bitmap is traced and otherwise ignored, so the command
                // still appears.
                m_bitmap = Properties.Resources.MapOpen;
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
            if (hook == null)
                return;
			
            // Enabled dereferences _application, so it has to be assigned here before ArcMap
            // queries the command state.
            _application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
        }

        public override bool Enabled
        {
            get
            {
                bool baselineExtensionEnabled = false;

                UID extension = new UIDClass();
                extension.Value = "Baseline.ArcMapExtension";

                IExtension arcExt = _application.FindExtensionByCLSID(extension);
                if (arcExt != null)
                {
                    // Only an extension reporting esriESEnabled counts; a missing extension leaves
                    // the flag false and the command greyed out.
                    baselineExtensionEnabled = (arcExt as IExtensionConfig).State == esriExtensionState.esriESEnabled;
                }

                // base.Enabled carries m_enabled from OnCreate, so outside ArcMap the command is
                // off whatever the extension state.
                return base.Enabled && baselineExtensionEnabled;
            }
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            // The dialog below appears only when CanStartFunction is false. Yes returns without
            // starting, and any other answer goes on.
            BaselineSystem baselineSystem = BaselineSystem.GetInstance();

            //  Can we really start a new function?
            if (!baselineSystem.CanStartFunction() &&
                BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                return;

            // Stays null if the user cancels, so the finally block has nothing to hide.
            Progressor.Progressor progressor = null;
            try
            {
                baselineSystem.Log.Info(EnumLogType.File , "Command SetActiveVariant activated");

                FunctionSetActiveVariantUI functionSetActiveVariantUI = new FunctionSetActiveVariantUI();
                object inputObject = functionSetActiveVariantUI.Execute();

                if (inputObject != null)
                {
                    FunctionSetActiveVariant functionSetActiveVariant = new FunctionSetActiveVariant();
                    progressor = new Progressor.Progressor(false);
                    progressor.Title = "Baseline";
                    progressor.Message = Localization.Baseline_UI.ProgressMessageSetActiveVariant;
                    // MaxCount comes from the function's ProgressSteps. Only ProgressUpdate is
                    // connected, so the message set here stays for the whole run.
                    progressor.MaxCount = functionSetActiveVariant.ProgressSteps;
                    progressor.Show(new ApplicationWindow(_application.hWnd));

                    functionSetActiveVariant.ProgressUpdate = new BaselineFunction.ProgressHandler(delegate(int count) { progressor.Count = count; });
                    functionSetActiveVariant.Execute(inputObject);

                    // Pane 0 of the ArcMap status bar gets the finished text; this line is reached
                    // only when Execute returns without throwing.
                    _application.StatusBar.set_Message(0, string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgSelectActiveVariant_Title));  
                }
                else
                {
                    baselineSystem.Log.Info(EnumLogType.File, "Function cancelled");
                }
            
                // Reached after a cancel as well, so this line alone does not mean a variant was
                // set.
                baselineSystem.Log.Info(EnumLogType.File, "Command SetActiveVariant successfully finished");
            }
            catch (BaselineException baselineException)
            {
                BaselineMessageBox.ShowError(baselineException.Message);

                // Errors go to the combined error and log file with a finish timestamp in
                // day-month-year 24-hour form. The function logger is then finished, and the
                // general file log records the failure.
                baselineSystem.Log.Error(EnumLogType.ErrorAndLogfile, baselineException.Message);

                baselineSystem.Log.Info(EnumLogType.ErrorAndLogfile, string.Format("Function finished incorrectly at {0:dd-MM-yyyy HH:mm:ss}", System.DateTime.Now));
                baselineSystem.Log.FinishFunctionLogger();
                baselineSystem.Log.Error(EnumLogType.File, baselineException.Message);
                baselineSystem.Log.Info(EnumLogType.File, "Command SetActiveVariant incorrectly finished");            
            }
            catch (Exception exception)
            {
                // Unlike the Baseline case, the stack trace is also written to both logs.
                BaselineMessageBox.ShowError(exception.Message);

                baselineSystem.Log.Error(EnumLogType.ErrorAndLogfile, exception.Message);
                baselineSystem.Log.Error(EnumLogType.ErrorAndLogfile, exception.StackTrace);

                baselineSystem.Log.Info(EnumLogType.ErrorAndLogfile, string.Format("Function finished incorrectly at {0:dd-MM-yyyy HH:mm:ss}", System.DateTime.Now));
                baselineSystem.Log.FinishFunctionLogger();
                baselineSystem.Log.Error(EnumLogType.File, exception.Message);
                baselineSystem.Log.Error(EnumLogType.File, exception.StackTrace);

                baselineSystem.Log.Info(EnumLogType.File, "Command SetActiveVariant incorrectly finished");             
            }
            finally
            {
                // Runs on every exit, hiding the progressor if Execute threw after it was shown.
                if (progressor != null)
                    progressor.Hide();
            }
        }
        #endregion
	}
}
