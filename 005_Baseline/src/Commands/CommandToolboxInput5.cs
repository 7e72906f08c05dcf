namespace Baseline.Commands
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Baseline.Localization;
    using Baseline.Properties;
    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.ADF.CATIDs;
    using ESRI.ArcGIS.ArcMapUI;
    using ESRI.ArcGIS.Framework;

    /// <summary>
    /// The registry key is built from this CLSID, so changing it registers a new command and
    /// orphans the old entry.
    /// </summary>
    [Guid("9e757441-0827-4d25-b117-0b02794f646e")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandToolboxInput5")]
    public sealed class CommandToolboxInput5 : BaseCommand
    {
        /// <summary>
        /// Set only in OnCreate; null if the hook was null or not an IApplication.
        /// </summary>
        private IApplication _application;

        #region COM Registration Function(s)
        [ComRegisterFunction]
        [ComVisible(false)]
        private static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGisCategoryRegistration(registerType);
        }

        [ComUnregisterFunction]
        [ComVisible(false)]
        private static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGisCategoryUnregistration(registerType);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category registration -  
        /// Add any ArcGIS Component Categories whose interfaces are implemented 
        /// by this class as ThisCategory.Register(regKey)
        /// </summary>
        /// <param name="registerType">The Type for registration</param>
        private static void ArcGisCategoryRegistration(Type registerType)
        {
            // Type.GUID gives the Guid attribute value without braces, so the tripled braces add
            // them: HKEY_CLASSES_ROOT\CLSID\{9e757441-0827-4d25-b117-0b02794f646e}.
            var regKey = $@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}";
            MxCommands.Register(regKey);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -  
        /// Remove any ArcGIS Component Categories whose interfaces are implemented 
        /// by this class as ThisCategory.Unregister(regKey)
        /// </summary>
        /// <param name="registerType">The Type for registration</param>
        private static void ArcGisCategoryUnregistration(Type registerType)
        {
            // Must build the same key as registration, or the category entry stays behind.
            var regKey = $@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}";
            MxCommands.Unregister(regKey);
        }

        #endregion
        #region Constructor

        public CommandToolboxInput5()
        {
            m_category = "Baseline";
            m_caption = "05. Add terrain_edge within open water bodies";
            m_message = Baseline_UI.CommandToolboxMessage;
            m_toolTip = Baseline_UI.CommandToolboxTooltip;
            m_name = "Baseline_CommandToolboxInput5";
            try
            {
                m_bitmap = Resources.GeoprocessingToolboxPython16;
            }
            catch (Exception ex)
            {
                // A failed bitmap load is only traced; the command is still created, without an
                // icon.
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }
        #endregion

        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            // A null hook leaves _application and m_enabled as they were.
            if (hook == null)
                return;

            _application = hook as IApplication;

            //Disable if it is not ArcMap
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
            var bs = BaselineSystem.GetInstance();
            // Must match a tool name inside BaselineTools.tbx, case included as written; it also
            // labels every log line below.
            var tool = "breaklineInsidePolygon";
            try
            {
                bs.Log.Info(EnumLogType.Processing, $"The {tool} tool in BaselineTools.tbx will be activated. This tbx file is required in the installation folder");
                GeoProcessor.ExecuteBaselineToolsTool(tool, _application.hWnd);
                bs.Log.Info(EnumLogType.Processing, $@"{tool} successfully finished");
            }
            catch (Exception ex)
            {
                // Any failure from the calls above ends here and never reaches ArcMap; the user
                // sees the message, the log also keeps the stack trace.
                MessageBox.Show(ex.Message);
                bs.Log.Error(EnumLogType.Processing, ex.Message);
                bs.Log.Error(EnumLogType.Processing, ex.StackTrace);
                // Logged at Info level, so a failed run still gets a closing line.
                bs.Log.Info(EnumLogType.Processing, $@"{tool} incorrectly finished");
            }
        }
        #endregion
    }
}
