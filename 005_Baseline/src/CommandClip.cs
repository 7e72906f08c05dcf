/*
 * Runs the clip function from ArcMap. The command is enabled only inside ArcMap while the Baseline
 * extension is enabled, and OnClick checks that a function may start and that a 3D Analyst license
 * exists. FunctionClipUI collects the input. If the user submits it, a FunctionClip runs with a
 * step progressor fed through its progress and message handlers, and a warning built from
 * WarningListFilesNoLongerValid is added for the MetaInfoLijsten directory. Every outcome is
 * written to the Baseline log, and the finally block hides the progressor.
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
    /// Summary description for CommandClip.
    /// </summary>
    [Guid("a57ffbda-06f7-408e-93f2-75c6c99981e6")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandClip")]
    public sealed class CommandClip : BaseCommand
	{
        /// <summary>
        /// Assigned in OnCreate; Enabled and OnClick dereference it, so OnCreate must have run with
        /// an IApplication hook first.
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
			// Registers under HKEY_CLASSES_ROOT\CLSID\{guid}; the doubled braces in the format
			// string become literal braces around the GUID.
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
		/// Resource strings are read here, so captions use the UI culture in effect when the
		/// command object is built.
		/// </summary>
		public CommandClip()
		{
			m_category = "Baseline"; //localizable text 
            m_caption = Localization.Baseline_UI.CommandClip_Caption;  //localizable text 
            m_message = Localization.Baseline_UI.CommandClip_Message; //localizable text 
            m_toolTip = Localization.Baseline_UI.CommandClip_Tooltip; //localizable text 
			m_name = "Baseline_CommandClip";
			
			try
			{
                // If loading the bitmap throws, only a trace line is written, and the command
                // stays usable without an image.
                m_bitmap = Properties.Resources.LayerMasking_CLIP;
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
                bool baselineExtensionEnabled = false;

                UID extension = new UIDClass();
                extension.Value = "Baseline.ArcMapExtension";

                IExtension arcExt = _application.FindExtensionByCLSID(extension);
                if (arcExt != null)
                {
                    baselineExtensionEnabled = ((IExtensionConfig)arcExt).State == esriExtensionState.esriESEnabled;
                }

                // True only when m_enabled from OnCreate is true and the extension found by ProgId
                // reports esriESEnabled; a missing extension counts as disabled.
                return base.Enabled && baselineExtensionEnabled; 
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
            // The confirmation dialog below appears only when CanStartFunction returns false. A
            // Yes answer stops here, and any other answer continues.
            BaselineSystem baselineSystem = BaselineSystem.GetInstance();

            //  Can we really start a new function?
            if (!baselineSystem.CanStartFunction() &&
                BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                return;

            // Only 3D Analyst is required here. The check runs before the try, so a failure is
            // shown to the user but not logged.
            if (!LicenseManager.Check3DAnalystLicense)
            {
                BaselineMessageBox.ShowMessage("3D Analyst license required for this function");
                return;
            }

            // Stays null when the user cancels, so the finally block hides only a progressor that
            // was created.
            Progressor.Progressor progressor = null;
            try
            {
                baselineSystem.Log.Info(EnumLogType.File,"Command Clip activated");

                FunctionClipUI functionClipUI = new FunctionClipUI();
                object inputObject = functionClipUI.Execute();

                // If input was submitted from form ...
                if (inputObject != null)
                {
                    FunctionClip functionClip = new FunctionClip();
                    // A step progressor whose maximum is FunctionClip.ProgressSteps, so the counts
                    // passed to ProgressUpdate move the bar toward that number of steps.
                    progressor = new Progressor.Progressor(Progressor.Progressor.ProgressorType.StepProgressor, false, true);
                    progressor.Title = "Baseline Clip";
                    progressor.Message = "Start " + Localization.Baseline_UI.ProgressMessageClip; ;
                    progressor.MaxCount = functionClip.ProgressSteps;
                    progressor.Show(new ApplicationWindow(_application.hWnd));

                    // The delegates capture the local progressor. ProgressUpdate sets the count,
                    // MessageUpdate sets the main line and Message2Update sets the second line.
                    functionClip.ProgressUpdate = new BaselineFunction.ProgressHandler(delegate(int count) { progressor.Count = count; });
                    functionClip.MessageUpdate = new BaselineFunction.MessageHandler(delegate(string message) { progressor.Message = message; });
                    functionClip.Message2Update = new BaselineFunction.MessageHandler(delegate(string message) { progressor.Message2 = message; });
                    functionClip.Execute(inputObject);
                    // Shown only if Execute returns without throwing. The finished text and the
                    // warning naming DataProtocol.Directories.MetaInfoLijsten are separated by a
                    // blank line.
                    BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgClip_Title) + "\r\n\r\n" + string.Format(Localization.Baseline_UI.WarningListFilesNoLongerValid, DataProtocol.Directories.MetaInfoLijsten));
                }
                else
                {
                    baselineSystem.Log.Info(EnumLogType.File, "Function cancelled");
                }
                // Logged after a cancel too, since both branches fall through to this line.
                baselineSystem.Log.Info(EnumLogType.File, "Command Clip successfully finished");
            }
            catch (BaselineException baselineException)
            {
                BaselineMessageBox.ShowError(baselineException.Message);

                // Baseline errors go to the Logfile target, with a finish line in day-month-year
                // 24-hour form. Only the function logger is finished before the file log records
                // the failure.
                baselineSystem.Log.Error(EnumLogType.Logfile, baselineException.Message);

                baselineSystem.Log.Info(EnumLogType.Logfile, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", System.DateTime.Now));
                baselineSystem.Log.FinishFunctionLogger();
                baselineSystem.Log.Error(EnumLogType.File, baselineException.Message);
                baselineSystem.Log.Info(EnumLogType.File, "Command Clip incorrectly finished");
            }
            catch (Exception exception)
            {
                string strExceptionMessage = exception.Message;
                // A generic COM E_FAIL message gets a hint appended that points to the ArcToolbox
                // history folder, and that extended text is what is shown and logged.
                if( exception.Message.Contains("HRESULT E_FAIL has been returned from a call to a COM component"))
                    strExceptionMessage += "\nCheck the ArcToolbox History for more details about what went wrong with the Geoprocessor\n%appdata%\\ESRI\\DesktopX.X\\ArcToolbox\\History";

                MessageBox.Show(strExceptionMessage);

                baselineSystem.Log.Error(EnumLogType.Logfile, strExceptionMessage);
                baselineSystem.Log.Error(EnumLogType.Logfile, exception.StackTrace);

                baselineSystem.Log.Info(EnumLogType.Logfile, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", System.DateTime.Now));
                baselineSystem.Log.FinishFunctionLogger();
                baselineSystem.Log.Error(EnumLogType.File, strExceptionMessage);
                baselineSystem.Log.Error(EnumLogType.File, exception.StackTrace);

                baselineSystem.Log.Info(EnumLogType.File, "Command Clip incorrectly finished");
            }
            finally
            {
                // Runs on every exit, so a progressor shown during Execute is hidden even when
                // Execute throws.
                if (progressor != null)
                    progressor.Hide();
            }
        }
        #endregion
	}
}
