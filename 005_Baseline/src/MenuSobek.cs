/*
 * Defines the COM-visible SOBEK menu, which the models menu nests by its ProgID. COM registration
 * and unregistration hand this class's CLSID key to MxCommandBars, which adds the menu to or
 * removes it from ArcMap's command bar category. The constructor adds four commands by ProgID, in
 * display order and without separators. The two roughness element conversion steps come last, step
 * 1 before step 2. Caption is localized, and Name is fixed.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("54001e03-12e9-4396-b4ec-6f4bffc76b6c")]
    [ProgId("Baseline.MenuSobek")]
    public sealed class MenuSobek : BaseMenu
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
            // HKEY_CLASSES_ROOT\CLSID\{54001e03-12e9-4396-b4ec-6f4bffc76b6c}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Register(regKey);

        }
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Unregister(regKey);

        }
        #endregion
        public MenuSobek()
            : base()
        {
            // The ProgIDs are plain strings resolved outside the compiler, so each must match its
            // command class exactly.
            AddItem("Baseline.CommandRelationSobekWaqua");
            AddItem("Baseline.CommandConversionProfiles");
            AddItem("Baseline.CommandConversionRoughnessElementsStep1");
            AddItem("Baseline.CommandConversionRoughnessElementsStep2");
        }
        public override string Caption
        {
            get { return Baseline.Localization.Baseline_UI.MenuSobek_Caption; }
        }
        /// <summary>
        /// Name stays constant across languages, unlike the localized Caption.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MenuSobek";
            }
        }
    }
}
