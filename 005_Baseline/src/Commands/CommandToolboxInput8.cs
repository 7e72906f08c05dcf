/*
 * Adds an ArcMap command that launches the createbounds tool from the BaselineTools.tbx toolbox.
 * The caption is a fixed text, while the message and tooltip come from the shared toolbox
 * resources. There is no Enabled override, so availability depends only on whether OnCreate found
 * an ArcMap host. A click hands the tool name and ArcMap's window handle to
 * GeoProcessor.ExecuteBaselineToolsTool, and any exception is shown and written to the function
 * log.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Baseline.Localization;
using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;

namespace Baseline.Commands
{
    [Guid("0ec45f2e-2427-4c25-81fa-e321a66a0984")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandToolboxInput8")]
    public sealed class CommandToolboxInput8 : BaseCommand
    {
        private IApplication _application;

        #region COM Registration Function(s)

        /// <summary>
        /// ArcMap command registration hook; it builds the CLSID key from the class GUID.
        /// </summary>
        [ComRegisterFunction]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGisCategoryRegistration(registerType);
        }

        [ComUnregisterFunction]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGisCategoryUnregistration(registerType);
        }

        private static void ArcGisCategoryRegistration(Type registerType)
        {
            // Escaped braces put the GUID between literal braces in the key.
            MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        private static void ArcGisCategoryUnregistration(Type registerType)
        {
            MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        #endregion

        public CommandToolboxInput8()
        {
        	m_category = "Baseline"; //localizable text 
        	m_caption = "08. Create measure contour";  //localizable text 
            m_message = Baseline_UI.CommandToolboxMessage; //localizable text
            m_toolTip = Baseline_UI.CommandToolboxTooltip;  //localizable text 
        	m_name = "Baseline_CommandToolboxInput8";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")
        	try
        	{
        		// If this resource fails to load, only a trace line is written, and the command is
        		// created without a bitmap.
        		m_bitmap = Resources.GeoprocessingToolboxPython16;
        	}
        	catch (Exception ex)
        	{
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
        	}
        }

          /// <summary>
          /// The stored application supplies the window handle in OnClick. A null hook returns
          /// before it is set, and the enabled flag is raised only for an IMxApplication host.
          /// </summary>
          public override void OnCreate(object hook)
        {
            if (hook == null)
                return;
            _application = hook as IApplication;

            //Disable if it is not ArcMap.
            if (hook is IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        public override void OnClick()
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            // The tool name is kept outside the try so the catch block can name it in its log
            // line.
            string tool = "createbounds";

            try
            {
                baseline.Log.Info(EnumLogType.Function, string.Format("The {0} tool in BaselineTools.tbx will be activated. This tbx file is required in the installation folder", tool));
                // The window handle passes ArcMap's main window to the geoprocessor call.
                GeoProcessor.ExecuteBaselineToolsTool(tool, _application.hWnd);
                baseline.Log.Info(EnumLogType.Function, string.Format("{0} successfully finished", tool));
            }
            catch (Exception ex)
            {
                // Every exception type is handled the same way: it is shown, then its message and
                // stack trace are logged to the function log.
                MessageBox.Show(ex.Message);
                baseline.Log.Error(EnumLogType.Function, ex.Message);
                baseline.Log.Error(EnumLogType.Function, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Function, string.Format("{0} incorrectly finished", tool));
            }
        }
    }
}
