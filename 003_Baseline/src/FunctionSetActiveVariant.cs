/*
 * Activates a variant and loads it into the map. Execute reads uiResult as a List<string>: [0] the
 * variant path, [1] clear map, [2] compact database and [3] set indices, the last three as bool
 * strings. It stores the path in the settings, clears the merged-measure folders next to it, and
 * opens the variant's baseline geodatabase, optionally compacting it and setting indices. It then
 * checks the projection and adds layers to the map. Whether the variant is sea or land, decided by
 * an "elevation_raster" dataset, and its variant type together pick one of four layer-file setting
 * pairs. ProgressUpdate is raised at the start, before the map is changed, and at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    public class FunctionSetActiveVariant : BaselineFunction
    {
        public FunctionSetActiveVariant() : base("Set active variant", 2)
        {
        }

        public override void Execute(object uiResult)
        {
            if (uiResult == null) return;

            // Progress is post-incremented, so each call passes the value before it is raised by
            // one.
            ProgressUpdate?.Invoke(Progress++);

            // Configure log
            string logPath = this.Baseline.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name, this.Settings.ConfigPath);
            this.Baseline.Log.Info(EnumLogType.Functional, $@"Function logging now continues at this path: {logPath}");
            this.Baseline.Log.Info(EnumLogType.General, $"Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            
            var input = (List<string>)uiResult;

            var variantPath = input[0];
            // The path is checked here before Settings.ActiveVariantPath is changed on the next
            // line.
            VariantDataHelper.CheckActiveVariant(variantPath);

            // set correct settings (active variant)
            this.Settings.ActiveVariantPath = variantPath;

            // determine type of the active variant, default is found variant
            var activeVariantType = VariantDataHelper.DetermineVariantType(this.Settings.ActiveVariantPath);

            // bool.Parse throws unless the string is "True" or "False" (case-insensitive), so
            // indexes 1 to 3 must all hold such values.
            bool clearMap = bool.Parse(input[1]);
            bool setIndices = bool.Parse(input[3]);

            // Leftover merged-measure folders are cleared before the geodatabase is opened; the
            // chosen variant itself is excluded inside DeleteTemporaryVariants.
            DeleteTemporaryVariants(variantPath);

            bool compactDb = bool.Parse(input[2]);

            // open & optionally compact baseline.gdb
            var baselineWorkspace = GdbWorkspaceHelper.OpenBaselineGdb(
                variantPath: this.Settings.ActiveVariantPath,
                compactDatabase: compactDb,
                setRouteIndices: setIndices,
                out bool compacted,
                out bool indexSet);

            // determine whether the active variant is landbased or seabased. Set the layerfile accordingly
            bool isSeaVariant = GdbWorkspaceHelper.WorkspaceContainsRasterElevation(baselineWorkspace, "elevation_raster");
            // A workspace holding a raster named "elevation_raster" counts as a sea variant; any
            // other workspace is treated as land.
            string seaOrLandBased = isSeaVariant ? "Sea" : "Land";
            
            this.Baseline.Log.Info(EnumLogType.General, $"Activated {seaOrLandBased} {activeVariantType} {variantPath}");

            // check projection (land or sea)
            if (isSeaVariant)
            {
                // check 'Sea' projection
                int defaultSeaProjection = 4326;
                // Sea variants are always compared against the fixed code 4326, whatever
                // Settings.Projection holds.
                bool projectionOk = GdbWorkspaceHelper.CompareWorkspaceProjection(baselineWorkspace, defaultSeaProjection);
                if(!projectionOk)
                {
                    string message = $"The projection of a dataset in the selected SEA {activeVariantType} is different from the default sea projection: {defaultSeaProjection}, set the correct system first";
                    this.Baseline.Log.Error(EnumLogType.General, message);
                    throw new BaselineException(message);
                }
            }
            else
            {
                // if a default projection is set: check 'land' projection
                if (int.TryParse(this.Baseline.Settings.Projection, out int defaultProjection))
                {
                    // Land variants are checked only when Settings.Projection parses as an
                    // integer; otherwise the check is skipped with a warning.
                    bool projectionOk = GdbWorkspaceHelper.CompareWorkspaceProjection(baselineWorkspace, defaultProjection);
                    if(!projectionOk)
                    {
                        string message = $@"The projection of a dataset in the selected {activeVariantType} is different from the default projection: {defaultProjection}. Change first the default projection via '>Data management >Set projection'";
                        this.Baseline.Log.Error(EnumLogType.General, message);
                        throw new BaselineException(message);
                    }
                }
                else
                {
                    this.Baseline.Log.Warn(EnumLogType.General, "Default projection not set or invalid. Checking projection skipped.");
                }
            }
            this.Baseline.Log.Info(EnumLogType.General, $"Baseline geodatabase: {baselineWorkspace.PathName}");
            
            // The compact and index results are logged only when the user asked for that step.
            if (compactDb) this.Baseline.Log.Info(EnumLogType.General, compacted ? "The database has been compacted." : "The database could not be compacted.");
            if (setIndices) this.Baseline.Log.Info(EnumLogType.General, indexSet ? "Indices were set on one or more _route featureclasses and _event tables (NUMBER field)" : "Indices already set on all _route featureclasses and _event tables (NUMBER field)");
            
            string pathLayersDir = VariantDataHelper.LayersDirectory(this.Settings.ActiveVariantPath);

            ProgressUpdate?.Invoke(Progress++);

            // Clearing happens before the new layers are added, so the map does not keep layers
            // from an earlier variant alongside the new ones.
            if (clearMap)
            {
                // remove any layers from any variant
                this.Baseline.MapHelper.RemoveVariantLayer(this.Settings.ActiveVariantPath);
            }

            // Each of the four branches assigns this value, from the layer file that matches the
            // variant type and sea or land.
            int unloadedFeatures;
            // assign layerfile based on variant type
            if (activeVariantType == VariantType.Measure)
            {
                if (isSeaVariant)
                {
                    unloadedFeatures = AddLayerFileOrAssignDatasourcesToTemplateLayerFile(
                        this.Settings.ActiveVariantPath, pathLayersDir,
                        baselineWorkspace,
                        this.Settings.MeasureSeaLayerFile, this.Settings.MeasureSeaLayerFilePath);
                }
                else
                {
                    unloadedFeatures = AddLayerFileOrAssignDatasourcesToTemplateLayerFile(
                        this.Settings.ActiveVariantPath, pathLayersDir,
                        baselineWorkspace,
                        this.Settings.MeasureLayerFile, this.Settings.MeasureLayerFilePath);
                }
            }
            else
            {
                if (isSeaVariant)
                {
                    unloadedFeatures = AddLayerFileOrAssignDatasourcesToTemplateLayerFile(
                        this.Settings.ActiveVariantPath, pathLayersDir,
                        baselineWorkspace,
                        this.Settings.VariantSeaLayerFile, this.Settings.VariantSeaLayerFilePath);
                }
                else
                {
                    unloadedFeatures = AddLayerFileOrAssignDatasourcesToTemplateLayerFile(
                        this.Settings.ActiveVariantPath, pathLayersDir,
                        baselineWorkspace,
                        this.Settings.VariantLayerFile, this.Settings.VariantLayerFilePath);
                }
            }

            // A non-zero count means some layers in the layer file referred to feature classes
            // that were not found.
            if (unloadedFeatures > 0)
            {
                this.Baseline.Log.Warn(EnumLogType.General, "Some feature classes in the layerfile could not be found. Check if you're using a correct Baseline6 layer file!");
            }
            
            this.Baseline.Log.Info(EnumLogType.General, $"Function successfully finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            this.Baseline.Log.FinishFunctionLogger();
            
            ProgressUpdate?.Invoke(Progress++);
        }

        /// <summary>
        /// Add style layer files if the layer file exists in layers dir, otherwise assign data sources to the template layer files from settings.
        /// Returns unloaded features, if any.
        /// </summary>
        private int AddLayerFileOrAssignDatasourcesToTemplateLayerFile(string activeVariantPath,
                                                               string variantLayersDir,
                                                               IWorkspace workspace,
                                                               string layerFileName,
                                                               string layerFileNamePath)
        {
            // A layer file already saved in the variant's layers folder takes precedence. For
            // example, with variantLayersDir "X\layers" and layerFileName "measure.lyr",
            // "X\layers\measure.lyr" is added if it exists. Otherwise the template at
            // layerFileNamePath gets its data sources from the workspace. Both branches report the
            // number of feature classes not found through notfoundFeatures.
            int notfoundFeatures;
            string layerFilePath = Path.Combine(variantLayersDir, layerFileName);
            if (IOHelper.FileExists(layerFilePath))
            {
                this.Baseline.MapHelper.AddLayerFileToMap(activeVariantPath, layerFilePath, out notfoundFeatures);
                this.Baseline.Log.Info(EnumLogType.General, $"Existing Layerfile: {layerFilePath} added to the map");
            }
            else
            {
                this.Baseline.MapHelper.AssignDatasourcesToLayers(workspace, activeVariantPath, layerFileNamePath, out notfoundFeatures);
                this.Baseline.Log.Info(EnumLogType.General, $@"Layerfile {layerFileName} not found in layersdir. Datasources of baseline.gdb assigned to TEMPLATE layerfile: {layerFileNamePath}");
            }
            return notfoundFeatures;
        }

        /// <summary>
        /// Delete measure versions when user switches to another variant
        /// </summary>
        /// <param name="chosenVariantPath">Path of the chosen variant db</param>
        private void DeleteTemporaryVariants(string chosenVariantPath)
        {
            // The base folder sits beside the chosen variant, in the same parent folder, under the
            // DataProtocol MergedMeasure name. For example, chosen variant "C:\A\v1" gives
            // "C:\A\<MergedMeasure>".
            string vPath = Path.Combine(Directory.GetParent(chosenVariantPath).FullName, DataProtocol.Directories.MergedMeasure);
            int i = 1;
            string dirPath = vPath;
            // The unnumbered base folder is always handled. The numbered folders 1, 2, … follow
            // only while each one exists, so a gap in the numbers ends the loop.
            do
            {
                string gdbPath = Path.Combine(dirPath, DataProtocol.Files.BaselineGdb);
                // The chosen variant itself is never cleared, even when it is a merged_measures folder.
                if (Directory.Exists(dirPath) && !string.Equals(Path.GetFullPath(dirPath).TrimEnd('\\', '/'), Path.GetFullPath(chosenVariantPath).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                {
                    // A folder holding a baseline geodatabase is cleared only when
                    // IOHelper.CanDeleteDirectory approves the gdb folder; a folder without one is
                    // cleared without that check.
                    if (Directory.Exists(gdbPath))
                    {
                        if (IOHelper.CanDeleteDirectory(gdbPath))
                        {
                            IOHelper.DeleteDirectoryContents(dirPath, true);
                        }
                    }
                    else
                    {
                        IOHelper.DeleteDirectoryContents(dirPath, true);
                    }

                }
                // For example, vPath "C:\A\M" and i = 1 give "C:\A\M1", the next folder the loop
                // condition tests.
                dirPath = $@"{vPath}{i}";
                i++;
            } while (Directory.Exists(dirPath));
        }
    }
}
