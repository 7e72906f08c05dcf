/*
 * Adds an ArcMap menu command that runs the Strijklengtetool tool of BaselineTools.tbx through the
 * shared GeoProcessor helper. OnCreate stores the host and enables the command only in ArcMap.
 * OnClick logs, runs the tool with ArcMap's window handle, and catches any exception to show it
 * and log it at debug-detail level. No licence check is done before the tool runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Baseline.Core;
using Baseline.Localization;
using Baseline.Properties;
using Baseline.Util;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;

namespace Baseline.Commands
{
    /// <summary>
    /// A command that handles the click event of the toolbox fetch menu item.
    /// </summary>
    [Guid("c227505c-ae6b-4e22-8257-ba76d6abe921")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandToolboxFetch")]
    public sealed class CommandToolboxFetch : BaseCommand
    {
        #region private fields

        /// <summary>
        /// Host application stored by OnCreate. OnClick needs its hWnd.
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
            // The doubled braces yield literal braces around the GUID in the CLSID key.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);
        }

        private static void ArcGisCategoryUnregistration(Type registerType)
        {
            // Same key as registration, so the added entry is the one removed.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);

        }
        #endregion
        #endregion

        public CommandToolboxFetch()
        {
            m_category = "Baseline"; //localizable text 
            m_caption = "Fetch tool";  //localizable text 
            // Shared localized message and tooltip resources, the same ones used by the other
            // toolbox commands in this document.
            m_message = Baseline_UI.CommandToolboxMessage;  //localizable text
            m_toolTip = Baseline_UI.CommandToolboxTooltip;  //localizable text
            m_name = "Baseline_CommandToolboxFetch";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")
            // A failing bitmap lookup is only traced; construction continues.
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

            // The as operator gives null rather than an exception when the hook is not an
            // IApplication.
            _application = hook as IApplication;

            // Only an ArcMap host enables the command.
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
            // Command name reused in every log line of this method.
            const string commandName = "CommandToolboxFetch";
            BaselineSystem system = BaselineSystem.GetInstance();
            try
            {
                // Tool name looked up inside BaselineTools.tbx.
                const string tool = "Strijklengtetool";

                // commandName is concatenated into the format string before formatting, so only
                // {0} acts as a placeholder, and commandName must not contain braces.
                system.Log.Info(EnumLogType.DebugDetail, String.Format(commandName + " activated, the {0} tool in BaselineTools.tbx will be activated. This tbx file is required in the installation folder", tool));
                // Runs the tool with ArcMap's window handle. Any exception raised goes to the
                // catch below.
                GeoProcessor.ExecuteBaselineToolsTool(tool, _application.hWnd);
                system.Log.Info(EnumLogType.DebugDetail, String.Format(commandName + " successfully finished"));
            }
            catch (Exception exception)
            {
                // Errors are shown as plain text and logged with their stack trace at debug-detail
                // level only.
                MessageBox.Show(exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.StackTrace);
                system.Log.Info(EnumLogType.DebugDetail, String.Format(commandName + " incorrectly finished"));
            }
        }
        #endregion
    }
}
