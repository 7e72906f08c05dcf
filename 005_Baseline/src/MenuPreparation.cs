using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
    /// <summary>
    /// Summary description for MenuPreparation.
    /// </summary>
    [Guid("f0a9439f-a10f-4dc7-bf0d-c8f0467a8939")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.MenuPreparation")]
    public sealed class MenuPreparation : BaseMenu
    {
        #region COMRegistration Function(s)
        /// <summary>
        /// Called during COM registration. It adds the menu to the ArcMap command bars category,
        /// which ArcMap uses to find available menus.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Called during COM unregistration to remove the category entry added at registration.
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
            // The doubled braces are literal, giving
            // HKEY_CLASSES_ROOT\CLSID\{f0a9439f-a10f-4dc7-bf0d-c8f0467a8939} for this class.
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
        /// Items are shown in call order. Each string is a ProgId that must match a registered
        /// command.
        /// </summary>
        public MenuPreparation()
        {
            this.AddItem("Baseline.Commands.CommandToolboxInput1");
            this.AddItem("Baseline.Commands.CommandToolboxInput2");
            this.AddItem("Baseline.Commands.CommandToolboxInput2a");
            this.AddItem("Baseline.Commands.CommandToolboxInput3");
            this.AddItem("Baseline.Commands.CommandToolboxInput4");
            this.AddItem("Baseline.Commands.CommandToolboxInput5");
            this.AddItem("Baseline.Commands.CommandToolboxInput6");
            this.AddItem("Baseline.Commands.CommandToolboxInput6a");
            this.AddItem("Baseline.Commands.CommandToolboxInput7");
            this.AddItem("Baseline.Commands.CommandToolboxInput8");
            this.AddItem("Baseline.Commands.CommandToolboxInput9");
            // Input11 is added before Input10, so it appears above Input10. The menu follows call
            // order, not the numbering.
            this.AddItem("Baseline.Commands.CommandToolboxInput11");
            this.AddItem("Baseline.Commands.CommandToolboxInput10");
            // Placed last, so this item is shown after all numbered input commands.
            this.AddItem("Baseline.Commands.CommandPreparationCreateLandUsePolygons");
        }

        #region Overridden Class Methods
        /// <summary>
        /// Gets the caption of the menu.
        /// </summary>
        public override string Caption
        {
            // Caption comes from localized resources. Name stays a fixed string.
            get { return Localization.Baseline_UI.MenuPreparation_Caption; }
        }

        /// <summary>
        /// Gets the name of the menu.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MenuPreparation";
            }
        }
        #endregion
    }
}
