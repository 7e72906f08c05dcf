/*
 * Adds an ArcMap menu command that starts the converter tool through
 * GeoProcessor.ExecuteBaselineConvertorTool; the log text names a Python toolbox for that tool.
 * OnCreate stores the host application and enables the command only in ArcMap. OnClick first
 * requires a 3D Analyst licence and then runs the tool with ArcMap's window handle. Exceptions are
 * shown in a message box and written to the debug-detail log.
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

namespace Baseline.Commands
{
    /// <summary>
    /// A command that handles the click event of the toolbox converter menu item.
    /// </summary>
    [Guid("b4c6e6f3-2348-48ba-a0e4-3b4d64dd2634")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandToolboxConverter")]
    public sealed class CommandToolboxConverter : BaseCommand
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
            // The doubled braces escape to literal braces, so the key reads
            // HKEY_CLASSES_ROOT\CLSID\{guid} for this class.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);
        }

        private static void ArcGisCategoryUnregistration(Type registerType)
        {
            // Rebuilds the same key so the matching category entry is removed.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);

        }
        #endregion
        #endregion

        /// <summary>
        /// Host application captured in OnCreate. It sits after the registration regions but still
        /// inside the private fields region.
        /// </summary>
        private IApplication _application;
        #endregion

        public CommandToolboxConverter()
        {
            m_category = "Baseline"; //localizable text 
            m_caption = "Baseline 5 to 6 Converter";  //localizable text 
            // Message and tooltip are fixed strings here rather than localized resources.
            m_message = "Convert Baseline 5 reference and measures to Baseline 6.";  //localizable text
            m_toolTip = "Converter";  //localizable text
            m_name = "Baseline_CommandToolboxConverter";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")
            // A failing bitmap lookup is only traced, so the command is still created.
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
            // A null hook returns at once and leaves _application null.
            if (hook == null)
                return;

            // The as operator yields null rather than throwing for a hook that is not an
            // IApplication.
            _application = hook as IApplication;

            // The command is enabled only for an ArcMap host.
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
            // Fetched before the licence check, but nothing is logged when the licence is missing.
            BaselineSystem system = BaselineSystem.GetInstance();
            // 3D Analyst is the only licence checked. Without it a message is shown and the tool
            // is never started.
            if (LicenseManager.Check3DAnalystLicense == false)
            {
                BaselineMessageBox.ShowMessage("3D Analyst license required for this function");
                return;
            }
            try
            {
                // Tool name handed to the converter helper, which is a different helper from the
                // one that runs BaselineTools.tbx tools.
                const string tool = "converter";

                system.Log.Info(EnumLogType.DebugDetail, String.Format("CommandToolboxConverter activated, the {0} tool in Baseline 6.pyt will be activated. This pyt file is required in the installation folder", tool));
                // Uses ArcMap's window handle. Any exception raised here goes to the catch below.
                GeoProcessor.ExecuteBaselineConvertorTool(tool, _application.hWnd);
                system.Log.Info(EnumLogType.DebugDetail, String.Format("CommandToolboxConverter successfully finished"));
            }
            catch (Exception exception)
            {
                // Failures are shown to the user and logged with message and stack trace at
                // debug-detail level only.
                MessageBox.Show(exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.Message);
                system.Log.Error(EnumLogType.DebugDetail, exception.StackTrace);
                system.Log.Info(EnumLogType.DebugDetail, String.Format("CommandToolboxConverter incorrectly finished"));
            }
        }
        #endregion
    }
}
