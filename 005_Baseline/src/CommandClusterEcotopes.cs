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
    /// Toolbar command that clusters ecotopes using parameters from a form. The Guid and ProgId are
    /// its COM identity.
    /// </summary>
    [Guid("925d341e-fd16-43ac-89f5-e6ccce7e0617")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandClusterEcotopes")]
    public sealed class CommandClusterEcotopes : BaseCommand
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
            // The doubled braces produce literal braces around the Guid.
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
        /// Set in OnCreate. It is used for the extension lookup and as the owner of the progress
        /// window.
        /// </summary>
        private IApplication application;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandClusterEcotopes"/> class.
        /// </summary>
        public CommandClusterEcotopes()
        {  
            // The category groups the commands, and m_name must stay unique.
            m_category = "Baseline";
            m_caption = Baseline_UI.CommandClusterEcotopes_Caption;
            m_message = Baseline_UI.CommandClusterEcotopes_Message;
            m_toolTip = Baseline_UI.CommandClusterEcotopes_Tooltip;
            m_name = "Baseline_CommandClusterEcotopes";

            try
            {
                // A missing icon is only traced.
                m_bitmap = Properties.Resources.CommandClusterEcotopes;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CommandClusterEcotopes"/> is enabled.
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

            // It stays null on cancel, so finally skips hiding it.
            Progressor.Progressor progressor = null;

            try
            {
                system.Log.Info(EnumLogType.Basic, "Command ClusterEcotopes activated");

                FunctionClusterEcotopesUI functionClusterEcotopesUI = new FunctionClusterEcotopesUI();
                // A null result means the user cancelled the form.
                object clusterObject = functionClusterEcotopesUI.Execute(false);
                // De gebruiker heeft aangegeven dat de functie gestart kan worden
                if (clusterObject != null)
                {
                    // Unlike clip, the parameters are passed in through the constructor.
                    FunctionClusterEcotopes functionClusterEcotopes = new FunctionClusterEcotopes(clusterObject);

                    progressor = new Progressor.Progressor(false);
                    progressor.Title = "Baseline";
                    progressor.Message = Baseline_UI.ProgressMessageClusterEcotopes;
                    // The maximum comes from the function's step count and is set before the
                    // window is shown.
                    progressor.MaxCount = functionClusterEcotopes.ProgressSteps;
                    progressor.Show(new ApplicationWindow(application.hWnd));

                    // Toon de voortgangsbalk
                    functionClusterEcotopes.ProgressUpdate = delegate(int count)
                    {
                        // The delegate captures the progressor, so updates go to this window.
                        progressor.Count = count;
                    };

                    // Valideer de waardes
                    functionClusterEcotopes.Validate();

                    // Roep de functie aan met de geselecteerde parameters
                    functionClusterEcotopes.Execute();

                    BaselineMessageBox.ShowMessage(String.Format(
                        Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgClusterEcotopes_Title));


                }
                else
                {
                    // De gebruiker heeft op cancel gedrukt in het formulier
                    system.Log.Info(EnumLogType.Basic, "Function cancelled");
                }

                
                // This entry is also written after a cancel.
                system.Log.Info(EnumLogType.Basic, "Command ClusterEcotopes succesfully finished");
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
                system.Log.FinishFunctionLogger();
                system.Log.Error(EnumLogType.Basic, ex.Message);
                system.Log.Info(EnumLogType.Basic, "Command ClusterEcotopes incorrectly finished");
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
                system.Log.FinishFunctionLogger();
                system.Log.Error(EnumLogType.Basic, ex.Message);
                system.Log.Error(EnumLogType.Basic, ex.StackTrace);
                system.Log.Info(EnumLogType.Basic, "Command ClusterEcotopes incorrectly finished");
                return;
            }
            finally
            {
                // This runs after every return, so the window is never left open.
                if (progressor != null)
                    progressor.Hide();
            }
        }
    }
}
