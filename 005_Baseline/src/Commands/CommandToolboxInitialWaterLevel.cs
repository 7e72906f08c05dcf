/*
 * Adds an ArcMap menu command that runs the initialwaterlevel tool of BaselineTools.tbx through
 * the shared GeoProcessor helper. OnCreate stores the host application and enables the command
 * only in ArcMap. OnClick first requires both an ArcInfo-level licence and 3D Analyst, then runs
 * the tool with ArcMap's window handle. Any exception is shown and logged at debug-detail level.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using Baseline.Properties;
using Baseline.Util;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using System.Windows.Forms;
using Baseline.Core;
using Baseline.Localization;

namespace Baseline.Commands
{
    /// <summary>
    /// A command that handles the click event of the toolbox createinitialwaterlevel menu item.
    /// </summary>
    [Guid("6d71798a-c4a4-46f3-ab1b-ba6070a7bc53")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandToolboxInitialWaterLevel")]
    public sealed class CommandToolboxInitialWaterLevel : BaseCommand
    {
        #region private fields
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
        /// Runs at COM unregistration to remove the command from that category.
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
            // The doubled braces escape to literal braces, producing
            // HKEY_CLASSES_ROOT\CLSID\{guid}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);
        }

        private static void ArcGisCategoryUnregistration(Type registerType)
        {
            // Uses the same key as registration so the matching entry is removed.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);

        }
        #endregion
        #endregion

        /// <summary>
        /// Host application captured in OnCreate. It is declared after the registration regions,
        /// inside the private fields region.
        /// </summary>
        private IApplication _application;
        #endregion

        public CommandToolboxInitialWaterLevel()
        {
            m_category = "Baseline"; //localizable text 
            m_caption = "Create initial waterlevel";  //localizable text 
            // Message and tooltip come from shared localized resources.
            m_message = Baseline_UI.CommandToolboxMessage;  //localizable text
            m_toolTip = Baseline_UI.CommandToolboxTooltip;  //localizable text
            m_name = "Baseline_CommandToolboxInitialWaterLevel";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")
            // A missing bitmap is only traced, so the command is still created.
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

            // The as operator yields null instead of throwing for a hook that is not an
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
            // The licence check runs before BaselineSystem is fetched, so a refused click writes
            // nothing to the log. Either missing licence stops the command.
            if (LicenseManager.CheckLicenseLevel("ArcInfo", true) == false || LicenseManager.Check3DAnalystLicense == false)
            {
                BaselineMessageBox.ShowMessage("ArcInfo/Advanced license AND 3D Analyst are required for this function");
                return;
            }

            // Shared singleton that supplies the log used below.
            BaselineSystem system = BaselineSystem.GetInstance();
            try
            {
                // Tool name inside BaselineTools.tbx.
                const string tool = "initialwaterlevel";

                system.Log.Info(EnumLogType.DebugDetail, String.Format("CommandToolboxInitialWaterLevel activated, the {0} tool in BaselineTools.tbx will be activated. This tbx file is required in the installation folder", tool));
                // Passes ArcMap's window handle. Exceptions raised here are handled by the catch
                // below.
                GeoProcessor.ExecuteBaselineToolsTool(tool, _application.hWnd);
                system.Log.Info(EnumLogType.DebugDetail, String.Format("CommandToolboxInitialWaterLevel successfully finished"));
            }
            catch (Exception exception)
            {
                // Failures are shown to the user and logged with their stack trace at debug-detail
                // level only.
                MessageBox.Show(exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.StackTrace);
                system.Log.Info(EnumLogType.DebugDetail, String.Format("CommandToolboxInitialWaterLevel incorrectly finished"));
            }
        }
        #endregion
    }
}
