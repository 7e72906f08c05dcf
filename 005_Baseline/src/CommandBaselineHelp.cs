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
    /// Toolbar command that opens the Baseline help. It is registered as a COM class under its
    /// fixed Guid and ProgId, so changing either breaks existing toolbar customizations.
    /// </summary>
    [Guid("bf0b19b6-7ff9-4b18-b50d-676292961c0e")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.CommandBaselineHelp")]
    public sealed class CommandBaselineHelp : BaseCommand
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
            // The doubled braces write literal braces, so the key reads
            // HKEY_CLASSES_ROOT\CLSID\{<guid>} with the type's Guid inside.
            string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
            // Registers the class in the ArcMap commands category, which is what lets it show up
            // in the customize dialog.
            MxCommands.Register(regKey);
        }

        /// <summary>
        /// Arcs the GIS category unregistration.
        /// </summary>
        /// <param name="registerType">Type of the register.</param>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            // This must build the same key as registration, or the category entry is left behind.
            string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);
        }

        #endregion
        /// <summary>
        /// Set in OnCreate. Enabled reads it to look up the Baseline extension.
        /// </summary>
        private IApplication application;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBaselineHelp"/> class.
        /// </summary>
        public CommandBaselineHelp()
        {  
            // The category groups the Baseline commands in the customize dialog, and m_name must
            // stay unique among commands.
            m_category = "Baseline";
            m_caption = Baseline_UI.CommandBaselineHelp_Caption;
            m_message = Baseline_UI.CommandBaselineHelp_Message;
            m_toolTip = Baseline_UI.CommandBaselineHelp_Tooltip;
            m_name = "Baseline_CommandBaselineHelp";
            try
            {
                // A missing bitmap is only traced. The command is still created, just without an
                // icon.
                m_bitmap = Properties.Resources.CommandBaselineHelp;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }


        /// <summary>
        /// Gets a value indicating whether this <see cref="CommandBaselineHelp"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public override bool Enabled
        {
            get
            {
                // Stays false when the extension is not loaded, so the command is greyed out.
                bool baselineEnabled = false;

                // The lookup happens on every poll, so the command follows the extension being
                // switched on and off at runtime.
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
                    // Only the esriESEnabled state counts. Any other state disables the command.
                    baselineEnabled = (extensionConfig.State == esriExtensionState.esriESEnabled);
                }

                // Both the ArcMap check from OnCreate and the extension state must hold.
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

            // Kept as IApplication because FindExtensionByCLSID is reached through it.
            this.application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        /// <summary>
        /// Failures are shown to the user and logged, and are never rethrown to the host.
        /// </summary>
        public override void OnClick()
        {
            try
            {
                FunctionHelpUI function = new FunctionHelpUI();
                function.Execute();
            }
            catch (BaselineException ex)
            {
                // The singleton gives access to the shared Baseline log.
                BaselineSystem system = BaselineSystem.GetInstance();

                // Toon evt. foutmelding aan gebruiker
                BaselineMessageBox.ShowError(ex.Message);

                // A BaselineException carries a message for the user, so only the message is
                // logged, at both Detail and Basic level.
                system.Log.Error(EnumLogType.Detail, ex.Message);
                system.Log.Error(EnumLogType.Basic, ex.Message);
                return;
            }
            catch (Exception ex)
            {
                // Any other exception is unexpected, so its stack trace is logged as well.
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
