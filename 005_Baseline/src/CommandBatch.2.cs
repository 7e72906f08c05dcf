using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using System.Diagnostics;
using esriSystem = ESRI.ArcGIS.esriSystem;
using Baseline.Localization;
using Progressor;

namespace Baseline
{
    /// <summary>
    /// Toolbar command that edits, validates and runs a batch of analysis variants. The Guid and
    /// ProgId are its COM identity.
    /// </summary>
    [Guid("ab549859-d106-49ab-be73-874bda735a92")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandBatch")]
    public sealed class CommandBatch : BaseCommand
    {
        #region ArcGIS Component Category Registrar generated code

        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        /// <param name="registerType">Type of the register.</param>
        [ComRegisterFunction]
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
        /// <param name="registerType">Type of the register.</param>
        [ComUnregisterFunction]
        [ComVisible(false)]
        public static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        /// <summary>
        /// Arcs the GIS category registration.
        /// </summary>
        /// <param name="registerType">Type of the register.</param>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces yield literal braces around the Guid.
            string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
            // Registers the command in the ArcMap commands category.
            MxCommands.Register(regKey);
        }

        /// <summary>
        /// Arcs the GIS category unregistration.
        /// </summary>
        /// <param name="registerType">Type of the register.</param>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            // This must use the same key as registration.
            string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);
        }

        #endregion
        /// <summary>
        /// Set in OnCreate. It is used for extension lookup, the batch form and the progress
        /// window's owner.
        /// </summary>
        private IApplication application;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBatch"/> class.
        /// </summary>
        public CommandBatch()
        {  
            // The category groups the commands, and m_name must stay unique.
            m_category = "Baseline";
            m_caption = Baseline_UI.CommandBatch_Caption;
            m_message = Baseline_UI.CommandBatch_Message;
            m_toolTip = Baseline_UI.CommandBatch_Tooltip;
            m_name = "Baseline_CommandBatch";

            try
            {
                // A missing icon is only traced.
                m_bitmap = Properties.Resources.CommandBatch;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }


        /// <summary>
        /// Gets a value indicating whether this <see cref="CommandBatch"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public override bool Enabled
        {
            get
            {
                // False until an enabled Baseline extension is found.
                bool baselineEnabled = false;

                esriSystem.UID uid = new esriSystem.UIDClass();
                /* Je zou de UID volgens het userguide in de baseline extensions AssemblyInfo.cs moeten kunnen 
                 * vinden o.b.v. de Guid vervolgens vind je dmha uitendelijk in de registry.
                 *  bv: [HKEY_CLASSES_ROOT\CLSID\{bdbc34ab-c674-4bcd-8f87-79bf453a60a1}] 
                 */
                uid.Value = "Baseline.ArcMapExtension";
                // find reference to baseline extension
                esriSystem.IExtension extension = this.application.FindExtensionByCLSID(uid);
                // if found, determine its state
                if (extension != null)
                {
                    esriSystem.IExtensionConfig extensionConfig = extension as esriSystem.IExtensionConfig;
                    // Only esriESEnabled enables the command.
                    baselineEnabled = (extensionConfig.State == esriSystem.esriExtensionState.esriESEnabled);
                }

                // The ArcMap check and the extension state must both hold.
                return (base.Enabled && baselineEnabled);
            }
        }

        /// <summary>
        /// Occurs when this command is created.
        /// </summary>
        /// <param name="hook">Instance of the application.</param>
        public override void OnCreate(object hook)
        {
            // With a null hook, application stays unset and m_enabled keeps its default.
            if (hook == null)
                return;

            this.application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        /// <summary>
        /// This runs on the UI thread. The progress window stays up until the finally block,
        /// whichever way the method exits.
        /// </summary>
        public override void OnClick()
        {
            // The singleton supplies the function guard and the log.
            BaselineSystem system = BaselineSystem.GetInstance();

            // When another start is not allowed, the user chooses: Yes aborts, and No continues
            // regardless.
            if (!system.CanStartFunction())
            {
                if (BaselineMessageBox.ShowYesNo(Baseline_UI.DlgMessageAbortFunction) == System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
            }

            // Created only once a run is confirmed. The null check in finally depends on this
            // starting value.
            Progressor.Progressor progressor = null;

            try
            {
                // Logging "activated" before the form opens means cancelled runs also leave a
                // trace.
                system.Log.Info(EnumLogType.Basic, "Command Batch activated");

                FunctionBatchUI batchUI = new FunctionBatchUI(this.application);
                // Stays empty unless validation fails. The final log line depends on it.
                string logResult = string.Empty;

                // De gebruiker heeft aangegeven dat de functie gestart kan worden
                object fbObject = batchUI.Execute();
                // A null result from the form means the user cancelled.
                if (fbObject != null)
                {
                    FunctionBatch functionBatch = new FunctionBatch(fbObject);
                    // The batch file is written before validation, so settings are saved even when
                    // they turn out invalid.
                    functionBatch.WriteToBatchFile();
                    
                    // The number of validation errors, where 0 means valid.
                    Int32 validate = functionBatch.Validate();

                    if (validate == 0)
                    {
                        // A save-only request just confirms validation and never executes
                        // anything.
                        if (functionBatch.OnlySaveSettings)
                        {
                            BaselineMessageBox.ShowMessage(Baseline_UI.DlgBatchValidationOK);
                        }
                        else if (!batchUI.AllVariantsExecuted)
                        {
                            // Reached only when not all variants were already executed. Otherwise
                            // nothing runs and no message is shown.
                            System.Windows.Forms.DialogResult result = BaselineMessageBox.ShowYesNo(
                                String.Format("{0}\n{1}", Baseline_UI.DlgBatchValidationOK, Baseline_UI.DlgBatchStart));

                            if (result == System.Windows.Forms.DialogResult.Yes)
                            {
                                // The window is shown with the ArcMap main window as its owner.
                                progressor = new Progressor.Progressor(false);
                                progressor.Title = "Baseline";
                                progressor.Show(new ApplicationWindow(application.hWnd));

                                // Toon de voortgangsbalk
                                foreach (FunctionBatchVariant rowView in functionBatch.FunctionsBatchVariant)
                                {
                                    // Each variant reports through these delegates, which capture
                                    // the shared progressor.
                                    rowView.ProgressUpdate = delegate(int count)
                                    {
                                        progressor.Count = count;
                                    };
                                    // Every variant can reset the maximum, so the bar restarts for
                                    // each variant.
                                    rowView.MaxCountUpdate = delegate(int count)
                                    {
                                        progressor.MaxCount = count;
                                    };
                                    rowView.MessageUpdate = delegate(string message)
                                    {
                                        // Each message from a variant is wrapped in the localized
                                        // batch template.
                                        progressor.Message = String.Format(Baseline_UI.ProgressMessageBatch, message);
                                    };
                                }

                                // Voer de batch uit
                                functionBatch.Execute();

                                BaselineMessageBox.ShowMessage(String.Format(
                                    Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgBatch_Title));
                            }
                        }
                    }
                    else
                    {
                        // The user is pointed to FunctionBatch.log for the details.
                        BaselineMessageBox.ShowMessage(String.Format(Baseline_UI.DlgBatchValidationNOK, "FunctionBatch.log"));
                        // For example, 2 errors give "2 error(s) occured during validation: "
                        // followed by the error text.
                        logResult = string.Format("{0} error(s) occured during validation: {1}", validate, functionBatch.GetValidationErrorResultForLogfile());
                    }
                    
                    // This runs for both valid and invalid batches, but not when an exception is
                    // thrown.
                    functionBatch.WriteFinishedToLog();
                }
                else
                {
                    // De gebruiker heeft op cancel gedrukt in het formulier
                    system.Log.Info(EnumLogType.Basic, "Function cancelled");
                }

                // A non-empty logResult turns the closing log entry into an error plus "finished",
                // instead of "successfully finished".
                if (logResult.Equals(string.Empty))
                {
                    system.Log.Info(EnumLogType.Basic, "Command Batch successfully finished");
                }
                else
                {
                    //write error to log
                    system.Log.Error(EnumLogType.Basic, logResult);
                    system.Log.Info(EnumLogType.Basic, "Command Batch finished");
                }
                
                // afsluiten
                return;
            }
            catch (BaselineException ex)
            {
                // Toon evt. foutmelding aan gebruiker
                BaselineMessageBox.ShowError(ex.Message);

                system.Log.Error(EnumLogType.Minimal, ex.Message);
                // The time stamp uses day-month-year order and a 24-hour clock.
                system.Log.Info(EnumLogType.Minimal, String.Format("Function finished incorrectly at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                system.Log.Error(EnumLogType.Basic, ex.Message);
                system.Log.Info(EnumLogType.Basic, "Command Batch incorrectly finished");
                return;
            }
            catch (Exception ex)
            {
                // A plain MessageBox is used for unexpected errors.
                MessageBox.Show(ex.Message);

                system.Log.Error(EnumLogType.Minimal, ex.Message);
                // Unexpected errors also log the stack trace at both levels.
                system.Log.Error(EnumLogType.Minimal, ex.StackTrace);
                system.Log.Info(EnumLogType.Minimal, String.Format("Function finished incorrectly at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                system.Log.Error(EnumLogType.Basic, ex.Message);
                system.Log.Error(EnumLogType.Basic, ex.StackTrace);
                system.Log.Info(EnumLogType.Basic, "Command Batch incorrectly finished");
                return;
            }
            finally
            {
                // This runs after every return in the try block and the catch blocks, so the
                // window is always closed.
                if (progressor != null)
                    progressor.Hide();
            }
        }
    }
}
