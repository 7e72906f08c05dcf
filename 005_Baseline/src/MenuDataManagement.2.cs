/*
 * Defines the COM-visible data management menu. When the assembly is registered or unregistered
 * for COM, the class's CLSID key under HKEY_CLASSES_ROOT is passed to MxCommandBars, which adds
 * the menu to or removes it from ArcMap's command bar category. The constructor fills the menu
 * with commands named by ProgID, in three groups: set active variant; add area, variant and
 * schematization; set projection. Caption follows the localized resources, while Name is fixed.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3aa74320-c121-40a5-956e-5ed266590525")]
    [ProgId("Baseline.MenuDataManagement")]
    public sealed class MenuDataManagement : BaseMenu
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
            // The doubled braces escape literal braces, so the key reads
            // HKEY_CLASSES_ROOT\CLSID\{3aa74320-c121-40a5-956e-5ed266590525}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Register(regKey);

        }
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Unregister(regKey);

        }
        #endregion
        public MenuDataManagement()
            : base()
        {
            // Entries are ProgID strings, so they are not checked at compile time and must match
            // the command classes' ProgIDs exactly. Items appear in the order they are added.
            AddItem("Baseline.CommandSetActiveVariant");
            BeginGroup(); //Separator
            AddItem("Baseline.CommandAddArea");
            AddItem("Baseline.CommandAddVariant");
            AddItem("Baseline.CommandAddSchematization");
            BeginGroup(); //Separator
            AddItem("Baseline.CommandSetProjection");
        }

        public override string Caption
        {
            get { return Baseline.Localization.Baseline_UI.MenuDataManagement_Caption; }
        }
        /// <summary>
        /// Name is a fixed identifier, whereas Caption changes with the UI language.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MenuDataManagement";
            }
        }
    }
}
