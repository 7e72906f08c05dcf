using System;
using System.Runtime.InteropServices;
using Baseline.Localization;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

namespace Baseline
{
  /// <summary>
  /// The Guid and ProgId are this menu's COM identity. Changing either registers it as a different
  /// component than before.
  /// </summary>
  [Guid("3aa74320-c121-40a5-956e-5ed266590525")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Baseline.MenuDataManagement")]
  public sealed class MenuDataManagement : BaseMenu
  {
    #region COM Registration Function(s)
    [ComRegisterFunction()]
    [ComVisible(false)]
    public static void RegisterFunction(Type registerType)
    {
      // Required for ArcGIS Component Category Registrar support
      ArcGISCategoryRegistration(registerType);
    }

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
      // The doubled braces emit literal braces around the GUID, giving e.g.
      // ...\CLSID\{3aa74320-c121-40a5-956e-5ed266590525}, because a Guid formats without them by
      // default.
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
    #region Constructor

    /// <summary>
    /// Items are added by ProgId, so each string must match a registered command. Each BeginGroup
    /// starts a new group before the next item, which gives three groups.
    /// </summary>
    public MenuDataManagement() : base()
    {
      AddItem("Baseline.CommandSetActiveVariant");

      BeginGroup();
      AddItem("Baseline.CommandAddArea");
      AddItem("Baseline.CommandAddVariant");
      AddItem("Baseline.CommandAddSchematization");

      BeginGroup();
      AddItem("Baseline.CommandSetProjection");
    }

    #endregion

    public override string Caption
    {
      get { return Baseline_UI.MenuDataManagement_Caption; }
    }

    /// <summary>
    /// Fixed internal name; the visible caption comes from the localized resources.
    /// </summary>
    public override string Name
    {
      get { return "MenuDataManagement"; }
    }
  }
}
