/*
 * Adds an ArcMap menu command that runs the createlists tool of BaselineTools.tbx through the
 * shared GeoProcessor helper. OnCreate keeps the host application and enables the command only in
 * ArcMap. OnClick logs, runs the tool with ArcMap's window handle, and logs whether it finished.
 * Any exception is reported in a message box and logged at debug-detail level, and no licence
 * check precedes the run.
 */
using System;
using System.Runtime.InteropServices;
using Baseline.Core;
using Baseline.Properties;
using Baseline.Util;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using Baseline.Localization;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using System.Windows.Forms;

namespace Baseline.Commands
{
    /// <summary>
    /// A command that handles the click event of the toolbox create-lists menu item.
    /// </summary>
    [Guid("5879542e-7b9a-4fa1-a00f-e5881f68f22d")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandToolboxInput10")]
    public sealed class CommandToolboxInput10 : BaseCommand
    {
        #region private fields

        /// <summary>
        /// Host application from OnCreate. OnClick needs its hWnd.
        /// </summary>
        private IApplication _application;
        #endregion

        #region COM Registration Function(s)

        /// <summary>
        /// Runs at COM registration to add the command to the ArcMap commands category.
        /// </summary>
        [ComRegisterFunction]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGisCategoryRegistration(registerType);
        }

        /// <summary>
        /// Runs at COM unregistration to remove it from that category.
        /// </summary>
        [ComUnregisterFunction]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGisCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code

        private static void ArcGisCategoryRegistration(Type registerType)
        {
            // The doubled braces escape to literal braces, producing the CLSID key with the GUID
            // in braces.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);
        }

        private static void ArcGisCategoryUnregistration(Type registerType)
        {
            // Same key as registration so the matching entry is removed.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);

        }
        #endregion
        #endregion

        public CommandToolboxInput10()
        {
            m_category = "Baseline"; //localizable text 
            m_caption = "11. Create erase- and appendlist";  //localizable text 
            // Shared localized message and tooltip resources.
            m_message = Baseline_UI.CommandToolboxMessage;  //localizable text
            m_toolTip = Baseline_UI.CommandToolboxTooltip;  //localizable text
            m_name = "Baseline_CommandToolboxInput10";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")
            // A failing bitmap lookup is only traced; construction still succeeds.
            try
            {
                //the bitmap used in the button/menu
                m_bitmap = Resources.GeoprocessingToolboxPython16;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            // A null hook returns at once, leaving _application null.
            if (hook == null)
                return;

            // The as operator gives null instead of throwing for a hook that is not an
            // IApplication.
            _application = hook as IApplication;

            // The command is enabled only under ArcMap.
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
            BaselineSystem system = BaselineSystem.GetInstance();
            // Tool name inside BaselineTools.tbx, reused in each log line.
            const string toolname = "createlists";
            try
            {
                // Logged first, so the log shows which tool was attempted even when it fails.
                system.Log.Info(EnumLogType.DebugDetail, string.Format("The {0} tool in BaselineTools.tbx will be activated. This tbx file is required in the installation folder", toolname));
                // Passes ArcMap's window handle. Exceptions thrown here are handled by the catch
                // below.
                GeoProcessor.ExecuteBaselineToolsTool(toolname, _application.hWnd);
                system.Log.Info(EnumLogType.DebugDetail, string.Format("{0} successfully finished", toolname));
            }
            catch (Exception exception)
            {
                // Failures are shown to the user and logged with their stack trace at debug-detail
                // level only.
                MessageBox.Show(exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.StackTrace);
                system.Log.Info(EnumLogType.DebugDetail, string.Format("{0} incorrectly finished", toolname));
            }
        }
        #endregion
    }
}
