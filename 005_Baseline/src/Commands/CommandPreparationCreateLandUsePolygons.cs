/*
 * Adds an ArcMap menu command that runs the createlanduse tool of the BaselineTools.tbx toolbox
 * through the shared GeoProcessor helper. OnCreate stores the host and enables the command only in
 * ArcMap. OnClick logs, runs the tool with ArcMap's window handle, and reports any exception to
 * the user and to the debug-detail log. No licence check and no function-start check is made
 * before the tool runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Baseline.Properties;
using Baseline.Util;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using Baseline.Localization;

namespace Baseline.Commands
{
    /// <summary>
    /// A command that handles the click event of the create-land-use-polygons menu item.
    /// </summary>
    [Guid("06694744-cc70-4f5f-b652-b62ff8d3e897")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandPreparationCreateLandUsePolygons")]
    public sealed class CommandPreparationCreateLandUsePolygons : BaseCommand
    {
        #region private fields

        /// <summary>
        /// Host application from OnCreate. OnClick reads its hWnd, so the command relies on
        /// OnCreate having received an IApplication.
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
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Runs at COM unregistration to remove the command from that category.
        /// </summary>
        [ComUnregisterFunction]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces produce literal braces, giving the CLSID key in the form
            // HKEY_CLASSES_ROOT\CLSID\{guid}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            // Same key as registration, so unregistering removes the matching entry.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);
        }
        #endregion
        #endregion

        public CommandPreparationCreateLandUsePolygons()
        {
            m_category = "Baseline"; //localizable text 
            m_caption = "12. Create land_use_polygons";  //localizable text 
            // Message and tooltip come from shared localized resources, so every command using
            // these resources shows the same text.
            m_message = Baseline_UI.CommandToolboxMessage;  //localizable text
            m_toolTip = Baseline_UI.CommandToolboxTooltip;  //localizable text
            m_name = "Baseline_CommandPreparationCreateLandUsePolygons";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")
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
            // A null hook returns immediately, leaving _application null.
            if (hook == null)
                return;

            // The as operator gives null instead of throwing for a hook that is not an
            // IApplication.
            _application = hook as IApplication;

            // The command is enabled only when ArcMap is the host.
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
            // Name of the tool inside BaselineTools.tbx. It is also used in every log line of this
            // method.
            const string toolname = "createlanduse";
            try
            {
                // Logged before the call, so the log shows which tool was attempted even if the
                // call fails.
                system.Log.Info(EnumLogType.DebugDetail, string.Format("The {0} tool in BaselineTools.tbx will be activated. This tbx file is required in the installation folder", toolname));
                // Passes ArcMap's main window handle along with the tool name. Any exception
                // thrown here is handled by the catch below.
                GeoProcessor.ExecuteBaselineToolsTool(toolname, _application.hWnd);
                system.Log.Info(EnumLogType.DebugDetail, string.Format("{0} successfully finished", toolname));
            }
            catch (Exception exception)
            {
                // Errors are shown as plain message text and logged only at debug-detail level,
                // with the stack trace, and the run is then marked as incorrectly finished.
                MessageBox.Show(exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.StackTrace);
                system.Log.Info(EnumLogType.DebugDetail, string.Format("{0} incorrectly finished", toolname));
            }
        }
        #endregion
    }
}
