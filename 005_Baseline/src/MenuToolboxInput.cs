/*
 * Defines an ArcMap menu, captioned "Advanced Tools", that lists five toolbox commands by their
 * ProgIDs. It registers itself as a COM class in the command-bar category when the assembly is
 * registered, and removes itself on unregistration.
 */
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using System;
using System.Runtime.InteropServices;


namespace Baseline
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("41f27d8b-52d0-40ad-b9db-a495fbc95df6")]
    [ProgId("Baseline.MenuToolboxInput")]
    public sealed class MenuToolboxInput : BaseMenu
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGisCategoryRegistration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGisCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        static void ArcGisCategoryRegistration(Type registerType)
        {
            // Builds the class's CLSID registry key from the Guid attribute; the doubled braces in
            // the format string become literal braces, so the key ends in {guid}.
            String regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Register(regKey);
        }
        static void ArcGisCategoryUnregistration(Type registerType)
        {
            String regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommandBars.Unregister(regKey);
        }
        #endregion
        #endregion

        /// <summary>
        /// Items appear in the order they are added. Each string is a command ProgID, so renaming a
        /// command class means changing its entry here.
        /// </summary>
        public MenuToolboxInput()
        {
            AddItem("Baseline.Commands.CommandToolboxFetch");
            AddItem("Baseline.Commands.CommandToolboxInitialWaterLevel");
            AddItem("Baseline.Commands.CommandToolboxSpecialElevation");
            AddItem("Baseline.Commands.CommandToolboxConverter");
            AddItem("Baseline.Commands.CommandToolboxInput12");
        }

        public override string Caption
        {
            // The ampersand makes T the menu access key and is not displayed.
            get { return "Advanced &Tools"; }
        }

        public override string Name
        {
            // Matches the ProgId attribute on the class.
            get { return "Baseline.MenuToolboxInput"; }
        }
    }
}
