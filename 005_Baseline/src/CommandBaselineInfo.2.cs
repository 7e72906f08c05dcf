using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using System.Diagnostics;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>
    /// Toolbar command that shows the Baseline product information. Its Guid and ProgId identify
    /// the COM registration and must stay fixed.
    /// </summary>
    [Guid("ddd66a5f-a774-4f34-b32b-91ba515633ad")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandBaselineInfo")]
    public sealed class CommandBaselineInfo : BaseCommand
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
            // The doubled braces produce literal braces around the Guid in
            // HKEY_CLASSES_ROOT\CLSID\{<guid>}.
            string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
            // This places the command in the ArcMap commands category so it can be added to
            // toolbars.
            MxCommands.Register(regKey);
        }

        /// <summary>
        /// Arcs the GIS category unregistration.
        /// </summary>
        /// <param name="registerType">Type of the register.</param>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            // This must match the key used at registration for the removal to find the entry.
            string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);
        }

        #endregion
        /// <summary>
        /// Assigned in OnCreate and read by Enabled for the extension lookup.
        /// </summary>
        private IApplication application;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBaselineInfo"/> class.
        /// </summary>
        public CommandBaselineInfo()
        {  
            // The category groups the Baseline commands, and m_name has to stay unique.
            m_category = "Baseline";
            m_caption = Baseline_UI.CommandBaselineInfo_Caption;
            m_message = Baseline_UI.CommandBaselineInfo_Message;
            m_toolTip = Baseline_UI.CommandBaselineInfo_Tooltip;
            m_name = "Baseline_CommandBaselineInfo";  
            try
            {
                // A failure to load the bitmap is traced and ignored, and the command works
                // without an icon.
                m_bitmap = Properties.Resources.CommandBaselineInfo;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }
        /// <summary>
        /// Gets a value indicating whether this <see cref="CommandBaselineInfo"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public override bool Enabled
        {
            get
            {
                // Remains false if the extension is absent, which disables the command.
                bool baselineEnabled = false;

                // The lookup is repeated on each poll, so the state follows the extension being
                // toggled.
                UID uid = new UIDClass();
                /* Je zou de UID volgens het userguide in de baseline extensions AssemblyInfo.cs moeten kunnen 
                 * vinden o.b.v. de Guid vervolgens vind je dmha uitendelijk in de registry.
                 *  bv: [HKEY_CLASSES_ROOT\CLSID\{bdbc34ab-c674-4bcd-8f87-79bf453a60a1}] 
                 */
                uid.Value = "Baseline.ArcMapExtension";
                // find reference to baseline extension
                IExtension extension = this.application.FindExtensionByCLSID(uid);
                // if found, determine its state
                if (extension != null)
                {
                    IExtensionConfig extensionConfig = extension as IExtensionConfig;
                    // Only the esriESEnabled state enables the command.
                    baselineEnabled = (extensionConfig.State == esriExtensionState.esriESEnabled);
                }

                // Requires both the ArcMap check made in OnCreate and an enabled extension.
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

            // IApplication exposes FindExtensionByCLSID, which Enabled needs.
            this.application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        /// <summary>
        /// Errors are reported and logged here rather than being passed back to the host.
        /// </summary>
        public override void OnClick()
        {
            try
            {
                FunctionInfoUI function = new FunctionInfoUI();
                function.Execute();
            }
            catch (BaselineException ex)
            {
                // The singleton provides the shared log.
                BaselineSystem system = BaselineSystem.GetInstance();

                // Toon evt. foutmelding aan gebruiker
                BaselineMessageBox.ShowError(ex.Message);

                // For an expected BaselineException, only the message is logged, at both levels.
                system.Log.Error(EnumLogType.Detail, ex.Message);
                system.Log.Error(EnumLogType.Basic, ex.Message);
                return;
            }
            catch (Exception ex)
            {
                // For an unexpected exception, the stack trace is logged as well as the message.
                BaselineSystem system = BaselineSystem.GetInstance();

                // Toon evt. foutmelding aan gebruiker
                BaselineMessageBox.ShowError(ex.Message);

                system.Log.Error(EnumLogType.Detail, ex.Message);
                system.Log.Error(EnumLogType.Detail, ex.StackTrace);
                system.Log.Error(EnumLogType.Basic, ex.Message);
                system.Log.Error(EnumLogType.Basic, ex.StackTrace);
                return;
            }


        }
    }
}
