/*
 * Makes a Baseline directory the active variant in ArcGIS Pro. It validates the path, optionally
 * removes the variant's existing layers and clears both surface states. Then, on a QueuedTask, it
 * optionally sets route indices and loads the layer template. The template is chosen by variant
 * type and surface. It is copied into the variant's data\layers folder once and then reused, gets
 * its data sources pointed at the variant's geodatabase, and any layers with a broken connection
 * are removed from the map. SetActiveVariantSettings separately stores the active name and path,
 * or empties them for a null variant.
 */
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;
using System.IO;
using System.Threading.Tasks;
using ArcGIS.Desktop.Core;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Internal.Framework.Controls;
using ArcGIS.Desktop.Mapping;

namespace Baseline.Logic.Logic
{
    public static class VariantLogic
    {
        public static async Task<Variant> SetActiveVariantAsync(string path, bool refresh = true, bool setIndexes = false)
        {
            var debug = new DebugInfo(LogLogic.Instance, "Setting active variant " + path);
            LogLogic.Instance.Info("Start setting the active variant.");

            // An invalid directory ends here with null, after its message is logged; map and UI
            // state are left as they were.
            if (!CheckActiveDirectory(path))
            {
                debug.Stop();
                return null;
            }

            if (refresh)
            {
                await MapHelper.RemoveVariantLayerAsync(path);
            }

            //There is no need to wait for these, they are just visual changes, so we can continue
            FrameworkApplication.State.Deactivate("BaselineSeaVariantState");
            FrameworkApplication.State.Deactivate("BaselineLandVariantState");

            // Opening the geodatabase and loading layers run inside QueuedTask.Run; the task
            // yields the variant, or null when loading fails.
            var variant = await QueuedTask.Run(() =>
            {
                var activeVariant = new Variant(path);
                using (var gdb = GeodatabaseHelper.OpenBaselineGdb(activeVariant.GdbPath))
                {
                    //Setting the indexes may produce false results because when baseline is building the outcome file for SBK formula calculation the indexes do not exists yet.
                    if (gdb != null && setIndexes)
                    {
                        if (GeodatabaseHelper.SetRouteIndices(gdb, DataProtocol.RouteFeatClsProps.RouteIdFieldName))
                        {
                            LogLogic.Instance.Debug("Route indexes set successful for " + activeVariant.GdbPath);
                        }
                        else
                        {
                            LogLogic.Instance.Warn("Failed to set the route indexes for " + activeVariant.GdbPath);
                        }
                    }
                }

                debug.Stop();

                // On failure the surface states stay deactivated, because they were cleared before
                // this task started.
                return SetVariant(activeVariant) ? activeVariant : null;
            }, TaskCreationOptions.None);

            debug.Stop();
            return variant;
        }

        private static bool CheckActiveDirectory(string path)
        {
            var result = ValidationLogic.ValidateDirectory(path);
            if (!result.Success)
            {
                LogLogic.Instance.Message(result.Message);
                return false;
            }

            return true;
        }

        private static bool SetVariant(Variant variant)
        {
            var type = VariantDataHelper.DetermineVariantType(variant.Path);
            // Any means the directory is neither variant nor measure, so no template can be chosen
            // and no surface state is activated.
            if (type == VariantType.Any)
            {
                return false;
            }

            // The template depends on both the variant type and its surface, giving a separate
            // layer file for each combination.
            var layerTemplate = LocalSettings.Instance.GetTemplateLayerPath(type, variant.Surface);

            if (variant.Surface == SurfaceType.Land)
            {
                FrameworkApplication.State.Activate("BaselineLandVariantState");
            }
            else if (variant.Surface == SurfaceType.Sea)
            {
                FrameworkApplication.State.Activate("BaselineSeaVariantState");
            }

            return SetVariant(variant, layerTemplate);
        }

        private static bool SetVariant(Variant variant, string layerTemplate)
        {
            if (!File.Exists(layerTemplate))
            {
                LogLogic.Instance.Message(layerTemplate + " does not exists, failed to load variant/measure.");
                return false;
            }

            var targetDir = Path.Combine(variant.Path, "data", "layers");
            var localLayerTemplatePath = Path.Combine(targetDir, Path.GetFileName(layerTemplate));

            LogLogic.Instance.Info("Set variant " + variant.Path + ", with layer template " + localLayerTemplatePath);
            // An existing local copy is used as is; the global template is copied only when the
            // variant has no copy yet.
            if (!File.Exists(localLayerTemplatePath))
            {
                if (!Directory.Exists(targetDir) && !Directory.CreateDirectory(targetDir).Exists)
                {
                    LogLogic.Instance.Message("Failed to create directory " + targetDir + ".");
                    return false;
                }

                try
                {
                    File.Copy(layerTemplate, localLayerTemplatePath, true);
                }
                catch (System.Exception e)
                {
                    LogLogic.Instance.Message(
                        $"Failed to copy layer templates to {targetDir} with {e.Message}.");
                    return false;
                }
            }

            // Checked again after the copy so that a missing file is reported before data sources
            // are assigned.
            if (!File.Exists(localLayerTemplatePath))
            {
                LogLogic.Instance.Message("Failed to load layer file " + localLayerTemplatePath, MessageType.Error);
                return false;
            }

            // The layer file's data sources are pointed at this variant's geodatabase and
            // directory; a null result means loading failed.
            var layer = MapHelper.AssignDataSourcesToLayers(LogLogic.Instance, variant.GdbPath, variant.Path, localLayerTemplatePath);
            if (layer == null)
            {
                LogLogic.Instance.Message("Failed to load variant");
                return false;
            }

            //remove layers with a broken connection
            var map = MapView.Active.Map;
            foreach (var mapLayer in map.GetLayersAsFlattenedList())
            {
                if (mapLayer.ConnectionStatus == ArcGIS.Desktop.Mapping.ConnectionStatus.Broken)
                {
                    // Each removal is queued and not awaited, so broken layers may still be
                    // removed after this method has returned true.
                    QueuedTask.Run(() =>
                    {
                        MapView.Active.Map.RemoveLayer(mapLayer);
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// A null variant sets the project's active name and item and the local active variant to
        /// empty strings.
        /// </summary>
        public static void SetActiveVariantSettings(Variant variant)
        {
            ProjectItems.ActiveName = variant?.Name ?? string.Empty;
            ProjectItems.ActiveItem = variant?.Path ?? string.Empty;
            LocalSettings.Instance.ActiveVariant = variant?.Path ?? string.Empty;
        }
    }
}
