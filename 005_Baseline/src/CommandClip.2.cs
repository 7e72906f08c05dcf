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
using GeoDatabaseHelper.DataProtocol;

namespace Baseline
{
    /// <summary>
    /// Toolbar command that clips data using parameters the user picks in a form. The Guid and
    /// ProgId are its COM identity.
    /// </summary>
    [Guid("a57ffbda-06f7-408e-93f2-75c6c99981e6")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandClip")]
    public sealed class CommandClip : BaseCommand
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
            // The doubled braces produce the literal braces around the Guid.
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
            // This must match the registration key.
            string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);
        }

        #endregion
        /// <summary>
        /// Set in OnCreate. It serves the extension lookup and owns the progress window.
        /// </summary>
        private IApplication application;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandClip"/> class.
        /// </summary>
        public CommandClip()
        {  
            // The category groups the commands, and m_name must stay unique.
            m_category = "Baseline";
            m_caption = Baseline_UI.CommandClip_Caption;
            m_message = Baseline_UI.CommandClip_Message;
            m_toolTip = Baseline_UI.CommandClip_Tooltip;
            m_name = "Baseline_CommandClip";

            try
            {
                // A missing icon is only traced.
                m_bitmap = Properties.Resources.CommandClip;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CommandClip"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public override bool Enabled
        {
            get
            {
                // False unless an enabled extension is found.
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
        /// Any exception is shown and logged, and the progress window is always hidden.
        /// </summary>
        public override void OnClick()
        {
            BaselineSystem system = BaselineSystem.GetInstance();

            // If a start is not allowed, Yes aborts, and No continues anyway.
            if (!system.CanStartFunction())
            {
                if (BaselineMessageBox.ShowYesNo(Baseline_UI.DlgMessageAbortFunction) == System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
            }

            // It stays null on cancel, so finally has nothing to hide.
            Progressor.Progressor progressor = null;

            try
            {
                system.Log.Info(EnumLogType.Basic, "Command Clip activated");

                FunctionClipUI functionClipUI = new FunctionClipUI();
                // A null result from the form means the user cancelled.
                object clipObject = functionClipUI.Execute();

                // De gebruiker heeft aangegeven dat de functie gestart kan worden
                if (clipObject != null)
                {
                    // The parameters come in through Execute, not through the constructor.
                    FunctionClip functionClip = new FunctionClip();

                    progressor = new Progressor.Progressor(false);
                    progressor.Title = "Baseline";
                    progressor.Message = Baseline_UI.ProgressMessageClip;
                    // The maximum is taken from the function's fixed step count before the window
                    // is shown.
                    progressor.MaxCount = functionClip.ProgressSteps;
                    progressor.Show(new ApplicationWindow(application.hWnd));

                    // Toon de voortgangsbalk
                    functionClip.ProgressUpdate = delegate(int count)
                    {
                        progressor.Count = count;
                    };

                    // Roep de functie aan met de geselecteerde parameters
                    functionClip.Execute(clipObject);

                    // Besides reporting completion, this warns that the lists under
                    // MetaInfo\Lijsten are no longer valid after the clip.
                    BaselineMessageBox.ShowMessage(string.Format("{0}\r\n\r\n{1}",
                        String.Format(Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgClip_Title),
                        string.Format(Baseline_UI.WarningListFilesNoLongerValid,
                            string.Format("{0}\\{1}", DirectoryNames.MetaInfo, DirectoryNames.Lijsten))));
                }
                else
                {
                    // De gebruiker heeft op cancel gedrukt in het formulier
                    system.Log.Info(EnumLogType.Basic, "Function cancelled");
                }

                
                // A cancelled run is also logged as successfully finished.
                system.Log.Info(EnumLogType.Basic, "Command Clip successfully finished");
                // afsluiten
                return;
            }
            catch (BaselineException ex)
            {
                // Toon evt. foutmelding aan gebruiker
                BaselineMessageBox.ShowError(ex.Message);

                system.Log.Error(EnumLogType.Detail, ex.Message);
                // The time stamp uses day-month-year order and a 24-hour clock.
                system.Log.Info(EnumLogType.Detail, String.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                system.Log.Error(EnumLogType.Basic, ex.Message);
                system.Log.Info(EnumLogType.Basic, "Command Clip incorrectly finished");
                return;
            }
            catch (Exception ex)
            {
                // A plain MessageBox is used for unexpected errors.
                MessageBox.Show(ex.Message);

                system.Log.Error(EnumLogType.Detail, ex.Message);
                // The stack trace is logged only for unexpected errors.
                system.Log.Error(EnumLogType.Detail, ex.StackTrace);
                system.Log.Info(EnumLogType.Detail, String.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                system.Log.Error(EnumLogType.Basic, ex.Message);
                system.Log.Error(EnumLogType.Basic, ex.StackTrace);
                system.Log.Info(EnumLogType.Basic, "Command Clip incorrectly finished");
                return;
            }
            finally
            {
                // This runs after every return, including the ones in the catch blocks.
                if (progressor != null)
                    progressor.Hide();
            }
        }
    }
}
