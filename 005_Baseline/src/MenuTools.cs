using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
    /// <summary>
    /// Summary description for MenuTools.
    /// </summary>
    [Guid("19a74835-c63a-4dfe-bc57-e0a8df838d72")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.MenuTools")]
    public sealed class MenuTools : ESRI.ArcGIS.ADF.BaseClasses.BaseMenu
    {
        #region COMRegistration Function(s)
        /// <summary>
        /// Called during COM registration. It adds the menu to the ArcMap command bars category so
        /// ArcMap can offer it.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Called during COM unregistration to remove the category entry made at registration.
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
            // Braces are escaped by doubling, so the key reads
            // HKEY_CLASSES_ROOT\CLSID\{19a74835-c63a-4dfe-bc57-e0a8df838d72}.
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
        /// Items appear in call order. Strings are ProgIds that must match registered commands or
        /// menus.
        /// </summary>
        public MenuTools()
        {
            this.AddItem("Baseline.CommandClip");
            this.AddItem("Baseline.CommandErase");
            // BeginGroup marks the next added item as the start of a new group, shown with a
            // separator above it.
            this.BeginGroup(); //Separator
            this.BeginGroup();
            this.AddItem("Baseline.CommandAssimilationMeasure");
            this.AddItem("Baseline.Commands.CommandMergeLandAndSea");
            this.AddItem("Baseline.CommandCheckVariant");
            this.AddItem("Baseline.CommandBatch");
            this.BeginGroup(); //Separator
            // This ProgId names a menu, so it is nested here as an item after the last separator.
            this.AddItem("Baseline.MenuToolboxInput");
        }

        #region Overridden Class Methods
        /// <summary>
        /// Gets the caption of the menu.
        /// </summary>
        public override string Caption
        {
            // Localized caption from resources. Name stays fixed.
            get { return Localization.Baseline_UI.MenuTools_Caption; }
        }

        /// <summary>
        /// Gets the name of the menu.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MenuTools";
            }
        }
        #endregion
    }
}
