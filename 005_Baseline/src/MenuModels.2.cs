/*
 * Defines the COM-visible models menu. On COM registration and unregistration, the CLSID key of
 * this class is handed to MxCommandBars so ArcMap's command bar category gains or loses the menu.
 * The constructor lists five ProgIDs in display order with no separators. The fourth is MenuSobek,
 * which nests another menu rather than a command. Caption is localized, while Name is fixed.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("bbf160f1-1369-4551-9f3d-daf84966166d")]
    [ProgId("Baseline.MenuModels")]
    public sealed class MenuModels : BaseMenu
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
            // The doubled braces escape to single ones, giving
            // HKEY_CLASSES_ROOT\CLSID\{bbf160f1-1369-4551-9f3d-daf84966166d}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Register(regKey);

        }
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Unregister(regKey);

        }
        #endregion
        public MenuModels()
            : base()
        {
            // The ProgID strings are not checked at compile time, so each must match its class's
            // ProgID exactly.
            AddItem("Baseline.CommandConversionWaqua");
            AddItem("Baseline.CommandWaqIni");
            AddItem("Baseline.CommandConversionDelft3D");
            // A menu ProgID can be added like a command, so MenuSobek appears here as a submenu.
            AddItem("Baseline.MenuSobek");
            AddItem("Baseline.CommandConversionSwan");
        }
        public override string Caption
        {
            get { return Baseline.Localization.Baseline_UI.MenuModels_Caption; }
        }
        /// <summary>
        /// Name stays the same whatever the UI language, unlike Caption.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MenuModels";
            }
        }
    }
}
