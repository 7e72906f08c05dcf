/*
 * Defines the COM-visible preparation menu. On COM registration and unregistration, this class's
 * CLSID key is passed to MxCommandBars so that ArcMap's command bar category gains or loses the
 * menu. The constructor adds six commands by ProgID in four groups: weirs; ecotope clustering and
 * roughness elements; elevation and water level models; RGF conversion. Caption comes from
 * localized resources, and Name is fixed.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("f0a9439f-a10f-4dc7-bf0d-c8f0467a8939")]
    [ProgId("Baseline.MenuPreparation")]
    public sealed class MenuPreparation : BaseMenu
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
            // The doubled braces escape to single braces, giving
            // HKEY_CLASSES_ROOT\CLSID\{f0a9439f-a10f-4dc7-bf0d-c8f0467a8939}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Register(regKey);

        }
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Unregister(regKey);

        }
        #endregion
        /// <summary>
        /// There is no explicit base() call here, but C# still runs the parameterless base
        /// constructor before the items are added.
        /// </summary>
        public MenuPreparation()
        {
            AddItem("Baseline.CommandCreateWeirs");
            // Each BeginGroup places a separator before the next item added, so the menu ends up
            // with four groups.
            BeginGroup();
            AddItem("Baseline.CommandClusterEcotopes");
            AddItem("Baseline.CommandCreateRoughnessElements");
            BeginGroup();
            AddItem("Baseline.CommandComputeElevationmodel");
            AddItem("Baseline.CommandCreateWaterlevelModel");
            BeginGroup();
            AddItem("Baseline.CommandConvertRGF");
        }
        public override string Caption
        {
            get { return Baseline.Localization.Baseline_UI.MenuPreparation_Caption; }
        }
        /// <summary>
        /// Name is fixed, while Caption follows the localized resources.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MenuPreparation";
            }
        }
    }
}
