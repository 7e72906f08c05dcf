/*
 * Defines a COM-visible ArcMap menu that lists Baseline commands by ProgID, with separators
 * between groups. COM registration adds the class's CLSID key to the ArcMap command bar category
 * so ArcMap can find the menu, and unregistration removes it. The constructor fills the items, and
 * the properties give the display caption and internal name.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using Baseline.Localization;
using log4net;
using log4net.Config;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ADF.BaseClasses;

namespace Baseline {
    [Guid("19a74835-c63a-4dfe-bc57-e0a8df838d72")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.MenuTools")]
    public sealed class MenuTools : BaseMenu {

        #region Component Category Registration

        [ComRegisterFunction(), ComVisible(false)]
        public static void RegisterFunction(Type registerType) {
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction(), ComVisible(false)]
        public static void UnregisterFunction(Type registerType) {
            ArcGISCategoryUnregistration(registerType);
        }

        private static void ArcGISCategoryRegistration(Type registerType) {
            // The doubled braces in the format string produce literal braces, so the key ends in
            // CLSID\{guid}, which is how CLSIDs appear in the registry.
            MxCommandBars.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        private static void ArcGISCategoryUnregistration(Type registerType) {
            MxCommandBars.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        #endregion
        public MenuTools() {
            // Each string must match the ProgId of a registered command class. BeginGroup makes
            // the next added item start a new group.
            AddItem("Baseline.CommandClip");
            AddItem("Baseline.CommandErase");
            BeginGroup(); // Separator line
            AddItem("Baseline.CommandConversionLinesPoints");
            BeginGroup(); // Separator line
            AddItem("Baseline.CommandBatch");
            BeginGroup(); // Separator line
            AddItem("Baseline.CommandAssimilationMeasure");
            BeginGroup(); // Separator line
            AddItem("Baseline.CommandExportToAscii");
            BeginGroup(); // Separator line
            AddItem("Baseline.CommandCheckVariant");
        }

        public override string Caption {
            // The caption comes from localized resources, while Name stays fixed.
            get { return Baseline_UI.MenuTools_Caption; }
        }
        public override string Name {
            get { return "MenuTools"; }
        }
    }
}
