/*
 * Clips a baseline variant to polygon boundaries and writes each result as a new variant
 * directory. ClipMultiple checks its inputs and picks one of two paths. With one feature, it clips
 * against the whole clip feature class. With several, it copies each NAME value's polygon into a
 * temporary feature class and clips against that. Clip builds the output template and copies
 * metainfo, then runs ClipDataset over every definition in every feature dataset. After that it
 * handles sea rasters or rebuilds land terrain and deletes empty feature classes. ClipDataset
 * clips into memory and appends into the template, and ClipCorrespondingEventTable also clips the
 * matching events table for route classes.
 */
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.Raster;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Internal.Mapping;
using ArcGIS.Desktop.Mapping;
using Baseline.Logic.Classes;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using Baseline.Logic.Properties;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;
using log4net;
using static Baseline.Logic.Processing.GeoTools;

namespace Baseline.Logic.Logic
{
    public static class ClipLogic
    {
        /// <summary>
        /// From a baselinedirectory create a new variant that is clipped based on the clip featureclass param.
        /// If the clip featureclass has one polygon, one clip is made.
        /// If there are multiple polygons, a clip is made for each separate polygon based on the name atribute.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="variant">The variant to clip</param>
        /// <param name="clipFeatureclass">The feature class to clip the data to</param>
        /// <param name="outputDirectory">The directory that will contain the clipped variant</param>
        /// <param name="outputName">The name of the output variant</param>
        /// <param name="outputType">Of the output file is different from the variant type</param>
        /// <returns></returns>         
        public static async Task<List<string>?> ClipMultiple(ILog log, BaselineDirectory variant, FeatureClass clipFeatureclass, string outputDirectory, string outputName, VariantType? outputType = null)
        {
            log.SetLast();

            // A null return means clipping stopped before any output was made. The multi-polygon
            // path can instead return an empty list when clips were attempted but none succeeded.
            if (outputDirectory == null || outputDirectory == string.Empty)
            {
                log.Message("Failed to clip, no output path specified");
                return null;
            }
            if (clipFeatureclass == null)
            {
                log.Message("Failed to clip, clip feature class not found");
                return null;
            }
            // Only polygon clip classes are accepted, because every later clip uses these shapes
            // as boundaries.
            if (clipFeatureclass.GetDefinition().GetShapeType() != GeometryType.Polygon)
            {
                log.Message("Failed to clip, clip featureclass is not a polygon geometry");
                return null;
            }

            // Every return from here on calls debug.Stop(), and any new exit path should do the
            // same.
            DebugInfo debug = new(log, $"Clipping variant {variant}");
            log.Message("Clipping variant " + variant.Name, ArcGIS.Desktop.Internal.Framework.Controls.MessageType.Info);
            var featureCount = clipFeatureclass.GetCount();

            // Cannot clip if clip polygon is empty
            if (featureCount == 0)
            {
                log.Message("Clip feature class is empty, nothing to clip");
                debug.Stop();
                return null;
            }
            // If there is only one feature we clip it directly
            if (featureCount == 1)
            {
                // The output name is needed only here; in the multi-polygon path each output
                // directory is named after the feature's NAME value.
                if (outputName == null || outputName == string.Empty)
                {
                    log.Message("Failed to clip, no output name specified");
                    debug.Stop();
                    return null;
                }
                // The whole clip feature class acts as the boundary. For example, outputDirectory
                // "C:\out" and outputName "North" give the output path "C:\out\North".
                var clippedVariant = await Clip(log, variant, clipFeatureclass.GetPath().LocalPath, Path.Join(outputDirectory, outputName));
                if (clippedVariant == null)
                {
                    debug.Stop();
                    return null;
                }
                MetainfoHelper.RefreshVariantStatus(clippedVariant);
                debug.Stop();
                return new List<string> { clippedVariant };
            }
            else
            {
                log.Info($"Found multiple records in clipping featureclass ({featureCount}), will create a clip for each record");
                // The temporary geodatabase is the one holding the clip feature class, or the
                // variant's own geodatabase when that cannot be opened. The using disposes
                // whichever one is chosen when the method returns.
                using var tempGdb = GeodatabaseHelper.OpenDatabase(clipFeatureclass.GetPath().LocalPath) ?? variant.GetGdb();

                // A missing geodatabase is only logged here. The loop below then logs and skips
                // every name, so the method returns an empty list rather than null.
                if (tempGdb == null)
                {
                    log.Message("Failed to clip, cannot find a geodatabase to store temporary data");
                }
                var outputClips = new List<string>();
                // A null or empty result is treated as the NAME field being absent, and the method
                // stops with null.
                var names = GeoProcessor.GetPolygonNames(log, clipFeatureclass, "NAME");
                if (names.IsNullOrEmpty())
                {
                    log.Message("Failed to clip, selected clip feature class does not contain the NAME attribute");
                    debug.Stop();
                    return null;
                }
                foreach (var name in names)
                {
                    if (tempGdb == null)
                    {
                        log.Message($"Failed to clip {name}, cannot find a geodatabase to store temporary data");
                        continue;
                    }

                    // The temporary clip feature sits inside the temporary geodatabase. For
                    // example, "D:\data\clip.gdb" and name "Zone1" give
                    // "D:\data\clip.gdb\temp_clip_feature_Zone1".
                    var tempClipFeaturePath = Path.Join(tempGdb.GetPath().LocalPath, "temp_clip_feature_" + name);
                    log.Message("Multiple clip polygons, clipping polygon " + name, ArcGIS.Desktop.Internal.Framework.Controls.MessageType.Info);
                    if (GeoProcessor.SplitFeatureOnName(log, clipFeatureclass, tempClipFeaturePath, "NAME", name))
                    {
                        // Each record yields a sibling variant directory under outputDirectory,
                        // named after its NAME value.
                        var outputPath = Path.Combine(outputDirectory, name);
                        var clippedVariant = await Clip(log, variant, tempClipFeaturePath, outputPath);
                        if (clippedVariant != null)
                        {
                            MetainfoHelper.RefreshVariantStatus(clippedVariant);
                            GeoTools.Delete(log, tempClipFeaturePath);
                            outputClips.Add(clippedVariant);
                        }
                        else
                        {
                            // The temporary feature is deleted on both branches. After a failed
                            // clip the loop stops, but clips already made stay in outputClips and
                            // are still returned.
                            GeoTools.Delete(log, tempClipFeaturePath);
                            // Give up on the whole thing if an error occurs
                            break;
                        }
                    }
                    else
                    {
                        // Unlike a failed clip, a failed split only logs, and the loop moves on to
                        // the next name.
                        log.Error("Failed to clip " + name + ", feature could not be split from clip featureclass");
                    }
                }
                if (!outputClips.IsNullOrEmpty())
                {
                    log.Message("Clipped: " + string.Join(", ", outputClips), ArcGIS.Desktop.Internal.Framework.Controls.MessageType.Info);
                }
                debug.Stop();

                return outputClips;
            }
        }

        /// <summary>
        /// Returns outputPath on success and null on early failure. Failed datasets or raster clips
        /// are only logged and do not turn the result into null. Only a failed terrain build after
        /// the template exists does that.
        /// </summary>
        public static async Task<string?> Clip(ILog log, BaselineDirectory variant, string clipFeatureclassPath, string outputPath)
        {
            var debug = new DebugInfo(log, "Clipping " + variant.Name);
            log.Info(string.Format(Messages.FunctionBegin, $"Clipping {outputPath}"));

            // The variant geodatabase is opened once here, and the finally block disposes it on
            // every return path.
            var variantGdb = variant.GetGdb();
            try
            {
                if (variantGdb == null)
                {
                    log.Message("Failed to clip, input variant does not have a baseline geodatabase");
                    debug.Stop();
                    return null;
                }
                // Refuses to write into a directory that already holds a baseline geodatabase, so
                // an existing variant is never overwritten.
                if (Directory.Exists(GeodatabaseHelper.GetPathToBaselineDatabase(outputPath)))
                {
                    log.Message("Output directory " + outputPath + " already contains a baseline geodatabase, failed to clip");
                    debug.Stop();
                    return null;
                }

                // The template has the same type and surface as the input. It supplies the target
                // feature classes that ClipDataset appends the clipped features into.
                string? outputVariantPath = DirectoryLogic.CreateTemplate(log, outputPath, variant.Type, variant.Surface);
                if (outputVariantPath == null)
                {
                    log.Message("Failed to clip, could not create template");
                    debug.Stop();
                    return null;
                }

                DirectoryLogic.CopyMetainfo(log, variant.Path, outputVariantPath, "Clip");

                // The compound &= does not short-circuit, so every dataset is still clipped after
                // an earlier one fails. The flag only records that at least one failed.
                bool success = true;
                var datasetNames = variantGdb.GetFeatureDatasetNames();
                foreach (var datasetName in datasetNames)
                {
                    var datasets = variantGdb.GetDatasetsInFeatureDataset(datasetName);
                    foreach (var definition in datasets)
                    {
                        // The target mirrors the source layout: the output baseline geodatabase,
                        // then the feature dataset name, then the class name.
                        success &= await ClipDataset(log, variantGdb, definition, clipFeatureclassPath, Path.Join(GeodatabaseHelper.GetPathToBaselineDatabase(outputVariantPath), datasetName, definition.GetName()));
                    }
                }
                if (!success) log.Error("Not all datasets were correctly clipped");

                // Sea variants clip each raster into the root of the output geodatabase under the
                // same name, and the raster clip result is not checked. Land variants rebuild
                // their terrain instead. Any other surface gets neither step.
                if (variant.Surface == SurfaceType.Sea)
                {
                    log.Info("Clipping rasters for the sea variant");
                    var rasterDefinitions = variantGdb.GetDefinitions<RasterDatasetDefinition>();
                    foreach (var def in rasterDefinitions)
                    {
                        log.Info("Clipping raster " + def.GetName() + "...");
                        var outputRasterPath = System.IO.Path.Join(GeodatabaseHelper.GetPathToBaselineDatabase(outputVariantPath), def.GetName());
                        var raster = variantGdb.OpenDataset<RasterDataset>(def.GetName());
                        GeoProcessor.ClipRasterWithFeature(log, raster.GetPath().LocalPath, clipFeatureclassPath, outputRasterPath);
                    }
                }
                else if (variant.Surface == SurfaceType.Land)
                {
                    // The terrain path is built from protocol names under the output variant
                    // directory, pointing at the template's elevation model.
                    var tiffPath = System.IO.Path.Join(outputVariantPath, DataProtocol.Files.BaselineGdb, DataProtocol.Elevationmodel.TerrainFeatureDatasetname, DataProtocol.Elevationmodel.TerrainElevationmodelName);
                    log.Info("Building terrain for the land variant");
                    if (GeoTools.BuildTerrain(log, tiffPath, "UPDATE_EXTENT").IsFailed)
                    {
                        log.Message("Failed to build terrain in the clipped variant of " + variant.Name);
                        debug.Stop();
                        return null;
                    }
                }

                // Feature classes that received no clipped features are removed from the output,
                // so only classes that intersect the clip boundary remain.
                var gdb = GeodatabaseHelper.OpenBaselineGdb(outputPath!);
                if (gdb != null)
                {
                    gdb.DeleteEmptyFeatureClasses();
                }

                debug.Stop();
                return outputPath;
            }
            finally
            {
                variantGdb?.Dispose();
            }
        }

        /// <summary>
        /// Returns true for definitions that are not feature classes and for datasets that are
        /// deliberately skipped. It returns false only when the feature class is missing, the clip
        /// fails, the append fails, or the event table clip fails.
        /// </summary>
        public static async Task<bool> ClipDataset(ILog log, Geodatabase variantGdb, Definition definition, string clipFeatureClassPath, string outputPath)
        {
            if (definition is FeatureClassDefinition featureClassDefinition)
            {
                var fcName = definition.GetName();
                // Initial water level datasets are left out and count as success. The terrain one
                // also gets a user-facing message, because it has to be recreated after the clip.
                if (fcName == "initial_water_level_terrain" || fcName.StartsWith("initial_water_level_input"))
                {
                    if (fcName == "initial_water_level_terrain")
                        log.Message("Found intial water level terrain, this dataset will not be clipped. Use 'create initial water level' after this clip");
                    log.Warn(fcName + " will not be clipped due to it being part of the initial water level terrain");
                    return true;
                }

                using var featureClass = variantGdb.OpenIfContains<FeatureClass>(definition.GetName());
                if (featureClass == null)
                {
                    log.Warn("Dataset " + definition.GetName() + " not found (not a feature class), could not clip");
                    return false;
                }
                // Empty inputs count as success, since there is nothing to append.
                if (featureClass.GetCount() <= 0)
                {
                    log.Info("Featureclass " + featureClass.GetName() + " is empty, it will be skipped");
                    return true;
                }
                if (featureClass.GetName().Equals(DataProtocol.MeasureBoundary.DatasetName, StringComparison.InvariantCultureIgnoreCase))
                {
                    log.Info("Repairing & generalizing: " + featureClass.GetName());
                    // The repair and generalize, with the value 1 passed to Generalize, run in
                    // place on the source feature class in the input variant, before it is
                    // clipped.
                    GeoTools.RepairGeometry(log, featureClass.GetPath().LocalPath);
                    GeoTools.Generalize(log, featureClass.GetPath().LocalPath, 1);
                }

                // The clip result goes into the in-memory workspace. For example, a class "rivers"
                // is clipped to "memory\rivers_temp".
                string outputClipFeatureClassPath = Path.Join("memory", featureClass.GetName() + "_temp");
                var clipSuccess = GeoTools.Clip(log, featureClass.GetPath().LocalPath, clipFeatureClassPath, outputClipFeatureClassPath, null, true);

                if (!clipSuccess.IsFailed)
                {
                    var appendSuccess = true;
                    // Polygons and polylines pass through a multipart-to-singlepart step into a
                    // second memory class before being appended. Other shape types are appended
                    // straight from the clip output.
                    if (featureClassDefinition.GetShapeType() == GeometryType.Polygon || featureClassDefinition.GetShapeType() == GeometryType.Polyline)
                    {
                        string singlepartOutputFeatureClass = Path.Join("memory", "single_" + featureClass.GetName() + "_temp");
                        GeoProcessor.MultipartToSinglepartRepair(log, outputClipFeatureClassPath, singlepartOutputFeatureClass);// 1 clipped multipart becomes 1 output singlepart

                        // "NO_TEST" lets Append load rows without requiring the input fields to
                        // match the template's schema.
                        appendSuccess = !GeoTools.Append(log, singlepartOutputFeatureClass, outputPath, "NO_TEST").IsFailed;

                        // Geometry is repaired on the appended output. A failed repair only warns
                        // and does not change the return value.
                        if (GeoTools.RepairGeometry(log, outputPath).IsFailed)
                        {
                            log.Warn("Could not repair " + outputPath + ", data might be corrupt!");
                        }

                        GeoTools.Delete(log, singlepartOutputFeatureClass);
                    }
                    else
                    {
                        appendSuccess = !GeoTools.Append(log, outputClipFeatureClassPath, outputPath, "NO_TEST").IsFailed;
                    }

                    if (!appendSuccess)
                    {
                        log.Error("Failed to append data to output featureclass");
                    }

                    // The event table is clipped even when the append failed. Both outcomes are
                    // combined in the result below.
                    var clipTableSuccess = ClipCorrespondingEventTable(log, variantGdb, outputPath, GeodatabaseHelper.GetPathToBaselineDatabase(outputPath));
                    if (!clipTableSuccess)
                    {
                        log.Error("Event tables were not clipped correctly");
                    }
                    // The in-memory clip result is cleared on both append outcomes. It is not
                    // cleared when the clip itself fails.
                    GeoProcessor.ClearTemporaryData(log, new[] { outputClipFeatureClassPath });

                    return clipTableSuccess && appendSuccess;
                }
                else
                {
                    log.Error("Failed to clip " + featureClass.GetPath().LocalPath);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Acts only on classes whose name ends in "_routes", ignoring case, and returns true for
        /// all other classes or when the clipped class cannot be opened.
        /// </summary>
        private static bool ClipCorrespondingEventTable(ILog log, Geodatabase variantGdb, string clippedFeatureClassPath, string outputGeodatabase)
        {
            using var clippedFeatureClass = FeatureClassHelper.OpenFromPath(clippedFeatureClassPath);
            if (clippedFeatureClass != null && clippedFeatureClass.GetName().ToLower().EndsWith("_routes"))
            {
                // The events table name comes from the lowercased route name. For example,
                // "Main_Routes" becomes "main_events".
                var eventTableName = clippedFeatureClass.GetName().ToLower().Replace("_routes", "_events");

                log.Info("Start clipping table " + eventTableName + " using feature event layer: " + clippedFeatureClass.GetName());
                var eventTable = variantGdb.OpenIfContains<Table>(eventTableName);
                if (eventTable != null)
                {
                    // The source events table is clipped against the clipped route class at
                    // clippedFeatureClassPath, and the result is written into the output baseline
                    // geodatabase under the events table name.
                    if (!GeoProcessor.ClipEventTable(log, eventTable.GetPath().LocalPath, clippedFeatureClassPath, Path.Join(GeodatabaseHelper.GetPathToBaselineDatabase(outputGeodatabase), eventTableName)))
                    {
                        log.Error("Failed to clip " + eventTableName);
                        return false;
                    }
                }
                else
                {
                    // A route class with no matching events table counts as a failure, which makes
                    // ClipDataset report the dataset as not correctly clipped.
                    log.Error("Table " + eventTableName + " could not be found in variant geodatabase");
                    return false;
                }
            }

            return true;
        }
    }
}
