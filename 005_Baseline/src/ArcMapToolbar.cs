using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ADF.BaseClasses;

namespace Baseline
{
	/// <summary>
	/// Summary description for ArcMapToolbar.
	/// </summary>
    [ComVisible(true)]
    [Guid("a4e208b3-5f04-4f2e-9352-59debfa0ae87")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.ArcMapToolbar")]
    public sealed class ArcMapToolbar : BaseToolbar
	{
		#region COM Registration Function(s)
		/// <summary>
		/// Registers under MxCommandBars, the toolbar category, rather than the commands category
		/// used by the command classes.
		/// </summary>
		[ComRegisterFunction()]
		[ComVisible(false)]
		static void RegisterFunction(Type registerType)
		{
			// Required for ArcGIS Component Category Registrar support
			ArcGISCategoryRegistration(registerType);
		}

		[ComUnregisterFunction()]
		[ComVisible(false)]
		static void UnregisterFunction(Type registerType)
		{
            //Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

		#region ArcGIS Component Category Registrar generated code
		/// <summary>
		/// Required method for ArcGIS Component Category registration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryRegistration(Type registerType)
		{
			MxCommandBars.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
		}
		/// <summary>
		/// Required method for ArcGIS Component Category unregistration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryUnregistration(Type registerType)
		{
			MxCommandBars.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
		}
		#endregion
		#endregion


        public ArcMapToolbar()
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            // The saved language is applied before any item is added, so captions read from
            // localized resources use it.
            baseline.CultureInfo = new CultureInfo(baseline.Settings.Language, false);
            Thread.CurrentThread.CurrentUICulture = baseline.CultureInfo;

            // Items are added by ProgID in this order. Each string must match the ProgID a menu or
            // tool registers with.
            AddItem("Baseline.MenuDataManagement");
            AddItem("Baseline.MenuPreparation");
            AddItem("Baseline.MenuTools");
            AddItem("Baseline.MenuModels");
            AddItem("Baseline.MenuHelp");
            AddItem("Baseline.ToolShowCoordinates");
        }
        
        public override string Caption
        {
            get { return Localization.Baseline_UI.Toolbar_Caption; }
        }

        /// <summary>
        /// Kept as a fixed string while Caption follows the localized resources, so the name does
        /// not change with the language.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Baseline_ArcMapToolbar";
            }
        }
	}
}
