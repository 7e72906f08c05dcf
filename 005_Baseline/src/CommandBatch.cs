/*
 * Runs the batch function from ArcMap. OnCreate keeps the application hook, and Enabled ties
 * availability to the state of the Baseline extension. OnClick checks that a function may start
 * and that ArcInfo and 3D Analyst licenses are present, then lets FunctionBatchUi collect input.
 * It builds a FunctionBatch from that input, writes and validates the batch file, and only then
 * may execute the variants behind a progress window. Results and failures go to the Baseline log
 * through the BaselineSystem singleton, and the finally block hides the progress window.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ArcMapUI;
using Progressor;

namespace Baseline
{
    /// <summary>
    /// Summary description for CommandBatch.
    /// </summary>
    [Guid("ab549859-d106-49ab-be73-874bda735a92")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandBatch")]
	public sealed class CommandBatch : BaseCommand
	{
        /// <summary>
        /// Set in OnCreate from the hook; Enabled and OnClick both dereference it, so OnCreate must
        /// have received an IApplication hook before either runs.
        /// </summary>
        private IApplication _application;

		#region COM Registration Function(s)
		/// <summary>
		/// Called when the assembly is registered for COM; it adds this class to the ArcMap
		/// commands category so ArcMap can list it.
		/// </summary>
		[ComRegisterFunction()]
		[ComVisible(false)]
		static void RegisterFunction(Type registerType)
		{
			// Required for ArcGIS Component Category Registrar support
			ArcGisCategoryRegistration(registerType);
		}

		[ComUnregisterFunction()]
		[ComVisible(false)]
		static void UnregisterFunction(Type registerType)
		{
			//Required for ArcGIS Component Category Registrar support
			ArcGisCategoryUnregistration(registerType);
		}

		#region ArcGIS Component Category Registrar generated code
		/// <summary>
		/// Required method for ArcGIS Component Category registration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGisCategoryRegistration(Type registerType)
		{
			// The doubled braces in the format string yield literal braces, so the GUID
			// ab549859-d106-49ab-be73-874bda735a92 gives the key
			// HKEY_CLASSES_ROOT\CLSID\{ab549859-d106-49ab-be73-874bda735a92}.
			MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
		}
		/// <summary>
		/// Required method for ArcGIS Component Category unregistration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGisCategoryUnregistration(Type registerType)
		{
			// Builds the same key as registration, so the entry removed matches the one that was
			// added.
			MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
		}

		#endregion
		#endregion

		/// <summary>
		/// Captions, message and tooltip are read from localized resources here, so they follow the
		/// UI culture current when the command is constructed.
		/// </summary>
		public CommandBatch()
		{
			m_category = "Baseline"; //localizable text 
            m_caption = Localization.Baseline_UI.CommandBatch_Caption;  //localizable text 
            m_message = Localization.Baseline_UI.CommandBatch_Message; //localizable text 
            m_toolTip = Localization.Baseline_UI.CommandBatch_Tooltip; //localizable text 
			m_name = "Baseline_CommandBatch";
			
			// A missing or unreadable bitmap only writes a trace line; the command is still
			// created, just without an image.
			try
			{
                m_bitmap = Properties.Resources.CommandBatch;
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

                // The extension is looked up by its ProgId each time the state is queried, so
                // switching the extension off in ArcMap disables this command at once.
                IExtension arcExt = _application.FindExtensionByCLSID(extension);
                if (arcExt != null)
                {
                    baselineExtensionEnabled = ((IExtensionConfig)arcExt).State == esriExtensionState.esriESEnabled;
                }

                // Both conditions must hold. base.Enabled reflects m_enabled from OnCreate, which
                // is true only inside ArcMap, and the extension must report esriESEnabled. A
                // missing extension leaves the flag false.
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
			
            // A hook that is not an IApplication leaves _application null even though the method
            // goes on.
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
            // The confirmation dialog is shown only when CanStartFunction returns false, because
            // && short-circuits. Answering Yes then ends the click, while any other answer goes on
            // to start the batch.
            BaselineSystem baselineSystem = BaselineSystem.GetInstance();

            //  Can we really start a new function?
            if (!baselineSystem.CanStartFunction() &&
                BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                return;

            // Both checks must pass. Failing either one shows the message and returns before
            // anything is logged.
            if (!LicenseManager.CheckLicenseLevel("ArcInfo",true) || !LicenseManager.Check3DAnalystLicense)
            {
                BaselineMessageBox.ShowMessage("ArcInfo/Advanced license AND 3D Analyst are required for this function");
                return;
            }

            // Declared outside the try so the finally block can hide it; it stays null unless the
            // user confirms execution.
            Progressor.Progressor progressor = null;
            try
            {
                baselineSystem.Log.Info(EnumLogType.File, "Command Batch activated");

                //  start the batch dialog
                FunctionBatchUi functionBatch = new FunctionBatchUi(_application);
                // This return sits inside the try, so the finally block still runs, but none of
                // the finish lines below are logged.
                if( string.IsNullOrEmpty(functionBatch.Settings.ActiveVariantPath))
                {
                    BaselineMessageBox.ShowMessage("There is no active variant chosen, please choose an active variant before executing batch");
                    return;
                }
                // A null result means the user cancelled the dialog, which is logged in the else
                // branch.
                object inputObject = functionBatch.Execute();
                // Stays empty unless validation finds errors; the check after the if/else uses it
                // to decide whether the run is logged as a success or an error.
                string  result = string.Empty;

                if (inputObject != null)
                {
                    //  create a new batch definition from the input object
                    FunctionBatch batch = new FunctionBatch(inputObject);
                    //  write information to the batch file (so variants can be executed in the correct order)
                    batch.WriteToBatchFile();

                    // validate the created batchfile. 
                    int errorcount = batch.Validate();

                    //  if there is an error in the batch file
                    if (errorcount != 0)
                    {
                        // The message names FunctionBatch.log, and result records the count plus
                        // the details. For example, 2 errors give "2 error(s) occured during
                        // validation: ..." in the file log.
                        BaselineMessageBox.ShowMessage(String.Format(Localization.Baseline_UI.DlgBatchValidationNOK, "FunctionBatch.log"));
                        result = String.Format("{0} error(s) occured during validation: {1}", errorcount, batch.GetValidationErrorResultForLogfile());
                    }
                    else if (batch.OnlySaveSettings)
                    {   // if there was no error and we didn't need to do anything in the batch, then we want notification.
                        // In this branch the batch file is written and validated, but no variant
                        // is executed.
                        BaselineMessageBox.ShowMessage(Localization.Baseline_UI.DlgBatchValidationOK);
                    }
                    //  if there was no error in the batch file and the user wants to run batch.
                    else if (functionBatch.AllVariantsExecuted == false && BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgBatchValidationOK  + "\n" + Localization.Baseline_UI.DlgBatchStart) == DialogResult.Yes)
                    {
                        // Reached only when not all variants have already been executed and the
                        // user answers Yes. When AllVariantsExecuted is true the question is never
                        // asked.
                        progressor = new Progressor.Progressor(false);
                        progressor.Title = "Baseline";
                        progressor.Show(new ApplicationWindow(_application.hWnd));

                        // Each variant gets its own handlers, but all of them write to the one
                        // progressor captured by the anonymous delegates. The bar and message
                        // therefore follow whichever variant is running.
                        foreach( FunctionBatchVariant functionBatchVariant in batch.FunctionsBatchVariant)
                        {
                            functionBatchVariant.ProgressUpdate = new  BaselineFunction.ProgressHandler(delegate(int count) { progressor.Count = count; });
                            functionBatchVariant.MaxCountUpdate = new BaselineFunction.MaxCountHandler(delegate(int count) { progressor.MaxCount = count; });
                            functionBatchVariant.MessageUpdate = new BaselineFunction.MessageHandler(delegate(string message) { progressor.Message = string.Format(Localization.Baseline_UI.ProgressMessageBatch, message); });
                        }
                        // Runs the variants; the finished dialog appears only if Execute returns
                        // without throwing.
                        batch.Execute();
                        BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgBatch_Title));
                    }
                    // Called for any non-null input, whichever of the three branches ran,
                    // including after validation errors.
                    batch.WriteFinishedToLog();
                }
                else
                {
                    baselineSystem.Log.Info(EnumLogType.File, "Function cancelled");
                }
                
                if (result.Equals(string.Empty))
                {
                    baselineSystem.Log.Info(EnumLogType.File, "Command Batch successfully finished");
                }
                else
                {
                    baselineSystem.Log.Error(EnumLogType.File, result);
                    baselineSystem.Log.Info(EnumLogType.File, "Command Batch finished");            
                }     
            }
            catch (BaselineException baselineException)
            {
                // After the message box, the error and a finish line with a day-month-year 24-hour
                // timestamp go to the combined error and log file. Both the function logger and
                // the batch logger are finished before the general file log records the failure.
                BaselineMessageBox.ShowError(baselineException.Message);

                baselineSystem.Log.Error(EnumLogType.ErrorAndLogfile, baselineException.Message);

                baselineSystem.Log.Info(EnumLogType.ErrorAndLogfile, string.Format("Function finished incorrectly at {0:dd-MM-yyyy HH:mm:ss}",System.DateTime.Now));
                baselineSystem.Log.FinishFunctionLogger();
                baselineSystem.Log.FinishBatchLogger();
                baselineSystem.Log.Error(EnumLogType.File, baselineException.Message);
                baselineSystem.Log.Info(EnumLogType.File, "Command Batch incorrectly finished");
            }
            catch (Exception exception)
            {
                // Other exceptions are shown with a plain MessageBox and logged the same way as
                // the Baseline case, with the stack trace added to each log.
                MessageBox.Show(exception.Message);

                baselineSystem.Log.Error(EnumLogType.ErrorAndLogfile, exception.Message);
                baselineSystem.Log.Error(EnumLogType.ErrorAndLogfile, exception.StackTrace);

                baselineSystem.Log.Info(EnumLogType.ErrorAndLogfile, string.Format("Function finished incorrectly at {0:dd-MM-yyyy HH:mm:ss}", System.DateTime.Now));
                baselineSystem.Log.FinishFunctionLogger();
                baselineSystem.Log.FinishBatchLogger();
                baselineSystem.Log.Error(EnumLogType.File, exception.Message);
                baselineSystem.Log.Error(EnumLogType.File, exception.StackTrace);

                baselineSystem.Log.Info(EnumLogType.File, "Command Batch incorrectly finished");
            }
            finally
            {
                // Runs on every exit path, including the early return for a missing active
                // variant, so a progressor shown for execution is hidden.
                if (progressor != null)
                    progressor.Hide();
            }
        }
        #endregion
	}
}
