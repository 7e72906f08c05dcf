/*
 * Defines the COM-visible help menu. COM registration and unregistration hand this class's CLSID
 * key to MxCommandBars, which adds the menu to or removes it from ArcMap's command bar category.
 * The constructor adds two commands by ProgID, help first and then the about box, with no
 * separator between them. Caption comes from localized resources, while Name is a fixed string.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8ed05899-2638-4d6f-8be3-7a1d81b96b8f")]
    [ProgId("Baseline.MenuHelp")]
    public sealed class MenuHelp : BaseMenu
    {
        #region COMRegister functions

        [ComRegisterFunction]
        [ComVisible(false)]
        static public void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction]
        [ComVisible(false)]
        static public void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces are escapes, giving
            // HKEY_CLASSES_ROOT\CLSID\{8ed05899-2638-4d6f-8be3-7a1d81b96b8f}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Register(regKey);

        }
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Unregister(regKey);

        }
        #endregion
        public MenuHelp()
            : base()
        {
            // The ProgIDs are plain strings and must match the command classes exactly. Their
            // order here is the order shown in the menu.
            AddItem("Baseline.CommandBaselineHelp");
            AddItem("Baseline.CommandBaselineInfo");
        }



        public override string Caption
        {
            get { return Baseline.Localization.Baseline_UI.MenuHelp_Caption; }

        }
        /// <summary>
        /// Name stays the same in every language, unlike Caption.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MenuHelp";
            }
        }
    }
}
