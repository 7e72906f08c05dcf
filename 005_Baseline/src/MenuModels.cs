using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
    /// <summary>
    /// Summary description for MenuModels.
    /// </summary>
    [Guid("bbf160f1-1369-4551-9f3d-daf84966166d")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.MenuModels")]
    public sealed class MenuModels : BaseMenu
    {
        #region COMRegistration Function(s)
        /// <summary>
        /// Called during COM registration. It places the menu in the ArcMap command bars category
        /// so ArcMap can list it.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        /// Called during COM unregistration to undo the category entry made in RegisterFunction.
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
            // The format escapes the braces, so for this class the key is
            // HKEY_CLASSES_ROOT\CLSID\{bbf160f1-1369-4551-9f3d-daf84966166d}.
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
        /// The menu lists items in call order. Strings are ProgIds and must match the registered
        /// commands exactly.
        /// </summary>
        public MenuModels()
        {
            this.AddItem("Baseline.Commands.CommandBas2FmInput");
            this.AddItem("Baseline.Commands.CommandBas2Fm");
            this.AddItem("Baseline.CommandConversionSwan");
        }

        #region Overridden Class Methods
        /// <summary>
        /// Gets the caption of the menu.
        /// </summary>
        public override string Caption
        {
            // Localized caption from resources. Name below is not localized.
            get { return Localization.Baseline_UI.MenuModels_Caption; }
        }

        /// <summary>
        /// Gets the name of the menu.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MenuModels";
            }
        }
        #endregion
    }
}
