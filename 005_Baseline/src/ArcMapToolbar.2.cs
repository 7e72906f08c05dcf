using Baseline.Localization;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace Baseline
{
	/// <summary>
	/// ArcMap toolbar that applies the saved language and lists the Baseline menus plus the
	/// language command.
	/// </summary>
	[ComVisible(true)]
	[Guid("a4e208b3-5f04-4f2e-9352-59debfa0ae87")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.ArcMapToolbar")]
	public sealed class ArcMapToolbar : BaseToolbar
	{
        [ComRegisterFunction]
		[ComVisible(false)]
		public static void RegisterFunction(Type registerType)
		{
			// Required for ArcGIS Component Category Registrar support
			ArcGISCategoryRegistration(registerType);
		}

		[ComUnregisterFunction]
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
			// Registered with MxCommandBars, not MxCommands, because this is a toolbar rather than
			// a command.
			string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
			MxCommandBars.Register(regKey);
		}

		/// <summary>
		/// Required method for ArcGIS Component Category unregistration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryUnregistration(Type registerType)
		{
			string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
			MxCommandBars.Unregister(regKey);
		}
		#endregion

		public ArcMapToolbar()
		{
		    BaselineSystem baseline = BaselineSystem.GetInstance();

            // Applied before any item is added, so captions read from localized resources use the
            // saved language; an unknown culture name throws here.
            baseline.CultureInfo = new CultureInfo(baseline.Settings.Language, false);
            Thread.CurrentThread.CurrentUICulture = baseline.CultureInfo;

            // Items are added by ProgID and appear in this order; each ProgID must match a
            // registered menu or command.
            AddItem("Baseline.MenuDataManagement");
            AddItem("Baseline.MenuTools");
            AddItem("Baseline.MenuPreparation");
            AddItem("Baseline.MenuModels");
            AddItem("Baseline.MenuHelp");
            AddItem("Baseline.CommandLanguage");
		}

		public override string Caption
		{
            // Read from resources on each access, so it follows the current UI culture.
            get { return Localization.Baseline_UI.Toolbar_Caption; }
		}

		public override string Name
		{
			get
			{
				// Non-localized unique id; changing it makes ArcMap treat this as a different
				// toolbar.
				return "Baseline_ArcMapToolbar";
			}
		}
	}
}
