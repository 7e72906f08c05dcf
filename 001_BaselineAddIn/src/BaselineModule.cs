/*
 * Initializes the add-in module by setting framework states that enable or disable commands, then
 * installing user data on a background thread. Only when that installation succeeds does the
 * CopiedFiles event run AfterFilesInstalled. That method turns on the files-copied state,
 * subscribes to layer-removal, map-view and project-item events, records licence states and starts
 * the Python environment check. The project-item and map-view handlers share one overlay control
 * that shows the active variant name on the active map view. CheckBeforeOpen reads the version and
 * Python states so tools can ask the user before opening.
 */
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Mapping.Events;
using Baseline.Controls.Controls;
using Baseline.Logic;
using Baseline.Logic.Helpers;
using Baseline.Logic.PythonTools;
using Baseline.Logic.Util;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Baseline.AddIn
{
  /// <summary>
  /// Get the DAML id of this add-in from the config.daml file.
  /// Go to Settings > Options > Add-In tab to find "DAML id".
  ///
  /// Use the new sidebar button from Add-In Asset wizard to get this info.
  /// </summary>
  internal class BaselineModule : Module
  {
    /// <summary>
    /// Looks the module up by its DAML id on first access and caches it in _this for later calls.
    /// </summary>
    public static BaselineModule Current => _this ??= (BaselineModule)FrameworkApplication.FindModule("Baseline_AddIn_Module");

    private static BaselineModule _this = null;
    /// <summary>
    /// Raised only after InstallUserData returns without throwing; its single handler is attached
    /// in Initialize.
    /// </summary>
    private event EventHandler CopiedFiles;

    /// <summary>
    /// Each threshold is compared against the integer value of the licence level, so a higher level
    /// also turns on every lower state. For example, a level of 200 gives basic and standard true
    /// and advanced false.
    /// </summary>
    private const int BasicLicenseLevel = 100;
    private const int StandardLicenseLevel = 200;
    private const int AdvancedLicenseLevel = 300;

    /// <summary>
    /// One control instance is reused on every map view, which is why it is removed before being
    /// added again.
    /// </summary>
    private ActiveVariantControl CurrentActiveVariantControl { get; set; } = new ActiveVariantControl(string.Empty);

    /// <summary>
    /// Perform initializations here. This is called after OnInitialize
    /// </summary>
    /// <returns></returns>
    protected override bool Initialize()
    {
      // Starts deactivated, so anything tied to this state stays off until installation completes.
      SetState("BaselineFilesCopied", false);

      // Attached before the thread starts, so the event cannot fire before a handler exists.
      CopiedFiles += (_, _) => AfterFilesInstalled();

      SetArcGISVersionState();

      // Runs on its own thread, so Initialize returns without waiting for the copy.
      System.Threading.Thread trd = new System.Threading.Thread(InstallFiles);
      trd.Start();

      return base.Initialize();
    }

    private void InstallFiles()
    {
      try
      {
        UserDataHelper.InstallUserData();
      }
      catch (Exception ex)
      {
        // Returns without raising CopiedFiles, so the files-copied state stays off and no map or
        // project events get subscribed.
        LogLogic.Instance.Info($"Installing user data failed: {ex}");
        return;
      }
      // Raised on the installing thread, so AfterFilesInstalled runs there as well.
      CopiedFiles?.Invoke(this, new EventArgs());
    }

    private void AfterFilesInstalled()
    {
      SetState("BaselineFilesCopied", true);

      // register events
      LayersRemovedEvent.Subscribe(RemoveLayerEventHandler, false);
      ActiveMapViewChangedEvent.Subscribe(ActivePaneChangedEventHandler, false);

      ProjectItems.ActiveItemChanged += ProjectItemsChanged;
      ProjectItems.ActiveNameChanged += ProjectItemsChanged;

      SetLicenceStates();

      #pragma warning disable CS4014
      // Not awaited, so the Python check finishes in the background after this method returns.
      CheckAndActivatePython();
      #pragma warning restore CS4014
    }

    public static async Task<bool> CheckAndActivatePython()
    {
      // The state is active while the check runs and is then set to the check's result.
      SetState("BaselinePythonEnvironment", true);
      var hasBaseline = await PythonEnvironment.HasBaselineTools(LogLogic.Instance);
      SetState("BaselinePythonEnvironment", hasBaseline);
      if (hasBaseline)
        await PythonEnvironment.Activate(null);

      return hasBaseline;
    }

    private static void SetArcGISVersionState() => SetState("BaselineCompatibleProVersion", SystemLogic.HasArcGISProVersion());
    private static void SetLicenceStates()
    {
      var isBasic = (int)ArcGIS.Core.Licensing.LicenseInformation.Level >= BasicLicenseLevel;
      var isStandard = (int)ArcGIS.Core.Licensing.LicenseInformation.Level >= StandardLicenseLevel;
      var isAdvanced = (int)ArcGIS.Core.Licensing.LicenseInformation.Level >= AdvancedLicenseLevel;
      SetState("BaselineBasicLicense", isBasic);
      SetState("BaselineStandardLicense", isStandard);
      SetState("BaselineAdvancedLicense", isAdvanced);

      var isThreeD = ArcGIS.Core.Licensing.LicenseInformation.IsCheckedOut(ArcGIS.Core.Licensing.LicenseCodes.ThreeDAnalyst);
      var isSpatial = ArcGIS.Core.Licensing.LicenseInformation.IsCheckedOut(ArcGIS.Core.Licensing.LicenseCodes.SpatialAnalyst);
      SetState("Baseline3DAnalyst", isThreeD);
      SetState("BaselineSpatialAnalyst", isSpatial);

      LogLogic.Instance.Info($"User licence level: {ArcGIS.Core.Licensing.LicenseInformation.Level}");
      LogLogic.Instance.Info($"Required extensions - 3D Analayst: {isThreeD}; Spatial Analyst: {isSpatial}");
    }

    public static void SetState(string state, bool enabled)
    {
      if (enabled) FrameworkApplication.State.Activate(state);
      else FrameworkApplication.State.Deactivate(state);
    }

    private void ProjectItemsChanged(object sender, EventArgs e)
    {
      Application.Current.Dispatcher.Invoke(() =>
      {
        var hasActiveItem = !string.IsNullOrEmpty(ProjectItems.ActiveItem);
        var hasActiveName = !string.IsNullOrEmpty(ProjectItems.ActiveName);

        if (hasActiveItem && hasActiveName)
        {
          ArcGIS.Desktop.Mapping.MapView.Active?.RemoveOverlayControl(CurrentActiveVariantControl);
          ArcGIS.Desktop.Mapping.MapView.Active?.AddOverlayControl(CurrentActiveVariantControl);
          // Joins the map name and the active name, for example "Map - V1". With no active view,
          // the null map name becomes empty and gives " - V1".
          CurrentActiveVariantControl.Content = ArcGIS.Desktop.Mapping.MapView.Active?.Map.Name + " - " + ProjectItems.ActiveName;
          return;
        }

        // Reached when either value is null or empty, so the overlay is hidden.
        ArcGIS.Desktop.Mapping.MapView.Active?.RemoveOverlayControl(CurrentActiveVariantControl);
      });
    }

    /// <summary>
    /// Called by Framework when ArcGIS Pro is closing
    /// </summary>
    /// <returns>False to prevent Pro from closing, otherwise True</returns>
    protected override bool CanUnload() => true;

    // when a variant is removed, remove it from the settings if it's currently the active variant
    public void RemoveLayerEventHandler(ArcGIS.Desktop.Mapping.Events.LayerEventsArgs args)
    {
      // Matches any removed layer whose name ends with the active name.
      if (args.Layers.FirstOrDefault(item => item.Name.EndsWith(ProjectItems.ActiveName)) != null)
      {
        //variant got removed, remove from settings
        Logic.Logic.VariantLogic.SetActiveVariantSettings(null);
      }
    }

    /// <summary>
    /// Acts only when local settings hold an active variant name. It re-adds the overlay on the new
    /// view and re-applies a variant built from that name.
    /// </summary>
    public void ActivePaneChangedEventHandler(ArcGIS.Desktop.Mapping.Events.ActiveMapViewChangedEventArgs args)
    {
      //update the current active variant state
      if (!string.IsNullOrEmpty(LocalSettings.Instance.ActiveVariant))
      {
        ArcGIS.Desktop.Mapping.MapView.Active?.RemoveOverlayControl(CurrentActiveVariantControl);
        ArcGIS.Desktop.Mapping.MapView.Active?.AddOverlayControl(CurrentActiveVariantControl);
        Logic.Logic.VariantLogic.SetActiveVariantSettings(new Logic.Data.Variant(LocalSettings.Instance.ActiveVariant, null));
        return;
      }
    }

    public static bool CheckBeforeOpen(bool pro, bool python)
    {
      // When the version state is missing, the user's answer is returned at once and the Python
      // check is skipped.
      if (pro && !FrameworkApplication.State.Contains("BaselineCompatibleProVersion"))
      {
        var result = MessageBox.Show(Strings.IncorrectProVersion() + " Do you still want to open this tool?", "Incorrect ArcGIS Pro version", MessageBoxButton.YesNo);
        return result == MessageBoxResult.Yes;
      }

      if (python && !FrameworkApplication.State.Contains("BaselinePythonEnvironment"))
      {
        var result = MessageBox.Show(Strings.IncorrectPythonEnvironment() + " Do you still want to open this tool?", "No python envrionment found", MessageBoxButton.YesNo);
        // A Yes answer here falls through and the method returns true.
        if (result != MessageBoxResult.Yes)
          return false;
      }

      return true;
    }
  }
}
