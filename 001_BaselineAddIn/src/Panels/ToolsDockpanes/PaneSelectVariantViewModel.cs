/*
 * View model that makes a baseline variant folder the active variant. RunAsync validates the
 * folder, then opens its geodatabase on the worker thread. For the default surface type only, it
 * counts datasets whose spatial reference differs from the configured projection, and asks the
 * user to confirm if there are any. After VariantLogic sets the variant, it finds the top-level
 * map layer named for the variant, zooms to it, and resets the elevation range of each elevation
 * layer in that group. It does this by running ArcGIS Pro's reset-elevation-range button command
 * on the UI thread.
 */
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Internal.Framework.Controls;
using ArcGIS.Desktop.Mapping;
using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    internal class PaneSelectVariantViewModel : BaselineToolViewModel, IRunFunction
    {
        private const string _dockPaneID = "Baseline_AddIn_Panels_PaneSelectVariant";

        /// <summary>
        /// Both flags are passed straight to VariantLogic.SetActiveVariantAsync; their defaults are
        /// "refresh regardless of TOC" and "index needed".
        /// </summary>
        bool _isOnlyRefreshWhenInToc = false;
        bool _isIndexNeededOnRouteAndEvent = true;
        string _folderPath = string.Empty;

        protected PaneSelectVariantViewModel()
        {
            Heading = "Select active variant";
            HelpId = "H4_2_1";
        }

        internal static void Show()
        {
            var pane = FrameworkApplication.DockPaneManager.Find(_dockPaneID);
            if (pane == null)
            {
                return;
            }

            pane.Activate();
        }

        public bool IsOnlyRefreshWhenInToc
        {
            get
            {
                return _isOnlyRefreshWhenInToc;
            }
            set
            {
                SetProperty(ref _isOnlyRefreshWhenInToc, value);
            }
        }

        public bool IsIndexNeededOnRouteAndEvent
        {
            get
            {
                return _isIndexNeededOnRouteAndEvent;
            }
            set
            {
                SetProperty(ref _isIndexNeededOnRouteAndEvent, value);
            }
        }

        public string FolderPath
        {
            get
            {
                return _folderPath;
            }
            set
            {
                SetProperty(ref _folderPath, value);
            }
        }

        public Task<ILog> GetLogAsync()
        {
            // Uses the shared application log instead of creating one per run.
            return Task.FromResult(LogLogic.Instance);
        }

        public async Task<bool> RunAsync(ILog log)
        {
            log.Start("Set active variant", FolderPath);
            log.SetLast();

            // An invalid folder stops the run before any geodatabase is opened.
            var validationResult = Baseline.Logic.Logic.ValidationLogic.ValidateDirectory(FolderPath);
            if (!validationResult.Success)
            {
                log.Message($"Input directory is not valid, {validationResult.Message}", MessageType.Error);
                return false;
            }

            // Returns 0 both when the geodatabase cannot be opened and when its surface is not
            // Default, so those cases skip the check and continue to set the variant rather than
            // abort.
            var invalidSpatialReferenceCount = await QueuedTask.Run(() =>
            {
                using var geodatabase = GeodatabaseHelper.OpenBaselineGdb(FolderPath);

                if (geodatabase == null)
                {
                    return 0;
                }

                var surface = geodatabase.GetSurface();
                if (surface != Logic.Enums.SurfaceType.Default)
                {
                    return 0;
                }

                var datasets = geodatabase.GetOtherSpatialReferences(LocalSettings.Instance.Projection);
                if (datasets.Count > 0)
                {
                    log.Error("Variant/Measure contains the following datasets with a different spatial reference then the templates: " + string.Join(", ", datasets));
                    return datasets.Count;
                }

                return 0;
            });

            if (invalidSpatialReferenceCount > 0)
            {
                // Any answer other than Yes cancels the run. For example, with 3 mismatched
                // datasets and a No, false is returned and FolderPath keeps its value.
                var result = MessageBox.Show($"Chosen variant contains {invalidSpatialReferenceCount} datasets that do not match the spatial reference of the templates (wkid: {LocalSettings.Instance.Projection}), see the log for the specific datasets, do you still want to set the active variant?", "Incorrect spatial reference", MessageBoxButton.YesNo);
                if (result != MessageBoxResult.Yes)
                {
                    return false;
                }
            }

            log.Message("Setting active variant...", MessageType.Info);
            // A null result is the only failure signal checked here.
            var variant = await VariantLogic.SetActiveVariantAsync(FolderPath, IsOnlyRefreshWhenInToc, IsIndexNeededOnRouteAndEvent);
            if (variant == null)
            {
                log.Message("Failed to set active variant", MessageType.Error);
                return false;
            }

            var variantName = MapHelper.GetVariantLayerName(variant.Path);
            // Only top-level layers of the active map are searched by exact name. With no active
            // map or no match, zooming, the elevation reset and SetActiveVariantSettings are all
            // skipped, but the run still returns true.
            var layer = MapView.Active?.Map?.Layers?.FirstOrDefault(item => item.Name == variantName);
            if (layer != null)
            {
                // The zoom is not awaited, so the elevation reset starts without waiting for it.
                QueuedTask.Run(() => MapHelper.Zoom(layer));

                if (layer is GroupLayer groupLayer)
                {
                    await ResetElevationLegendRangeAsync(log, groupLayer);
                }

                VariantLogic.SetActiveVariantSettings(variant);
                log.Message("Activate variant set to " + variant.Name, MessageType.Info);
            }

            // Cleared only on the paths that reach the end, so a rejected or failed run leaves the
            // path in place for another try.
            FolderPath = string.Empty;

            return true;
        }

        /// <summary>
        /// Works through the elevation layers one at a time. For each, it clears the TOC selection
        /// and selects just that layer as an elevation source before running the button command.
        /// The command is executed only after it reports CanExecute, and failures are logged
        /// without stopping the remaining layers.
        /// </summary>
        public async Task ResetElevationLegendRangeAsync(ILog log, GroupLayer groupLayer)
        {
            string buttonName = "esri_analyst3D_surfaceLayerResetElevationRangeButton";

            var elevationLayers = await QueuedTask.Run(() => MapHelper.GetElevationlayers(groupLayer));
            if (elevationLayers is null || elevationLayers.Count <= 0)
            {
                return;
            }

            foreach (var layer in elevationLayers)
            {
                MapView.Active?.ClearTOCSelection();
                MapView.Active?.SelectElevationSourceLayers(new List<Layer>() { layer });

                // A fresh token per layer gives each layer its own 10-second budget: 10 * 1000 ms,
                // polled every 100 ms, is at most about 100 checks.
                using var cancelToken = new CancellationTokenSource();

                try
                {
                    var plugin = FrameworkApplication.GetPlugInWrapper(buttonName, true);
                    if (plugin is System.Windows.Input.ICommand command)
                    {
                        cancelToken.CancelAfter(10 * 1000);
                        // InvokeAsync with an async lambda yields a DispatcherOperation wrapping a
                        // Task; Unwrap makes the await wait for the whole polling loop and
                        // Execute, not just the lambda's first await.
                        await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
                        {
                            while (!command.CanExecute(null))
                            {
                                // On timeout the command is not executed for this layer and the
                                // loop moves on to the next one.
                                if (cancelToken.IsCancellationRequested)
                                {
                                    log.Error($"Failed to update elevation range for {layer.Name}, timed out while waiting for all the requirements to be met");
                                    return;
                                }

                                await Task.Delay(100);
                            }

                            command.Execute(null);
                            log.Info($"Updated elevation range for {layer.Name}");
                        }).Task.Unwrap();
                    }
                }
                catch (OperationCanceledException)
                {
                    log.Error($"Failed to update elevation range for {layer.Name}, timed out while waiting for all the requirements to be met");
                }
                catch (Exception ex)
                {
                    log.Error($"Failed to update elevation range for {layer.Name}, an unexpected error occured");
                    log.Error(ex.ToString());
                }
            }
        }
    }
}
