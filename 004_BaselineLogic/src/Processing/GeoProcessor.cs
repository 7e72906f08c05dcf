/*
 * Wraps ArcGIS Pro geoprocessing calls made through GeoTools, and direct geodatabase reads, into
 * static helpers for appending, replacing, clipping and converting datasets and for building or
 * removing terrains. Most helpers turn the tool result's IsFailed flag into a bool, and chain
 * several tools so that a later step only runs when the earlier one succeeded. Intermediate
 * outputs go to the "memory" workspace or to layers added to the active map, and are deleted or
 * removed by name once used. The terrain helpers all iterate ProcessingTerms.TerrainPyramidLevels,
 * and AppendWithUpdate composes Update, MultipartToSinglepart and ReplaceFeatures into one
 * replace-in-place step.
 */
using Baseline.Logic.Constants;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Protocol;
using log4net;
using ArcGIS.Core.CIM;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Core.Geoprocessing;
using ArcGIS.Desktop.Mapping;
using FeatureDataset = ArcGIS.Core.Data.FeatureDataset;
using FeatureDatasetDefinition = ArcGIS.Core.Data.FeatureDatasetDefinition;
using Geodatabase = ArcGIS.Core.Data.Geodatabase;
using GeometryType = ArcGIS.Core.Geometry.GeometryType;
using Row = ArcGIS.Core.Data.Row;
using SpatialReference = ArcGIS.Core.Geometry.SpatialReference;
using Table = ArcGIS.Core.Data.Table;
using TableDefinition = ArcGIS.Core.Data.TableDefinition;

namespace Baseline.Logic.Processing
{
    public class GeoProcessor
    {
        #region "Append"

        /// <summary>
        /// Picks an append strategy by input size and reports the true number of rows added by
        /// comparing the output count before and after, so the log shows actual growth even if the
        /// chosen path appends only part of the rows. The return value is the strategy's own
        /// success flag, not a check of those counts.
        /// </summary>
        public static async Task<bool> Append(ILog log, Table inputTable, Table outputTable)
        {
            if (inputTable == null || outputTable == null)
            {
                log.Error($"Input or output table is null, cannot append");
                return false;
            }

            var startCount = outputTable.GetCount();
            var appendCount = inputTable.GetCount();
            var success = false;
            // Inputs with fewer than 10000 rows, e.g. 9999, go through the Append tool by file
            // path with "NO_TEST", while 10000 or more are copied row by row through
            // CursorProcessor.
            if (appendCount < 10000)
            {
                log.Info($"Input table has less then {10000} features ({appendCount}), using geoprocessing tool");

                success = !GeoTools.Append(log, inputTable.GetPath().LocalPath, outputTable.GetPath().LocalPath, "NO_TEST", null).IsFailed;
            }
            else
            {
                success = await CursorProcessor.AppendAsync(log, inputTable, outputTable);
            }

            var endCount = outputTable.GetCount();
            log.Info($"Appended {endCount-startCount} features to {outputTable.GetName()} (from {appendCount} input features)");
            return success;
        }

        #endregion

        /// <summary>
        /// Returns the names of output fields that are editable and also found in the input by
        /// GetFieldIndex. The Where filter is deferred, so the input table is only queried when the
        /// caller enumerates the result and must still be open then.
        /// </summary>
        public static IEnumerable<string> GetMatchingEditableFields(Table inputFeatureClass, Table outputFeatureClass)
        {
            return outputFeatureClass
                .GetDefinition()
                .GetFields()
                .Where(item => item.IsEditable && inputFeatureClass.GetFieldIndex(item.Name, true) != -1)
                .Select(item => item.Name);
        }

        /// <summary>
        /// Needs an active map because the delete tool is run against layer names, not paths;
        /// returns a result built from null when there is no map or the clip feature class cannot
        /// be opened.
        /// </summary>
        public static PythonProcessResult DeleteTerrainPoints(ILog log, string inputTerrainPath, string pointsTerrainFeatureclassName, string clippingPolygonPath)
        {
            var map =  MapView.Active?.Map;
            if (map == null)
            {
                log.Error($"Failed to delete terrain points, no active map found");
                return new PythonProcessResult(null);
            }
            var terrainLayerName = "temp_dtp_terrain_layer";
            var clipFeatureName = "temp_dtp_clip_feature";

            using var clipFeature = DatasetHelper.OpenFromPath<FeatureClass>(clippingPolygonPath);
            if (clipFeature != null)
            {
                // Both layers are inserted at index 0 under fixed names, which the tool call and
                // the cleanup below both rely on to find them.
                LayerFactory.Instance.CreateLayer(new Uri(inputTerrainPath), map, 0, terrainLayerName);
                LayerFactory.Instance.CreateLayer(clipFeature.GetPath(), map, 0, clipFeatureName);

                try
                {
                    return GeoTools.DeleteTerrainPoints(log, terrainLayerName, pointsTerrainFeatureclassName, clipFeatureName);
                }
                finally
                {
                    RemoveLayerFromMap(terrainLayerName);
                    RemoveLayerFromMap(clipFeatureName);
                }
            }

            return new PythonProcessResult(null);
        }

        /// <summary>
        /// Overwrites the output with an export of the input, then drops the ORIG_FID field from
        /// the output. Once the export succeeds the method returns true, and a failed field removal
        /// or input deletion is only logged as a warning.
        /// </summary>
        public static bool ReplaceFeatures(ILog log, string inputDatasetPath, string outputDatasetPath, bool removeInput = false)
        {
            log.Info($"Replacing features using export table");
            var exportResult = GeoTools.ExportFeatures(log, inputDatasetPath, outputDatasetPath, true);
            if (!exportResult.IsFailed)
            {
                var deleteField = GeoTools.DeleteField(log, outputDatasetPath, "ORIG_FID");
                if (deleteField.IsFailed)
                {
                    log.Warn("Failed to remove ORIG_FID field from " + outputDatasetPath + " while replacing features");
                }

                if (removeInput && GeoTools.Delete(log, inputDatasetPath).IsFailed)
                {
                    log.Warn("Failed to delete " + inputDatasetPath + " while replacing features");
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Empties the output table and appends the input into it, keeping the output's schema. The
        /// rows are deleted before the append, so when the append fails the output stays empty and
        /// false is returned.
        /// </summary>
        public static bool ReplaceEventTable(ILog log, string inputTablePath, string outputTablePath, bool removeInput = false)
        {
            if (GeoTools.DeleteRows(log, outputTablePath).IsFailed)
            {
                return false;
            }

            if (!GeoTools.Append(log, inputTablePath, outputTablePath, "NO_TEST").IsFailed)
            {
                if (removeInput && GeoTools.Delete(log, inputTablePath).IsFailed)
                {
                    log.Warn("Failed to remove input dataset " + inputTablePath);
                }
                return true;
            }

            log.Error("Failed to replace data in " + outputTablePath);
            return false;
        }

        public static bool RemoveRows(ILog log, string inputFeatureClassPath, string where)
        {
            // The temporary copy goes to the "memory" workspace, named after the input, e.g.
            // "C:\\a.gdb\\Levels" gives "memory\\Levels_temp".
            var tempFeatures = Path.Join("memory", Path.GetFileName(inputFeatureClassPath) + "_temp");

            // Note: Delete Rows does not work on message'ed datasets (which InitialWaterLevel has, at the time of writing this...), therefore we do this indirect way of deleting rows
            var selectResult = GeoTools.ExportFeatures(log, inputFeatureClassPath, tempFeatures, true, where);
            if (selectResult.IsFailed)
            {
                return false;
            }

            // Exporting the filtered copy back over the input replaces its contents, so the rows
            // that remain are those matching the where clause, not those to be removed.
            var appendBack = GeoTools.ExportFeatures(log, tempFeatures, inputFeatureClassPath, true);

            return !appendBack.IsFailed;
        }

        /// <summary>
        /// Deletes the initial water level terrain from the variant's baseline geodatabase and then
        /// its input datasets. Pyramid levels are removed first and their results are ignored. The
        /// input deletions only run, unchecked, once the terrain itself was deleted, and that
        /// terrain deletion alone decides the return value.
        /// </summary>
        public static bool RemoveInitialWaterLevel(ILog log, string variantPath)
        {
            var geodatabase = GeodatabaseHelper.OpenBaselineGdb(variantPath);
            if (geodatabase == null)
            {
                log.Error("Variant does not contain a baseline geodatabase");
                return false;
            }

            var terrainPath = Path.Join(geodatabase.GetPath().LocalPath, DataProtocol.InitialWaterLevel.FeatureDatasetName, DataProtocol.InitialWaterLevel.DatasetName);
            foreach (var level in ProcessingTerms.TerrainPyramidLevels)
            {
                GeoTools.RemovePyramidLevel(log, terrainPath, level);
            }

            if (!GeoTools.Delete(log, terrainPath).IsFailed)
            {
                foreach (var inputLayer in DataProtocol.InitialWaterLevelInput)
                {
                    var inputPath = Path.Join(geodatabase.GetPath().LocalPath, inputLayer.FeatureDatasetName, inputLayer.DatasetName);
                    GeoTools.Delete(log, inputPath);
                }

                return true;
            }

            log.Error("Failed to delete initial water level terrain...");
            return false;
        }

        /// <summary>
        /// Converts the input polygons to their outline polylines in a memory dataset and appends
        /// those lines to the target, so the target receives boundaries rather than areas. Either
        /// step failing returns false.
        /// </summary>
        public static bool AppendAsBoundary(ILog log, string inputFeaturePath, string targetFeaturePath)
        {
            var memoryLine = Path.Join("memory", "temp_line_" + Path.GetFileName(inputFeaturePath));
            var polygonToLineResult = GeoTools.PolygonToPolyline(log, inputFeaturePath, memoryLine);
            if (polygonToLineResult.IsFailed)
            {
                return false;
            }

            var appendResult = GeoTools.Append(log, memoryLine, targetFeaturePath, "NO_TEST");

            return !appendResult.IsFailed;
        }

        /// <summary>
        /// Scans every row with a recycling cursor that fetches only the named field, and keeps the
        /// largest value that parses as an int. Values that do not parse, such as null, "12.5" or
        /// anything past int.MaxValue, are skipped, so inputs 3, null, 7 give 7 and a table with no
        /// parseable value gives null.
        /// </summary>
        public static int? GetMaxFieldValue(FeatureClass featureClass, string fieldName)
        {
            var queryFilter = new QueryFilter
            {
                SubFields = fieldName
            };
            int? maxValue = null;

            using var rowCursor = featureClass.Search(queryFilter, true);
            while (rowCursor.MoveNext())
            {
                // With a recycling cursor each Current row is reused by the next MoveNext, so the
                // row is only read inside this iteration.
                using var row = rowCursor.Current;
                if (int.TryParse(Convert.ToString(row[fieldName]), out var value))
                {
                    if (maxValue == null || value > maxValue)
                    {
                        maxValue = value;
                    }
                }
            }

            return maxValue;
        }

        /// <summary>
        /// Computes the requested statistics for one field in a single CalculateStatistics call,
        /// defaulting to max, min, average, sum and count. Returns null when the field is not found
        /// or the calculation yields no result, otherwise the first field's result.
        /// </summary>
        public static StatisticsResult GetFieldStatistics(FeatureClass featureClass, string fieldName, List<StatisticsFunction> functions = null)
        {
            var metaField = featureClass.GetField(fieldName);

            if (metaField != null)
            {
                var field = functions ?? new List<StatisticsFunction>
                {
                    StatisticsFunction.Max,
                    StatisticsFunction.Min,
                    StatisticsFunction.Average,
                    StatisticsFunction.Sum,
                    StatisticsFunction.Count
                };
                
                var statisticsDescription = new StatisticsDescription(metaField, field);
                var description = new TableStatisticsDescription(new List<StatisticsDescription> {statisticsDescription});

                var result = featureClass.CalculateStatistics(description).FirstOrDefault();
                return result?.StatisticsResults.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Deletes each path in turn and keeps going after a failure, warning through the shared
        /// LogLogic instance rather than the passed log.
        /// </summary>
        public static void ClearTemporaryData(ILog log, params string[] datasetPaths)
        {
            foreach (var path in datasetPaths)
            {
                var deleteResult = GeoTools.Delete(log, path);
                if (deleteResult.IsFailed)
                {
                    LogLogic.Instance.Warn("Failed to delete temporary dataset: " + path);
                }
            }
        }

        /// <summary>
        /// Converts raster cells to points and adds ELEVATION (double) and CHARACTERISTICS (string)
        /// fields. Only adding ELEVATION and copying grid_code into it decide the result; the
        /// CHARACTERISTICS steps can fail without changing the return value.
        /// </summary>
        public static bool RasterToPoints(ILog log, string inputRasterPath, string outputPointsPath)
        {
            var rasterToPoints = GeoTools.RasterToPoints(log, inputRasterPath, outputPointsPath);
            if (!rasterToPoints.IsFailed)
            {
                var addElevationField = GeoTools.AddField(log, outputPointsPath, "ELEVATION", ArcGIS.Core.Data.FieldType.Double);
                if (addElevationField.IsFailed)
                {
                    return false;
                }

                var addCharacteristicsField = GeoTools.AddField(log, outputPointsPath, "CHARACTERISTICS", ArcGIS.Core.Data.FieldType.String);
                if(!addCharacteristicsField.IsFailed)
                {
                    // With the PYTHON expression type, the expression None sets each
                    // CHARACTERISTICS value to null rather than to the text "None".
                    GeoTools.CalculateField(log, outputPointsPath, "CHARACTERISTICS", "None", "PYTHON");
                }

                // The !grid_code! syntax reads the per-point cell value written by the
                // raster-to-points conversion into ELEVATION.
                var calculateElevationFieldResult = GeoTools.CalculateField(log, outputPointsPath, "ELEVATION", "!grid_code!");

                return !calculateElevationFieldResult.IsFailed;
            }

            return false;
        }

        /// <summary>
        /// Answers whether two datasets overlap at all: the intersection is written to memory, its
        /// feature count taken, and the temporary output deleted. A failed intersect, or an output
        /// that cannot be opened, counts as zero and gives false.
        /// </summary>
        public static bool IntersectWith(ILog log, string inputPath1, string inputPath2)
        {
            var featureCount = 0L;

            var memoryOutputName = Path.Join("memory", "temp_intersect");
            var intersectResult = GeoTools.Intersect(log, new[] { inputPath1, inputPath2 }, memoryOutputName);

            if (!intersectResult.IsFailed)
            {
                var memoryFeatureClass = DatasetHelper.OpenFromMemory<FeatureClass>(memoryOutputName);                

                featureCount = memoryFeatureClass?.GetCount() ?? 0L;

                var deleteResult = GeoTools.Delete(log, memoryOutputName);
            }

            return featureCount > 0L;
        }

        /// <summary>
        /// Clips the raster to the feature class and passes the optional default value straight to
        /// the tool; the method only reports whether the tool failed.
        /// </summary>
        public static bool ClipRasterWithFeature(ILog log, string inputRasterDatasetPath, string clipFeatureclassPath, string outputRasterDatasetPath, int? defaultValue = null)
        {           
            var result = GeoTools.ClipRaster(log, inputRasterDatasetPath, null, outputRasterDatasetPath, clipFeatureclassPath, true, defaultValue);

            return !result.IsFailed;
        }

        /// <summary>
        /// Defines the spatial reference on each feature dataset, built as geodatabase path plus
        /// dataset name. Each dataset is wrapped in its own try so one exception is logged and the
        /// rest are still processed; the tool result itself is not checked.
        /// </summary>
        public static void SetDatasetsProjection(ILog log, Geodatabase geodatabase, IReadOnlyList<FeatureDatasetDefinition> definitions, SpatialReference spatialReference)
        {
            foreach (var definition in definitions)
            {
                try
                {
                    var path = Path.Join(geodatabase.GetPath().LocalPath, definition.GetName());
                    GeoTools.DefineProjection(log, path, spatialReference);
                }
                catch (Exception e)
                {
                    LogLogic.Instance.Warn($"Failed to set the spatial reference of {definition.GetName()}, error: {e}");
                }
            }
        }

        /// <summary>
        /// Collects the non-blank text values of one field in row order, keeping duplicates and
        /// warning for each null, non-string or whitespace value. A missing field gives an empty
        /// list.
        /// </summary>
        public static List<string> GetPolygonNames(ILog log, FeatureClass featureClass, string fieldName)
        {
            var field = featureClass.GetField(fieldName);
            if (field == null)
            {
                log.Warn("Could not find name field, failed to retrieve polygon names");
                return new List<string>();
            }

            var result = new List<string>();

            using var row = featureClass.Search(null, true);
            while (row.MoveNext())
            {
                // Reading stops at the first row that is not a Feature, returning the names
                // gathered so far.
                if (row.Current is not Feature feature)
                {
                    break;
                }

                var name = feature[fieldName] as string;
                if (name != null && !string.IsNullOrWhiteSpace(name))
                {
                    result.Add(name);
                }
                else
                {
                    log.Warn("Empty name found");
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the features whose field equals the given name to a new dataset. Single quotes in
        /// the name are doubled so the SQL literal stays intact, e.g. North's becomes 'North''s'.
        /// </summary>
        public static bool SplitFeatureOnName(ILog log, FeatureClass featureClass, string outputPath, string fieldName, string name)
        {
            var result = GeoTools.Select(log, featureClass.GetPath().LocalPath, outputPath, $"\"{fieldName}\" = '{name?.Replace("'", "''")}'");

            return !result.IsFailed;
        }

        /// <summary>
        /// Copies a feature class into another geodatabase at the same relative place. It refuses
        /// when the name already exists in the output or is missing from the input, and creates the
        /// parent feature dataset in the output with the source dataset's spatial reference when
        /// that dataset is absent.
        /// </summary>
        public static bool CopyFeatureToGeodatabase(ILog log, Geodatabase inputDatabase, string inputFeatureclassName, Geodatabase outputDatabase)
        {
            var inputFeatureclass = inputDatabase.OpenIfContains<FeatureClass>(inputFeatureclassName);
            if (outputDatabase.Contains<FeatureClassDefinition>(inputFeatureclassName))
            {
                LogLogic.Instance.Error($"Failed to copy {inputFeatureclassName} to {outputDatabase.GetPath().LocalPath}, featureclass already exists in output database");
                return false;
            }

            if (inputFeatureclass == null)
            {
                LogLogic.Instance.Error($"Failed to copy {inputFeatureclassName} to {outputDatabase.GetPath().LocalPath}, featureclass does not exists");
                return false;
            }

            var featureDataset = inputFeatureclass.GetFeatureDataset();

            string? datasetName = null;
            if (featureDataset != null)
            {
                datasetName = featureDataset.GetName();

                if (!outputDatabase.Contains<FeatureDatasetDefinition>(featureDataset.GetName()))
                {
                    outputDatabase.CreateFeatureDataset(featureDataset.GetName(), featureDataset.GetDefinition().GetSpatialReference());
                }
            }

            // A standalone feature class lands at the output root, e.g. out.gdb\\Roads, while one
            // inside a dataset lands at out.gdb\\Network\\Roads.
            if (datasetName == null)
            {
                return !GeoTools.Copy(log, inputFeatureclass.GetPath().LocalPath, Path.Join(outputDatabase.GetPath().LocalPath, inputFeatureclass.GetName()), false).IsFailed;
            }

            return !GeoTools.Copy(log, inputFeatureclass.GetPath().LocalPath, Path.Join(outputDatabase.GetPath().LocalPath, datasetName, inputFeatureclass.GetName()), false).IsFailed;
        }

        /// <summary>
        /// Merges the input into the target using the Update overlay, which writes to memory,
        /// splits the result into single parts, and then replaces the target's contents with it.
        /// Each failure path deletes whichever memory datasets exist at that point.
        /// </summary>
        public static bool AppendWithUpdate(ILog log, string inputDatasetPath, string targetDatasetPath)
        {
            var datasetName = Path.GetFileNameWithoutExtension(inputDatasetPath);
            var memoryTarget = Path.Join("memory", datasetName + "_update_temp");
            var memorySinglepart = Path.Join("memory", datasetName + "_singlepart_temp");

            var updateResult = GeoTools.Update(log, targetDatasetPath, inputDatasetPath, memoryTarget);
            if (updateResult.IsFailed)
            {
                return false;
            }

            var multiToSingleResult = GeoTools.MultipartToSinglepart(log, memoryTarget, memorySinglepart, false);
            if (multiToSingleResult.IsFailed)
            {
                log.Error("Append with update failed, could not execute multipart to singelpart");
                GeoTools.Delete(log, memoryTarget);
                return false;
            }

            // ReplaceFeatures is called with removeInput true, so on success it already deletes
            // the singlepart memory dataset and only the Update output is left to delete here.
            if (ReplaceFeatures(log, memorySinglepart, targetDatasetPath, true))
            {
                GeoTools.Delete(log, memoryTarget);
                return true;
            }

            log.Error("Append with update failed, could not replace data");
            GeoTools.Delete(log, memoryTarget);
            GeoTools.Delete(log, memorySinglepart);
            return false;
        }

        /// <summary>
        /// Attempts every configured pyramid level even after one fails, and returns false if any
        /// removal failed.
        /// </summary>
        public static bool ClearPyramids(ILog log, string terrianPath)
        {
            var success = true;
            foreach (var level in ProcessingTerms.TerrainPyramidLevels)
            {
                var removePyramidResult = GeoTools.RemovePyramidLevel(log, terrianPath, level);
                if (removePyramidResult.IsFailed)
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Deletes the terrain together with the other feature classes of its feature dataset in
        /// one Delete call, leaving out those named in skipDatasets.
        /// </summary>
        public static void DeleteTerrain(ILog log, string databasePath, string terrainDatasetName, string terrainName, IReadOnlyList<string> skipDatasets)
        {
            using var geodatabase = GeodatabaseHelper.OpenDatabase(databasePath);
            if (geodatabase == null)
            {
                log.Error("Failed to delete terrain, database was not found");
                return;
            }

            var terrainPath = Path.Join(geodatabase.GetPath().LocalPath, terrainDatasetName, terrainName);
            var featureDatasetDefinition = geodatabase.GetDefinition<FeatureDatasetDefinition>(terrainDatasetName);

            var relatedDatasets = geodatabase.GetRelatedDefinitions(featureDatasetDefinition, DefinitionRelationshipType.DatasetInFeatureDataset);
            var path = new List<string> {terrainPath};
            foreach (var dataset in relatedDatasets)
            {
                // When skipDatasets is null every related dataset is skipped, so only the terrain
                // itself is deleted.
                if (dataset.GetName() == terrainName || skipDatasets == null || skipDatasets.Contains(dataset.GetName()))
                {
                    continue;
                }

                using var featureClass = geodatabase.OpenDataset<FeatureClass>(dataset.GetName());
                path.Add(featureClass.GetPath().LocalPath);
            }

            GeoTools.Delete(log, path);
        }

        /// <summary>
        /// Same removal as ClearPyramids, but every result is ignored.
        /// </summary>
        public static void DisconnectPyramidTerrain(ILog log, string terrainPath)
        {
            foreach (var level in ProcessingTerms.TerrainPyramidLevels)
            {
                GeoTools.RemovePyramidLevel(log, terrainPath, level);
            }
        }

        /// <summary>
        /// Creates the default terrain in the dataset, adds the configured pyramid levels, and
        /// links each feature class from TerrainLayerSettings. A failure after the terrain exists
        /// deletes the terrain again, so false leaves no partial terrain behind.
        /// </summary>
        public static bool CreateDefaultTerrain(ILog log, string terrainDatasetPath)
        {
            var result = GeoTools.CreateTerrain(log, terrainDatasetPath, DataProtocol.Elevationmodel.TerrainElevationmodelName, 10, 50000, "WINDOWSIZE", "ZMINMAX");
            if (!result.IsFailed)
            {
                var terrainPath = Path.Join(terrainDatasetPath, DataProtocol.Elevationmodel.TerrainElevationmodelName);

                var addPyramidsResult = GeoTools.AddPyramidLevel(log, terrainPath, ProcessingTerms.TerrainPyramidLevelsParameter);
                if (addPyramidsResult.IsFailed)
                {
                    log.Error("Failed to add pyramid levels, deleting created terrain");
                    GeoTools.Delete(log, terrainPath);
                    return false;
                }

                foreach (var layerSetting in ProcessingTerms.TerrainLayerSettings)
                {
                    // Each setting string is appended after a backslash, so it must hold the
                    // feature class name together with whatever terrain parameters the tool
                    // expects.
                    var layerPath = terrainDatasetPath + "\\" + layerSetting;
                    var addClassResult = GeoTools.AddFeatureClassToTerrain(log, terrainPath, layerPath);
                    if (addClassResult.IsFailed)
                    {
                        log.Error("Failed to add linked feature classes to terrain, deleting created terrain");
                        GeoTools.Delete(log, terrainPath);
                        return false;
                    }
                }

                return true;
            }

            log.Error("Terrian creation failed");
            return false;
        }

        /// <summary>
        /// Locates the events on the routes as a layer, exports only rows whose error field is 'NO
        /// ERROR' to outputPath, and then drops the error field. The temporary layer is removed
        /// from the map whatever the outcome.
        /// </summary>
        public static bool ClipEventTable(ILog log, string eventTablePath, string eventFeaturePath, string outputPath)
        {
            var memoryPath = Path.GetFileName(eventFeaturePath) + "_temp_clean_events";
            // The event properties take the form "<route id field> POINT <measure field>",
            // describing point events located by one measure.
            var routeEventPath = DataProtocol.RouteFeatClsProps.RouteIdFieldName + " POINT " + DataProtocol.RouteFeatClsProps.MeasureFieldName;

            var routeEvenLayerResult = GeoTools.MakeRouteEventLayer(log,
                eventFeaturePath,
                DataProtocol.RouteFeatClsProps.RouteIdFieldName,
                eventTablePath,
                routeEventPath, memoryPath,
                true);

            if (routeEvenLayerResult.IsFailed)
            {
                log.Error("Failed to clean event table, route event layer could not be created");
                return false;
            }

            var exportResult = GeoTools.ExportTable(log, memoryPath, outputPath, true, DataProtocol.RouteFeatClsProps.ErrorFieldName + " = 'NO ERROR'");
            var success = false;
            if (!exportResult.IsFailed)
            {
                log.Info("Event table exported as " + outputPath + ", deleting error field");
                var deleteResult = GeoTools.DeleteField(log, outputPath, DataProtocol.RouteFeatClsProps.ErrorFieldName);
                if (deleteResult.IsFailed)
                {
                    log.Error("Partially failed to clean event table, could not delete error field");
                }

                // A failed error-field deletion is logged but still counts as success, because the
                // cleaned rows were already exported.
                success = true;
            }
            else
            {
                log.Error("Failed to clean event table, could not export table");
            }

            RemoveLayerFromMap(memoryPath);

            return success;
        }

        /// <summary>
        /// Removes only the first map layer whose name equals the file-name part of the argument,
        /// so a full path and a bare layer name match the same layer; with no active map view
        /// nothing happens.
        /// </summary>
        public static void RemoveLayerFromMap(string layer)
        {
            var find = MapView.Active?.Map?.Layers.FirstOrDefault(item => item?.Name == Path.GetFileName(layer));
            if (find != null)
            {
                MapView.Active?.Map?.RemoveLayer(find);
            }
        }

        public static void RemoveTableFromMap(string table)
        {
            // Like RemoveLayerFromMap, this does nothing when no map view is active.
            var find = MapView.Active?.Map?.StandaloneTables.FirstOrDefault(item => item?.Name == Path.GetFileName(table));
            // Only the first matching table is removed.
            if (find != null)
            {
                MapView.Active?.Map?.RemoveStandaloneTable(find);
            }
        }

        /// <summary>
        /// Runs zonal statistics with the MEAN statistic, so each output cell holds the mean raster
        /// value of its zone.
        /// </summary>
        public static bool CopyZonalStatistics(ILog log, string inputZonePath, string zoneField, string rasterDatasetPath, string outputRasterPath)
        {
            var zonalStatsResult = GeoTools.ZonalStatistics(log, inputZonePath, zoneField, rasterDatasetPath, outputRasterPath, "MEAN");

            return !zonalStatsResult.IsFailed;
        }

        /// <summary>
        /// Creates an empty feature class using the reference class as schema template. It goes
        /// into the named feature dataset only when a name is given and the template is itself
        /// inside a dataset; otherwise it is created at the output root even if a name was passed.
        /// </summary>
        public static bool CreateFeatureClassFromTemplate(ILog log, Geodatabase referenceWorkspace, string referenceFeatureClassName, Geodatabase outputWorkspace, string featureClassName,
            string datasetName, string geometryType = "POLYGON")
        {
            var memoryFeatureclass = referenceWorkspace.OpenIfContains<FeatureClass>(referenceFeatureClassName);
            if (memoryFeatureclass == null)
            {
                return false;
            }

            if (datasetName != null && datasetName != string.Empty && memoryFeatureclass.GetFeatureDataset() != null)
            {
                if (outputWorkspace.Contains<FeatureDatasetDefinition>(datasetName))
                {
                    return !GeoTools.CreateFeatureClass(log, Path.Join(outputWorkspace.GetPath().LocalPath, datasetName), featureClassName,
                        memoryFeatureclass.GetPath().LocalPath, geometryType).IsFailed;
                }

                // The missing dataset takes the template's dataset spatial reference, so the new
                // class matches its template's coordinate system.
                outputWorkspace.CreateFeatureDataset(datasetName, memoryFeatureclass.GetFeatureDataset().GetDefinition().GetSpatialReference());

                return !GeoTools.CreateFeatureClass(log, Path.Join(outputWorkspace.GetPath().LocalPath, datasetName), featureClassName, memoryFeatureclass.GetPath().LocalPath, geometryType).IsFailed;
            }

            return !GeoTools.CreateFeatureClass(log, outputWorkspace.GetPath().LocalPath, featureClassName, memoryFeatureclass.GetPath().LocalPath, geometryType).IsFailed;
        }

        /// <summary>
        /// Drapes the input features onto a surface through the Spatial Analyst InterpolateShape
        /// tool, restricting the processing extent when a clipping geometry is given.
        /// </summary>
        public static PythonProcessResult SurfaceInterpolateShape(ILog log, string workspacePath, string inputFeatureclassFullname, string surfaceFullPath, string outputFeatureclassFullname, Geometry? clippingGeometry = null)
        {
            var formula = "LINEAR";
            // The match is case-sensitive on the whole path: any path containing "raster" uses
            // bilinear sampling, every other surface uses linear.
            if (surfaceFullPath.Contains("raster"))
            {
                formula = "BILINEAR";
            }

            // The extent is formatted with invariant culture so coordinates always use a period,
            // e.g. "100.5 200 300.25 400", whatever the system locale.
            var environment = Geoprocessing.MakeEnvironmentArray(
                workspace: workspacePath,
                extent: clippingGeometry == null ? null : FormattableString.Invariant($"{clippingGeometry.Extent.XMin} {clippingGeometry.Extent.YMin} {clippingGeometry.Extent.XMax} {clippingGeometry.Extent.YMax}"),
                overwriteoutput: true
            );
            return GeoTools.RunProcessingTool(log, "sa.InterpolateShape", false, environment, Geoprocessing.MakeValueArray(surfaceFullPath, inputFeatureclassFullname, outputFeatureclassFullname, null, null, formula));
        }

        /// <summary>
        /// On failure the input's geometry is repaired in place and the conversion is tried once
        /// more, and that second attempt decides the result.
        /// </summary>
        public static bool MultipartToSinglepartRepair(ILog log, string inputFeatureclassPath, string outputFeatureclassPath, bool overwrite = false)
        {
            var multipartToSingle = GeoTools.MultipartToSinglepart(log, inputFeatureclassPath, outputFeatureclassPath, true);
            if (multipartToSingle.IsFailed)
            {
                LogLogic.Instance.Warn("Multipart to single of " + inputFeatureclassPath + " failed, trying again with a repair");
                GeoTools.RepairGeometry(log, inputFeatureclassPath);
                return !GeoTools.MultipartToSinglepart(log, inputFeatureclassPath, outputFeatureclassPath, true).IsFailed;
            }

            return true;
        }

        /// <summary>
        /// Builds the route event layer with the geoprocessing tool, adding outputs to the map, and
        /// opens the output by path. Returns null when the tool fails.
        /// </summary>
        public static FeatureClass MakeRouteEventLayer(ILog log, Geodatabase workspace, string routeFcName, Geodatabase eventworkspace, string eventTableName, string outputEventLayer)
        {
            var routeEventLayer = GeoTools.MakeRouteEventLayer(log, Path.Join(workspace.GetPath().LocalPath, routeFcName), DataProtocol.RouteFeatClsProps.RouteIdFieldName,
                Path.Join(workspace.GetPath().LocalPath, eventTableName), DataProtocol.RouteFeatClsProps.RouteIdFieldName + " POINT " + DataProtocol.RouteFeatClsProps.MeasureFieldName,
                outputEventLayer, true);

            // The error field is requested only when DataProtocol.RouteFeatClsProps.AddErrorField
            // is set.
            var parameters = Geoprocessing.MakeValueArray(
                workspace.GetPath().LocalPath + "\\" + routeFcName, 
                DataProtocol.RouteFeatClsProps.RouteIdFieldName,
                eventworkspace.GetPath().LocalPath + "\\" + eventTableName,
                DataProtocol.RouteFeatClsProps.RouteIdFieldName + " POINT " + DataProtocol.RouteFeatClsProps.MeasureFieldName,
                outputEventLayer,
                null, 
                DataProtocol.RouteFeatClsProps.AddErrorField ? "ERROR_FIELD" : "NO_ERROR_FIELD");

            var result = Geoprocessing.ExecuteToolAsync("MakeRouteEventLayer", parameters, null, null, null,
                GPExecuteToolFlags.AddOutputsToMap | GPExecuteToolFlags.RefreshProjectItems);

            // Reading Result blocks the calling thread until the asynchronous tool run completes.
            if (result.Result.IsFailed)
            {
                log.Error("Failed to make route event layer");
                return null;
            }

            return DatasetHelper.OpenFromPath<FeatureClass>(outputEventLayer);
        }

        /// <summary>
        /// Each member has an explicit number, so reordering or inserting members does not change
        /// the value any existing member stands for.
        /// </summary>
        public enum FileType
        {
            Ascii = 0,
            Binary = 1,
            PyLog = 2
        }
    }
}
