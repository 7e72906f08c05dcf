/*
 * Runs system geoprocessing tools as blocking static calls, each returning a PythonProcessResult
 * that the caller must check for IsFailed. Each public method puts its arguments in the tool's
 * positional order, which is not always the method's own parameter order. The private Run
 * overloads turn those values into tool values plus an optional environment and wait for
 * PythonManager's asynchronous run. Where a tool parameter is skipped, a null is passed in its
 * slot so the later arguments keep their positions.
 */
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Logic.Data;
using log4net;

namespace Baseline.Logic.Processing
{
    /// <summary>
    /// The system geoprocessing tools the code uses, each run through PythonManager (which logs the
    /// tool's messages) and waited for. Lists are passed as ';'-separated values. A trailing
    /// "overwrite" flag runs the tool with the overwriteoutput environment set.
    /// </summary>
    public static class GeoTools
    {
        /// <summary>
        /// Turns the overwrite flag into an environment that sets only overwriteoutput, or into no
        /// environment at all. It also converts the mixed values (strings, numbers, enumerables,
        /// spatial references, nulls) into tool values before handing them on.
        /// </summary>
        private static PythonProcessResult Run(ILog log, string tool, bool overwrite, params object?[] values) =>
            Run(log, tool, overwrite ? Geoprocessing.MakeEnvironmentArray(overwriteoutput: true) : null, Geoprocessing.MakeValueArray(values));

        /// <summary>
        /// Blocks the calling thread with GetAwaiter().GetResult() until the tool finishes. The
        /// argument true is passed to ExecuteToolAsync unchanged. When ExecuteToolAsync returns
        /// null, a result without an IGPResult is made instead, and that counts as failed.
        /// </summary>
        private static PythonProcessResult Run(ILog log, string tool, IReadOnlyList<KeyValuePair<string, string>>? environment, IReadOnlyList<string> values) =>
            PythonManager.PythonManager.ExecuteToolAsync(log, tool, values, true, environment).GetAwaiter().GetResult()
            ?? new PythonProcessResult(null);

        /// <summary>
        /// Entry point for tools that have no wrapper here. When overwrite is true, the environment
        /// passed in is thrown away and replaced by the overwriteoutput-only array. A caller that
        /// needs both must add overwriteoutput to its own environment and pass false.
        /// </summary>
        public static PythonProcessResult RunProcessingTool(ILog log, string tool, bool overwrite, IReadOnlyList<KeyValuePair<string, string>>? environment, IReadOnlyList<string> values) =>
            Run(log, tool, overwrite ? Geoprocessing.MakeEnvironmentArray(overwriteoutput: true) : environment, values);

        // 3D Analyst
        public static PythonProcessResult AddFeatureClassToTerrain(ILog log, string terrain, string features) => Run(log, "3d.AddFeatureClassToTerrain", false, terrain, features);
        /// <summary>
        /// The enumerable of entries, such as ProcessingTerms.TerrainLayerSettings, goes in as one
        /// list value, so all feature classes are added in a single tool run.
        /// </summary>
        public static PythonProcessResult AddFeatureClassToTerrain(ILog log, string terrain, IEnumerable<string> features) => Run(log, "3d.AddFeatureClassToTerrain", false, terrain, features);
        /// <summary>
        /// The levels string follows the fixed WINDOWSIZE pyramid type; the caller formats it.
        /// </summary>
        public static PythonProcessResult AddPyramidLevel(ILog log, string terrain, string levels) => Run(log, "3d.AddTerrainPyramidLevel", false, terrain, "WINDOWSIZE", levels);
        /// <summary>
        /// level is an object, so either a number or a string can be passed; it becomes a tool
        /// value like the others.
        /// </summary>
        public static PythonProcessResult RemovePyramidLevel(ILog log, string terrain, object level) => Run(log, "3d.RemoveTerrainPyramidLevel", false, terrain, level);
        public static PythonProcessResult AddZInformation(ILog log, string features, string properties) => Run(log, "3d.AddZInformation", false, features, properties);
        /// <summary>
        /// updateExtent is optional and fills the second slot; null leaves it to the tool.
        /// </summary>
        public static PythonProcessResult BuildTerrain(ILog log, string terrain, string? updateExtent = null) => Run(log, "3d.BuildTerrain", false, terrain, updateExtent);
        /// <summary>
        /// The null fills the slot between the maximum overview size and the pyramid type, so
        /// pyramidType and windowSizeMethod stay in their positions.
        /// </summary>
        public static PythonProcessResult CreateTerrain(ILog log, string featureDataset, string name, double spacing, int maxOverviewSize, string pyramidType, string windowSizeMethod) =>
            Run(log, "3d.CreateTerrain", false, featureDataset, name, spacing, maxOverviewSize, null, pyramidType, windowSizeMethod);
        public static PythonProcessResult DeleteTerrainPoints(ILog log, string terrain, string dataSource, string areaOfInterest) => Run(log, "3d.DeleteTerrainPoints", false, terrain, dataSource, areaOfInterest);
        /// <summary>
        /// overwrite lets the output raster replace an existing one.
        /// </summary>
        public static PythonProcessResult TerrainToRaster(ILog log, string terrain, string output, bool overwrite = false) => Run(log, "3d.TerrainToRaster", overwrite, terrain, output);

        // Data management
        public static PythonProcessResult AddField(ILog log, string table, string field, FieldType type) => Run(log, "management.AddField", false, table, field, FieldTypeName(type));
        /// <summary>
        /// The default NO_TEST appends the inputs without requiring their schema to match the
        /// target's. A null fieldMapping leaves field mapping to the tool.
        /// </summary>
        public static PythonProcessResult Append(ILog log, string inputs, string target, string schemaType = "NO_TEST", string? fieldMapping = null) => Run(log, "management.Append", false, inputs, target, schemaType, fieldMapping);
        /// <summary>
        /// The mosaic dataset and raster type come before the rasters, in the tool's order rather
        /// than this method's.
        /// </summary>
        public static PythonProcessResult AddRasterToMosaicDataset(ILog log, IEnumerable<string> rasters, string mosaicDataset, string rasterType) => Run(log, "management.AddRastersToMosaicDataset", false, mosaicDataset, rasterType, rasters);
        /// <summary>
        /// The expression defaults to Python 3 syntax. codeBlock holds helper code the expression
        /// can call, or null when there is none.
        /// </summary>
        public static PythonProcessResult CalculateField(ILog log, string table, string field, string expression, string expressionType = "PYTHON3", string? codeBlock = null) =>
            Run(log, "management.CalculateField", false, table, field, expression, expressionType, codeBlock);
        public static PythonProcessResult Compact(ILog log, string workspace) => Run(log, "management.Compact", false, workspace);
        /// <summary>
        /// Unlike most wrappers here, overwrite defaults to true, so an existing output is replaced
        /// unless the caller passes false.
        /// </summary>
        public static PythonProcessResult Copy(ILog log, string input, string output, bool overwrite = true) => Run(log, "management.Copy", overwrite, input, output);
        public static PythonProcessResult CopyFeatures(ILog log, string input, string output, bool overwrite = false) => Run(log, "management.CopyFeatures", overwrite, input, output);
        /// <summary>
        /// The template goes after geometryType, in the tool's order. The two nulls skip the M and
        /// Z settings so that spatialReference lands in its own slot.
        /// </summary>
        public static PythonProcessResult CreateFeatureClass(ILog log, string workspace, string name, string template, string geometryType, SpatialReference? spatialReference = null) =>
            Run(log, "management.CreateFeatureclass", false, workspace, name, geometryType, template, null, null, spatialReference);
        public static PythonProcessResult CreateMosaicDataset(ILog log, string workspace, string name) => Run(log, "management.CreateMosaicDataset", false, workspace, name);
        public static PythonProcessResult DefineProjection(ILog log, string dataset, SpatialReference spatialReference) => Run(log, "management.DefineProjection", false, dataset, spatialReference);
        public static PythonProcessResult Delete(ILog log, string dataset) => Run(log, "management.Delete", false, dataset);
        /// <summary>
        /// Deletes all the given datasets in one tool run, passed as a single list value.
        /// </summary>
        public static PythonProcessResult Delete(ILog log, IEnumerable<string> datasets) => Run(log, "management.Delete", false, datasets);
        public static PythonProcessResult DeleteField(ILog log, string table, string field) => Run(log, "management.DeleteField", false, table, field);
        public static PythonProcessResult DeleteRows(ILog log, string table) => Run(log, "management.DeleteRows", false, table);
        /// <summary>
        /// Always dissolves into multipart features. dissolveField and statisticsFields may be null
        /// to leave them to the tool.
        /// </summary>
        public static PythonProcessResult Dissolve(ILog log, string input, string output, string? dissolveField = null, string? statisticsFields = null, bool overwrite = false) =>
            Run(log, "management.Dissolve", overwrite, input, output, dissolveField, statisticsFields, "MULTI_PART");
        public static PythonProcessResult Merge(ILog log, IEnumerable<string> inputs, string output) => Run(log, "management.Merge", false, inputs, output);
        public static PythonProcessResult Mosaic(ILog log, IEnumerable<string> inputs, string target) => Run(log, "management.Mosaic", false, inputs, target);
        public static PythonProcessResult MultipartToSinglepart(ILog log, string input, string output, bool overwrite = false) => Run(log, "management.MultipartToSinglepart", overwrite, input, output);
        public static PythonProcessResult PolygonToPolyline(ILog log, string input, string output) => Run(log, "management.PolygonToLine", false, input, output);
        /// <summary>
        /// Always runs with overwrite on; transformation may be null.
        /// </summary>
        public static PythonProcessResult ProjectOverride(ILog log, string input, string output, SpatialReference spatialReference, string? transformation) => Run(log, "management.Project", true, input, output, spatialReference, transformation);
        /// <summary>
        /// Resampling comes before transformation here, with a null for the cell size between them,
        /// which is not the method's parameter order.
        /// </summary>
        public static PythonProcessResult ProjectRaster(ILog log, string input, string output, SpatialReference spatialReference, string? transformation, string? resampling) => Run(log, "management.ProjectRaster", false, input, output, spatialReference, resampling, null, transformation);
        /// <summary>
        /// clippingGeometry chooses ClippingGeometry, which clips to the template's shapes, or
        /// NONE, which clips to the rectangle. noData may be null. The output is always
        /// overwritten.
        /// </summary>
        public static PythonProcessResult ClipRaster(ILog log, string input, string? rectangle, string output, string template, bool clippingGeometry, int? noData) =>
            Run(log, "management.Clip", true, input, rectangle, output, template, noData, clippingGeometry ? "ClippingGeometry" : "NONE");
        /// <summary>
        /// Uses AlterField and sets only the new name.
        /// </summary>
        public static PythonProcessResult RenameField(ILog log, string table, string field, string newName) => Run(log, "management.AlterField", false, table, field, newName);
        public static PythonProcessResult RepairGeometry(ILog log, string features) => Run(log, "management.RepairGeometry", false, features);

        // Analysis, conversion, editing, linear referencing, Spatial Analyst
        public static PythonProcessResult Buffer(ILog log, string input, string output, string distance, bool overwrite = false) => Run(log, "analysis.Buffer", overwrite, input, output, distance);
        public static PythonProcessResult Clip(ILog log, string input, string clipFeatures, string output, string? tolerance = null, bool overwrite = false) => Run(log, "analysis.Clip", overwrite, input, clipFeatures, output, tolerance);
        /// <summary>
        /// Erase, Intersect, Select and Update always run with overwrite on, so an existing output
        /// is replaced without asking.
        /// </summary>
        public static PythonProcessResult Erase(ILog log, string input, string eraseFeatures, string output) => Run(log, "analysis.Erase", true, input, eraseFeatures, output);
        public static PythonProcessResult Intersect(ILog log, IEnumerable<string> inputs, string output) => Run(log, "analysis.Intersect", true, inputs, output);
        public static PythonProcessResult Select(ILog log, string input, string output, string? where) => Run(log, "analysis.Select", true, input, output, where);
        public static PythonProcessResult Update(ILog log, string input, string updateFeatures, string output) => Run(log, "analysis.Update", true, input, updateFeatures, output);
        /// <summary>
        /// where filters the exported features; null exports them all.
        /// </summary>
        public static PythonProcessResult ExportFeatures(ILog log, string input, string output, bool overwrite = false, string? where = null) => Run(log, "conversion.ExportFeatures", overwrite, input, output, where);
        public static PythonProcessResult ExportTable(ILog log, string input, string output, bool overwrite, string? where) => Run(log, "conversion.ExportTable", overwrite, input, output, where);
        public static PythonProcessResult RasterToPoints(ILog log, string raster, string output) => Run(log, "conversion.RasterToPoint", false, raster, output);
        /// <summary>
        /// Edits the input features in place. A null tolerance leaves the choice to the tool.
        /// </summary>
        public static PythonProcessResult Generalize(ILog log, string features, double? tolerance = null) => Run(log, "edit.Generalize", false, features, tolerance);
        /// <summary>
        /// The null skips the offset field so that the error-field choice reaches its slot.
        /// errorField picks ERROR_FIELD or NO_ERROR_FIELD, and the output layer is always
        /// overwritten.
        /// </summary>
        public static PythonProcessResult MakeRouteEventLayer(ILog log, string routes, string routeIdField, string eventTable, string eventProperties, string outLayer, bool errorField) =>
            Run(log, "lr.MakeRouteEventLayer", true, routes, routeIdField, eventTable, eventProperties, outLayer, null, errorField ? "ERROR_FIELD" : "NO_ERROR_FIELD");
        /// <summary>
        /// Always overwrites the output. statistic is passed straight through as the tool's
        /// statistics type name.
        /// </summary>
        public static PythonProcessResult ZonalStatistics(ILog log, string zones, string zoneField, string raster, string output, string statistic) => Run(log, "sa.ZonalStatistics", true, zones, zoneField, raster, output, statistic);

        /// <summary>
        /// Maps a field type to the tool's type keyword, for example FieldType.Integer to LONG. Any
        /// type not listed falls back to TEXT, so AddField with an unmapped type creates a text
        /// field.
        /// </summary>
        private static string FieldTypeName(FieldType type) => type switch
        {
            FieldType.SmallInteger => "SHORT",
            FieldType.Integer => "LONG",
            FieldType.BigInteger => "BIGINTEGER",
            FieldType.Single => "FLOAT",
            FieldType.Double => "DOUBLE",
            FieldType.Date => "DATE",
            _ => "TEXT"
        };
    }
}
