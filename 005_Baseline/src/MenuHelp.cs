using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
    /// <summary>
    /// Summary description for MenuHelp.
    /// </summary>
    [Guid("8ed05899-2638-4d6f-8be3-7a1d81b96b8f")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.MenuHelp")]
    public sealed class MenuHelp : BaseMenu
    {
        #region COMRegistration Function(s)
        /// <summary>
        /// Runs when the assembly is registered for COM, for example by regasm. It adds this class
        /// to the ArcMap command bars category so ArcMap can offer the menu.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Runs on COM unregistration and removes the category entry added at registration.
        /// </summary>
        [ComUnregisterFunction()]
        [ComVisible(false)]
        public static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // Doubled braces give literal braces, so the key reads
            // HKEY_CLASSES_ROOT\CLSID\{8ed05899-2638-4d6f-8be3-7a1d81b96b8f} for this class.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Register(regKey);

        }
        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Unregister(regKey);

        }

        #endregion
        #endregion

        /// <summary>
        /// Items appear in the order they are added. Each string must match the ProgId a command is
        /// registered under.
        /// </summary>
        public MenuHelp()
        {
            this.AddItem("Baseline.CommandBaselineHelp");
            this.AddItem("Baseline.Commands.CommandDataProtocol");
            this.AddItem("Baseline.CommandBaselineInfo");
        }

        #region Overridden Class Methods
        /// <summary>
        /// Gets the caption of the menu.
        /// </summary>
        public override string Caption
        {
            // Shown to the user and looked up per culture. Name stays a fixed string.
            get { return Localization.Baseline_UI.MenuHelp_Caption; }
        }

        /// <summary>
        /// Gets the name of the menu.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MenuHelp";
            }
        }
        #endregion
    }
}
