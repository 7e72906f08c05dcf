/*
 * Applies measures to a variant's geodatabase and then rebuilds the variant's land terrain or sea
 * elevation raster. AssimulateMeasure and AssimulateVariant are the entry points. Each collects
 * sea raster paths before any editing, then runs Assimulate, which applies the erase list and then
 * the append list, and only after that rebuilds terrain or mosaics rasters. For a variant with
 * several measures, MergeMeasures first copies the first measure into a temporary folder. It then
 * assimilates every other measure into that copy, pointing each one at the copy only for the
 * length of its own run. Failures come back as a FunctionResult or a false or null value, with the
 * cause written to the log.
 */
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.Raster;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Editing;
using ArcGIS.Desktop.Internal.Framework.Controls;
using ArcGIS.Desktop.Internal.Mapping;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Mapping.Events;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Processing;
using Baseline.Logic.Properties;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;
using log4net;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Path = System.IO.Path;

namespace Baseline.Logic.Logic.Assimilation
{
    /// <summary>
    /// Holds no state of its own. Each step reads or changes the Measure and Variant objects passed
    /// in and the geodatabases they point to.
    /// </summary>
    public static class AssimilationLogic
    {
        /// <summary>
        /// Applies one measure to its own variant. For a sea variant the raster path is fetched
        /// before Assimulate runs, so a sea measure without an elevation_raster entry fails before
        /// any feature class is changed. landToSea is passed through to BuildAssimulateSea, and
        /// tempResult is passed through to validation.
        /// </summary>
        public static async Task<FunctionResult> AssimulateMeasure(
            ILog log,
            Measure measure,
            bool landToSea = false,
            bool tempResult = false)
        {
            DebugInfo debug = new(log, $"Assimilating measure {measure.Name}");
            // Needs an open map view, and this is checked before the measure lists are read or
            // validated.
            if (MapView.Active == null)
            {
                debug.Stop();
                return new FunctionResult(false, "Could not find current map view, open a map and try again");
            }
            // The lists must be filled before validation and before Assimulate, because both read
            // the erase and append lists.
            measure.SetLists(log);
            ValidationResult validationResult = ValidationLogic.ValidateMeasure(log, measure, tempResult);
            if (!validationResult.Success)
            {
                debug.Stop();
                return new FunctionResult(false, validationResult.Message);
            }
            // A validation warning is only logged. The assimilation goes on as if validation had
            // fully passed.
            if (validationResult.Result == ValidationResultType.Warning)
            {
                log.Message(validationResult.Message, MessageType.Warning);
            }
            // Holds at most one path here, because only this measure's raster goes into the
            // variant mosaic.
            List<string> seaRasters = new();
            if (measure.Variant.Surface == SurfaceType.Sea)
            {
                string? seaRaster = GetSeaRaster(log, measure);
                if (seaRaster is null)
                {
                    debug.Stop();
                    return new FunctionResult(false, "The variant does not contain a raster, failed to assimilate");
                }
                seaRasters.Add(seaRaster);
            }

            if (!await Assimulate(log, measure))
            {
                return new FunctionResult(false, "Could not assimulate measure due to an error, please check the logs");
            }

            // Land and sea take different rebuild paths. Sea mosaics the collected raster into the
            // variant geodatabase, and land rebuilds the terrain from river bed zones.
            if (measure.Variant.Surface == SurfaceType.Sea)
            {
                using Geodatabase? variantGzb = measure.Variant.GetGdb();
                if (variantGzb is null)
                {
                    debug.Stop();
                    return new FunctionResult(false, "Failed to build terrain, the variant does not have a geodatabase");
                }
                if (!BuildAssimulateSea(log, variantGzb, seaRasters, landToSea))
                {
                    debug.Stop();
                    return new FunctionResult(false, "Failed to build rasters for the assimulated variant");
                }
            }
            else if (!BuildAssimulatedTerrain(log, measure.Variant.GdbPath))
            {
                debug.Stop();
                return new FunctionResult(false, "Failed to build terrain for the assimulated variant");
            }

            // Refreshes the variant's status only after the rebuild step has succeeded.
            MetainfoHelper.RefreshVariantStatus(measure.Variant.Path);
            debug.Stop();
            return new FunctionResult(true, $"Succesfully assimulated measure {measure.Name} in to {measure.Variant?.Name}");
        }


        /// <summary>
        /// Applies every measure of a variant in one pass. Two or more measures are first merged
        /// into a temporary "merged_measure" copy under the variant folder. A single measure is
        /// used directly, and no measures is an error.
        /// </summary>
        public static async Task<FunctionResult> AssimulateVariant(
            ILog log,
            Variant variant,
            bool landToSea = false)
        {
            DebugInfo debug = new(log, $"Assimilating variant {variant.Name}");
            // The list is read from disk only when it is null or empty, so a list that is already
            // filled is reused as it stands.
            if (variant.MeasureList.IsNullOrEmpty())
            {
                log.Info("Measurelist not set, reading measures");
                variant.SetLists(log);
            }

            // Records whether a temporary merged measure was created, so that only that case
            // removes the folder afterwards.
            bool isMerged = false;
            List<string> seaRasters = new();
            if (variant.Surface == SurfaceType.Sea)
            {
                // The raster paths are gathered from the original measures before merging.
                seaRasters = GetAndCheckSeaRasters(log, variant.MeasureList);
                if (seaRasters is null)
                {
                    debug.Stop();
                    return new FunctionResult(false, $"The variant is a sea variant, but not all measures are valid sea measures");
                }
            }

            Measure? finalMeasure;
            // Example: with three measures, MergeMeasures copies the first and assimilates the
            // other two into the copy. With one, that measure is used unchanged, and with zero the
            // method returns here.
            if (variant.MeasureList.Count > 1)
            {
                log.Message("Found multiple measures, merging the measures in to one", MessageType.Info);
                // MergeMeasures works on its own copy of variant.MeasureList, so the list keeps
                // all of its entries.
                finalMeasure = await MergeMeasures(log, "merged_measure", variant.MeasureList, variant.Path);
                isMerged = true;
            }
            else if (variant.MeasureList.Count == 1)
            {
                // Here no copy is made, so the changes below to Variant and
                // OperateOnTemporaryVariant stay on the caller's own measure object.
                finalMeasure = variant.MeasureList[0];
            }
            else
            {
                debug.Stop();
                return new FunctionResult(false, "No measures were found to assimilate");
            }
            if (finalMeasure is null)
            {
                debug.Stop();
                return new FunctionResult(false, "Failed to merge or find the measure to be assimilated in to the variant");
            }
            // The final measure is pointed at the real variant, with the temporary-variant mode
            // off, so that Assimulate writes into the variant geodatabase. While merging, it wrote
            // into the temporary copy instead.
            finalMeasure.Variant = variant;
            finalMeasure.OperateOnTemporaryVariant = false;

            log.Message($"Assimilating (merged) measure {finalMeasure.Name} in to variant {variant.Name}", MessageType.Info);
            if (!await Assimulate(log, finalMeasure))
            {
                debug.Stop();
                return new FunctionResult(false, $"Failed to assimulate measure {finalMeasure.Name} in to {variant.Name}, see the log for the details");
            }

            log.Message("Building terrain for assimilated variant", MessageType.Info);
            // The sea path uses the raster list gathered before merging, because the merged copy
            // does not supply raster paths of its own.
            if (variant.Surface == SurfaceType.Sea)
            {
                using Geodatabase? variantGzb = variant.GetGdb();
                if (variantGzb is null)
                {
                    debug.Stop();
                    return new FunctionResult(false, $"Failed top build the terrain for {variant.Name}, could not open the geodatabase");
                }
                if (!BuildAssimulateSea(log, variantGzb, seaRasters, landToSea))
                {
                    debug.Stop();
                    return new FunctionResult(false, $"Failed top build the terrain for (sea) {variant.Name}, see the log for more details");
                }
            }
            else if (!BuildAssimulatedTerrain(log, variant.GdbPath))
            {
                debug.Stop();
                return new FunctionResult(false, $"Failed top build the terrain for (land) {variant.Name}, see the log for more details");
            }

            // The merged copy is kept when the SaveIntermediate setting is true. The folder name
            // here must match the temporary name passed to MergeMeasures above.
            if (!(bool)LocalSettings.Instance.SaveIntermediate & isMerged)
            {
                string tempMeasurePath = Path.Join(variant.Path, "merged_measure");
                // A failed delete only logs a warning, and the assimilation still counts as a
                // success.
                if (!Directory.Exists(tempMeasurePath) || !DirectoryLogic.DeleteDirectory(log, tempMeasurePath))
                {
                    log.Message("Failed to delete merged measure", MessageType.Warning);
                }
            }

            MetainfoHelper.RefreshVariantStatus(variant.Path);
            debug.Stop();
            return new FunctionResult(true, "Succesfully merged measure(s) in to " + variant.Name);
        }

        /// <summary>
        /// Rebuilds the land terrain in four steps: it dissolves the river bed zones, empties the
        /// boundary terrain feature class, appends the dissolved outline to it, and builds the
        /// terrain model. The in-memory dissolve output is cleared on every path that follows the
        /// dissolve, whether it fails or succeeds.
        /// </summary>
        private static bool BuildAssimulatedTerrain(ILog log, string variantGdbPath)
        {
            string riverBedZones = Path.Join(variantGdbPath, DataProtocol.RiverBedZones.FullName);
            // Uses the "memory" workspace, so the dissolve result never becomes a feature class in
            // the variant geodatabase.
            string outFeatureClass = Path.Join("memory", "land_dissolve");
            if (GeoTools.Dissolve(log, riverBedZones, outFeatureClass).IsFailed)
            {
                return false;
            }
            string boundaryTerrain = Path.Join(variantGdbPath, DataProtocol.BoundaryTerrain.FullName);
            // The boundary must be emptied before the append, or the old outline would stay next
            // to the new one. If the append then fails, the boundary feature class is left empty.
            if (GeoTools.DeleteRows(log, boundaryTerrain).IsFailed)
            {
                GeoProcessor.ClearTemporaryData(log, outFeatureClass);
                return false;
            }
            log.Warn($"The featureclass {boundaryTerrain} is emptied during the process");
            if (GeoTools.Append(log, outFeatureClass, boundaryTerrain).IsFailed)
            {
                GeoProcessor.ClearTemporaryData(log, outFeatureClass);
                return false;
            }
            // The terrain is built last, so it picks up the boundary that was just replaced.
            string terrainModel = Path.Join(variantGdbPath, DataProtocol.Elevationmodel.TerrainFeatureDatasetname, DataProtocol.Elevationmodel.TerrainElevationmodelName);
            if (GeoTools.BuildTerrain(log, terrainModel).IsFailed)
            {
                GeoProcessor.ClearTemporaryData(log, outFeatureClass);
                return false;
            }
            GeoProcessor.ClearTemporaryData(log, outFeatureClass);
            return true;
        }

        /// <summary>
        /// Collects one raster path for each measure whose append list has an "elevation_raster"
        /// entry. Measures without that entry add nothing. The result is an empty list rather than
        /// null when no measure qualifies.
        /// </summary>
        private static List<string> GetAndCheckSeaRasters(ILog log, List<Measure> measureList)
        {
            List<string> rasterLocations = new();
            foreach (Measure measure in measureList)
            {
                // A measure that is not a sea measure is only logged as an error. It is not
                // skipped, so its raster is still collected if it has one.
                if (measure.Surface != SurfaceType.Sea)
                {
                    log.Message($"Not all measures are sea variants ({measure.Path})", MessageType.Error);

                }
                if (measure.AppendList.Exists(item => item.OriginalLineInFile == "elevation_raster"))
                {
                    // The raster is expected to be a dataset named elevation_raster inside the
                    // measure's own baseline database.
                    string rasterLocation = $"{GeodatabaseHelper.GetPathToBaselineDatabase(measure.Path)}\\elevation_raster";
                    rasterLocations.Add(rasterLocation);
                    log.Info($"BaselineSea: {measure.Name} measure elevation will be mosaicked into variant");

                }

            }
            return rasterLocations;
        }

        /// <summary>
        /// Returns the elevation_raster path of a single sea measure. It returns null both for a
        /// measure that is not a sea measure and for one with no "elevation_raster" entry in its
        /// append list, so callers cannot tell the two cases apart.
        /// </summary>
        public static string? GetSeaRaster(ILog log, Measure measure)
        {
            if (measure.Surface != SurfaceType.Sea)
            {
                log.Message($"Not all measures are sea variants ({measure.Path})", MessageType.Error);
                return null;
            }
            if (measure.AppendList.Exists(item => item.OriginalLineInFile == "elevation_raster"))
            {
                return $"{GeodatabaseHelper.GetPathToBaselineDatabase(measure.Path)}\\elevation_raster";
            }
            return null;
        }

        /// <summary>
        /// Puts measure rasters into the variant's elevation. In land-to-sea mode it builds a new
        /// mosaic dataset from a copy of the land raster and the variant's elevation_raster.
        /// Otherwise it mosaics every input raster into the existing elevation_raster.
        /// </summary>
        private static bool BuildAssimulateSea(ILog log, Geodatabase variantGdb, List<string> inputRastersFromMeasures, bool landToSea)
        {

            log.Info("Sea variant: Mosaic rasters");


            // No raster to add is not treated as an error. The variant elevation stays as it is,
            // and true is returned.
            if (inputRastersFromMeasures.Count <= 0)
            {
                log.Warn("None of the input measures had elevation_raster in its append_list");
                return true;
            }

            string? variantGdbPath = variantGdb.GetPath().LocalPath;

            // In this mode only the first input raster is used. Any further paths in the list are
            // ignored.
            if (landToSea)
            {
                log.Info("Land to sea: New mosaic dataset");
                log.Info("Land to Sea: Copy land raster to variant....");



                // The copy is named elevation_raster_land, so it does not overwrite the variant's
                // own elevation_raster. The result of the copy is not checked.
                GeoTools.Copy(
                    log,
                    inputRastersFromMeasures[0], //first input is land raster anyway
                    variantGdbPath + "\\elevation_raster_land",
                    false);


                log.Info("Land to Sea: Create mosaic dataset and add rasters....");

                if(GeoTools.CreateMosaicDataset(
                       log,
                       variantGdbPath,
                       "elevation_mosaic")
                   .IsFailed)
                {
                    return false;
                }


                log.Debug($"Land to sea: Created mosaic dataset at: {variantGdbPath}");

                // The mosaic dataset gets the copied land raster first and the variant's existing
                // elevation_raster second.
                List<string> inputRastersIncludingVariant = new() { variantGdbPath + "\\elevation_raster_land", variantGdbPath + "\\elevation_raster" };

                if (GeoTools.AddRasterToMosaicDataset(
                    log, 
                    inputRastersIncludingVariant,
                    variantGdbPath + "\\elevation_mosaic", 
                    "Raster Dataset").IsFailed)
                {
                    return false;
                }
                log.Info("Land to Sea: Added all rasters to Mosaic dataset");
                return true;
            }
            // This path writes into the variant's elevation_raster in place, so that raster must
            // already exist.
            log.Info("Sea: Mosaic rasters in to existing elevation_raster");


            //Mosaic new sea rasters with existing Variant elevation raster
            //mosaicToNew will mess up the renderer: https://pro.arcgis.com/en/pro-app/2.8/tool-reference/data-management/mosaicto-new-raster-layer-tool-and-geoprocessing-performance.htm

            if (!variantGdb.Contains<RasterDatasetDefinition>("elevation_raster"))
            {
                log.Warn("Failed to mosaic raster in to measure, elevation_raster does not exists");
                return false;
            }

      

            // All input rasters are mosaicked in a single call, in the order in which they were
            // collected from the measures.
            if (GeoTools.Mosaic(
                log,
                inputRastersFromMeasures,
                variantGdbPath + "\\elevation_raster").IsFailed)
            {
                return false;
            }
            log.Info("Land to Sea: Added all rasters to existing elevation raster");
            return true;
        }

        /// <summary>
        /// Merges measures into one temporary measure at variantPath/tempMeasureName and returns
        /// it. It returns null if the copy fails or if any measure fails to assimilate. It expects
        /// at least one measure: an empty list fails at measures[0].
        /// </summary>
        public static async Task<Measure?> MergeMeasures(ILog log, string tempMeasureName, List<Measure> measures, string variantPath)
        {
            DebugInfo debug = new(log, $"Merging {measures.Count} measures");
            // A single measure is returned as it is, with no copy made, so nothing is created that
            // would later need deleting.
            if (measures.Count == 1)
            {
                debug.Stop();
                return measures[0];
            }
            // The temporary measure starts as a copy of the first measure. The first measure is
            // therefore never assimilated in the loop.
            Measure? tempMeasure = DirectoryLogic.CopyMeasure(log, measures[0], Path.Join(variantPath, tempMeasureName));
            if (tempMeasure is null)
            {
                log.Error("Failed to copy the first measure to a temporary measure");
                debug.Stop();
                return null;
            }
            log.Info($"Merging the following measures in to the first measure {tempMeasure.Path}: {string.Join(", ", measures.Select(item => item.Name))}");
            // Removes the first measure from a copy of the caller's list, since its contents are
            // already in the copy.
            measures = new List<Measure>(measures);
            measures.RemoveAt(0);
            // Counts progress against the shortened list. Example: four measures give progress
            // messages 1/3, 2/3 and 3/3.
            int currentIndex = 1;
            foreach (Measure measure in measures)
            {
                log.Message($"Merging measure {measure.Name} in to {measure.Variant.Name} ({currentIndex}/{measures.Count})", MessageType.Info);
                // The measure's own settings are saved here, because they are redirected to the
                // temporary copy only for the length of this assimilation.
                var originalVariant = measure.Variant;
                var originalTemporary = measure.OperateOnTemporaryVariant;
                var originalTerrain = measure.TerrainPresent;
                measure.OperateOnTemporaryVariant = true;
                measure.TerrainPresent = false;
                // The temporary measure acts as the variant here, so Assimulate writes this
                // measure's changes into the copy's geodatabase.
                measure.Variant = tempMeasure;
                // The copy's action lists gain this measure's feature classes. This lets a later
                // assimilation of the merged measure process them too.
                AddToMergedList(tempMeasure.AppendList, measure.AppendList);
                AddToMergedList(tempMeasure.EraseList, measure.EraseList);
                bool assimilated = await Assimulate(log, measure);
                // The original settings are restored before the result is checked, so a failed
                // merge still leaves the measure as it was found.
                measure.Variant = originalVariant;
                measure.OperateOnTemporaryVariant = originalTemporary;
                measure.TerrainPresent = originalTerrain;
                // On failure the partly merged temporary folder is left on disk.
                if (!assimilated)
                {
                    log.WarnFormat("Failed to merge measures, assimilation of {0} failed", measure.Path);
                    return null;
                }
                currentIndex += 1;
            }
            // The copy's geodatabase is compacted only after every measure has been merged into
            // it.
            GeoTools.Compact(log, tempMeasure.GdbPath);
            debug.Stop();
            return tempMeasure;
        }

        /// <summary>
        /// Adds to mainList each action whose feature class name is not there yet. Example: if
        /// mainList has A and B and measureList has B and C, the result is A, B, C, and mainList
        /// keeps its own B.
        /// </summary>
        private static void AddToMergedList(List<MeasureAction> mainList, List<MeasureAction> measureList)
        {
            foreach (MeasureAction measureObject in measureList)
            {
                if (!mainList.Exists(l => l.MeasureFeatureClassName == measureObject.MeasureFeatureClassName))
                {
                    mainList.Add(measureObject);
                }
            }
        }

        /// <summary>
        /// Applies one measure to the geodatabase selected by its Variant and
        /// OperateOnTemporaryVariant settings. The whole erase phase runs before the append phase.
        /// A null list skips its phase, and a failed erase or append returns false at once.
        /// </summary>
        public static async Task<bool> Assimulate(ILog log, Measure measure)
        {
            DebugInfo debug = new(log, $"Assimilating measure {measure.Name}");
            // An invalid measure is rejected before any erase or append, so no data is changed.
            if (!measure.IsValid)
            {
                log.Message("Measure is not valid, could not assimilate in to variant", MessageType.Error);
                debug.Stop();
                return false;
            }

            log.Info(string.Format(Messages.FunctionBegin, "Assimilation of " + measure.Path));


            #region Verwijderen
            log.Info($"++++ ERASE: Now will process {measure.EraseList?.Count} FC's found in the EraseList");
            if (measure.EraseList != null)
            {
                // This counter also counts skipped boundary entries, so the progress number
                // matches the entry's position in EraseList.
                int iE = 1; // iE voor backupinformatie in console en log
                foreach (MeasureAction eraseObject in measure.EraseList)
                {
                    log.Info($"++++++++ Processing {iE} of {measure.EraseList.Count} in EraseList: {eraseObject.MeasureFeatureClassName}");

                    // The measure boundary is matched by dataset name, ignoring case, and is never
                    // erased.
                    if (eraseObject.MeasureFeatureClassName.Equals(DataProtocol.MeasureBoundary.DatasetName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        log.Warn($"It is not allowed to put {measure.Path} in the erase list. It will be skipped.");
                    }
                    else
                    {   
                        // A failed erase stops the process before any append runs.
                        if (!await EraseActionLogic.PrepareAndErase(log, measure, eraseObject))
                        {
                            log.Error($"Failed to erase featureclass {eraseObject.MeasureFeatureClassName} ({measure.Path}), stopping process");
                            debug.Stop();
                            return false;
                        }
                    }
                    iE += 1; // iE voor backupinformatie in console en log
                }
            }
            #endregion

            #region Toevoegen
            log.Info($"++++ APPEND: Now will process {measure.AppendList?.Count} FC's found in the AppendList");
            if (measure.AppendList != null)
            {
                int iA = 1; // iA voor backupinformatie in console en log
                foreach (MeasureAction appendObject in measure.AppendList)
                {
                    // Raster entries are not appended here. They are mosaicked by
                    // BuildAssimulateSea after assimilation.
                    if (appendObject.OriginalLineInFile == "elevation_raster")
                    {
                        continue;
                    }
                    else
                    {
                        //Het normale toevoegprocess                  
                        log.Info($"++++++++ Processing {iA} of {measure.AppendList.Count} in AppendList: {appendObject.MeasureFeatureClassName}");
                        // A boundary entry gets its own append routine, and the boolean it returns
                        // is not checked, so a failed boundary append does not stop the process.
                        if (appendObject.MeasureFeatureClassName.Equals(DataProtocol.MeasureBoundary.DatasetName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            log.Info($"Appending {appendObject.MeasureFeatureClassName} as a measure boundary");
                            AppendActionLogic.AppendMeasureBoundary(log, measure, appendObject);
                        }
                        else
                        {
                            log.Info("Appending " + appendObject.MeasureFeatureClassName);
                            if (!await AppendActionLogic.Append(log, measure, appendObject))
                            {
                                log.Error($"Failed to append featureclass {appendObject.MeasureFeatureClassName} ({measure.Path}), stopping process");
                                return false;
                            }
                        }
                        // Skipped raster entries do not advance this counter. Example: with an
                        // append list of three entries, one of them a raster, the messages run 1
                        // of 3 and 2 of 3.
                        iA += 1;
                    }
                }
            }
            #endregion

            log.Info("Finished assimilation of measure " + measure.Path);
            debug.Stop();
            return true;
        }
    }
}
