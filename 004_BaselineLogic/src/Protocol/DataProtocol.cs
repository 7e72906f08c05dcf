/*
 * Names every geodatabase feature dataset and dataset the tools read or write, and pairs each
 * dataset name with the feature dataset that holds it in a DatasetProperties value.
 * DatasetProperties builds the path used to open a dataset. It also picks a default sort order
 * from the name's suffix, reading the route ID and measure field names from
 * DataProtocol.RouteFeatClsProps. GetDatasetPropertiesByDatasetName maps a plain dataset name back
 * to its static entry. DatasetProperties is a struct, so each read of a static entry hands out a
 * copy, and a caller that changes DatasetName or SortField on that copy leaves the shared entry as
 * it was.
 */
using System.Collections.Generic;
using ArcGIS.Core.CIM;
using Baseline.Logic.PythonTools;

namespace Baseline.Logic.Protocol
{
    public static class DataProtocol
    {
        #region Types

        /// <summary>
        /// Each of these three is a single shared instance, created once with the class. The
        /// list-name properties below take their values from Files.
        /// </summary>
        public static DirectoryNamesType Directories { get; } = new DirectoryNamesType();
        public static FileNameTypes Files { get; } = new FileNameTypes();
        public static ElevationModelTypes Elevationmodel { get; } = new ElevationModelTypes();

        /// <summary>
        /// The same list object is returned on every read, so an item one caller adds or removes is
        /// seen by every other caller.
        /// </summary>
        public static List<string> BodemhoogteTypes { get; } = new List<string> {"bodemhoogtepunten", "waterstandspunten"};

        // Dataset names

        public const string ElevationFeatureDataset = "elevation",
            LocationsFeatureDataset = "locations",
            MetadataFeatureDataset = "metadata",
            ModelsFeatureDataset = "models",
            MorphologyFeatureDataset = "morphology",
            RoughnessFeatureDataset = "roughness";

        public const string ErasePolygonsFeatureDataset = "erase_polygons";

        public const string CharacteristicsField = "CHARACTERISTICS";

        /// <summary>
        /// Same text as the suffixes DatasetProperties.SetDefaultSortField tests for, though that
        /// method uses its own literals rather than these constants.
        /// </summary>
        public const string SuffixEvents = "_events",
            SuffixRoutes = "_routes";

        public const string VertexCoordinatesDataset = "vertexCoordinates";

        /// <summary>
        /// Strips "_params.txt" from the parameter file name to get the list name, so
        /// "abc_params.txt" gives "abc". Replace removes every occurrence of that text, not only a
        /// trailing one, and the value is worked out again on each read.
        /// </summary>
        public static string AssimilateMeasuresParameterListName => Files.AssimilateMeasuresParametersList.Replace("_params.txt", "");

        public static string Bas2FmParametersListName => Files.Bas2FmParametersList.Replace("_params.txt", "");
        public static string Bas2FmInputParametersListName => Files.Bas2FmInputParametersList.Replace("_params.txt", "");

        public static string InitialWaterLevelListName => Files.InitialWaterLevelParametersList.Replace("_params.txt", "");

        /// <summary>
        /// Same derivation as the parameter lists above, but "_list.txt" is stripped instead.
        /// </summary>
        public static string SwanListName => Files.SwanList.Replace("_list.txt", "");

        /// <summary>
        /// Each entry below pairs a feature dataset with a dataset, and its sort field is set at
        /// creation from the dataset name. Here it is "OBJECTID", since the name has neither
        /// suffix.
        /// </summary>
        public static DatasetProperties RoughnessPolygons { get; } =
            new DatasetProperties(DataProtocol.RoughnessFeatureDataset, "land_use_polygons");

        public static DatasetProperties RoughnessLines { get; } =
            new DatasetProperties(DataProtocol.RoughnessFeatureDataset, "land_use_lines");

        public static DatasetProperties RoughnessPoints { get; } =
            new DatasetProperties(DataProtocol.RoughnessFeatureDataset, "land_use_points");

        public static DatasetProperties MeasureBoundary { get; } =
            new DatasetProperties(DataProtocol.MetadataFeatureDataset, "measure_contour_polygons");

        public static DatasetProperties RiverCenterLines { get; } =
            new DatasetProperties(DataProtocol.ModelsFeatureDataset, "branch_1d_lines");

        public static DatasetProperties RiverBedZones { get; } =
            new DatasetProperties(DataProtocol.ModelsFeatureDataset, "section_polygons");

        public static DatasetProperties BoundaryTerrain { get; } =
            new DatasetProperties(DataProtocol.ElevationFeatureDataset, "model_area_polygon");

        public static DatasetProperties Breaklines { get; } =
            new DatasetProperties(DataProtocol.ElevationFeatureDataset, "terrain_edge_3d_lines");

        public const string ElevationModelTerrainName = "elevation_model_terrain";
        public const string ElevationModelRasterName = "elevation_raster";
        public const string WaterLevelTerrainName = "initial_water_level_terrain";

        /// <summary>
        /// A "_routes" name, so the sort field is the route ID field "NUMBER", and FullName is
        /// "elevation\elevated_line_routes".
        /// </summary>
        public static DatasetProperties WeirsRoutes { get; } =
            new DatasetProperties(DataProtocol.ElevationFeatureDataset, "elevated_line_routes");

        /// <summary>
        /// Event tables have an empty feature dataset, so FullName is just "elevated_line_events".
        /// The "_events" suffix gives the sort field "NUMBER;MEASURE".
        /// </summary>
        public static DatasetProperties WeirsEvents { get; } =
            new DatasetProperties("", "elevated_line_events");

        public static DatasetProperties TerrainJumpsRoutes { get; } =
            new DatasetProperties(DataProtocol.ElevationFeatureDataset, "terrain_jump_3d_routes");

        public static DatasetProperties TerrainJumpsEvents { get; } =
            new DatasetProperties("", "terrain_jump_3d_events");

        /// <summary>
        /// Six field names in a fixed order, held in one list object that every reader shares.
        /// </summary>
        public static List<string> HoogteverschillijnenEventsHeightFieldNames { get; } =
            new List<string> {
                "ELEVATION_LEFT",
                "ELEVATION_RIGHT",
                "CREST_WIDTH",
                "SLOPE_LEFT",
                "SLOPE_RIGHT",
                "ROUGHNESS_CODE"
            };

        public static DatasetProperties WaterbodyPoints { get; } =
            new DatasetProperties(DataProtocol.ElevationFeatureDataset, "waterbody_bedlevel_points");

        public static DatasetProperties LandelevationPoints { get; } =
            new DatasetProperties(DataProtocol.ElevationFeatureDataset, "surfacelevel_points");

        public static DatasetProperties ChannelPoints { get; } =
            new DatasetProperties(DataProtocol.ElevationFeatureDataset, "bedlevel_points");

        public static DatasetProperties FlowblockingLines { get; } =
            new DatasetProperties(DataProtocol.ModelsFeatureDataset, "flow_blocking_lines");

        public static DatasetProperties FlowblockingPolygons { get; } =
            new DatasetProperties(DataProtocol.ModelsFeatureDataset, "flow_blocking_polygons");

        public static DatasetProperties OutputLocationsPoints { get; } =
            new DatasetProperties(DataProtocol.LocationsFeatureDataset, "output_location_points");

        public static DatasetProperties LateralsPoints { get; } =
            new DatasetProperties(DataProtocol.LocationsFeatureDataset, "source_sink_points");

        public static DatasetProperties StructuresLines { get; } =
            new DatasetProperties(DataProtocol.LocationsFeatureDataset, "structure_lines");

        public static DatasetProperties CrossSections { get; } =
            new DatasetProperties(DataProtocol.LocationsFeatureDataset, "cross_section_lines");

        public static DatasetProperties BridgeRoutes { get; } =
            new DatasetProperties(DataProtocol.LocationsFeatureDataset, "bridge_routes");

        public static DatasetProperties BridgeEvents { get; } =
            new DatasetProperties("", "bridge_events");

        /// <summary>
        /// Reuses WaterLevelTerrainName, so this dataset's name stays in step with that constant.
        /// FullName is "models\initial_water_level_terrain".
        /// </summary>
        public static DatasetProperties InitialWaterLevel { get; } =
            new DatasetProperties(ModelsFeatureDataset, WaterLevelTerrainName);

        /// <summary>
        /// Four input datasets in the models feature dataset, all sorted by OBJECTID.
        /// GetDatasetPropertiesByDatasetName matches neither these nor InitialWaterLevel.
        /// </summary>
        public static List<DatasetProperties> InitialWaterLevelInput { get; } =
            new List<DatasetProperties>()
            {
                new DatasetProperties(ModelsFeatureDataset, "initial_water_level_input1"),
                new DatasetProperties(ModelsFeatureDataset, "initial_water_level_input2"),
                new DatasetProperties(ModelsFeatureDataset, "initial_water_level_input3"),
                new DatasetProperties(ModelsFeatureDataset, "initial_water_level_input4")
            };

        /// <summary>
        /// Shared route settings. Their route ID and measure field names also supply the default
        /// sort fields of DatasetProperties, so they are made on each read rather than by an
        /// initializer that the datasets above would run ahead of.
        /// </summary>
        public static RouteProperties RouteFeatClsProps =>
            new RouteProperties {
                AddErrorField = true,
                ErrorFieldName = "LOC_ERROR",
                AsPointFeature = true,
                RouteIdFieldName = "NUMBER",
                IdIsUnique = false,
                MeasureFieldName = "MEASURE",
                MeasureUnit = esriUnits.esriUnknownUnits
            };
        #endregion

        /// <summary>
        /// Lookup is case-insensitive. An unknown name gives empty properties sorted by OBJECTID
        /// rather than an exception.
        /// </summary>
        public static DatasetProperties GetDatasetPropertiesByDatasetName(string name)
        {
            // name must not be null, since ToLower is called on it. Lowercasing lets
            // "Bridge_Routes" match "bridge_routes", and each case returns a copy of the static
            // entry.
            switch (name.ToLower())
            {
                case "bedlevel_points": return ChannelPoints;
                case "elevated_line_routes": return WeirsRoutes;
                case "model_area_polygon": return BoundaryTerrain;
                case "surfacelevel_points": return LandelevationPoints;
                case "terrain_edge_3d_lines": return Breaklines;
                case "terrain_jump_3d_routes": return TerrainJumpsRoutes;
                case "waterbody_bedlevel_points": return WaterbodyPoints;
                case "bridge_routes": return BridgeRoutes;
                case "bridge_events": return BridgeEvents;
                case "cross_section_lines": return CrossSections;
                case "output_location_points": return OutputLocationsPoints;
                case "source_sink_points": return LateralsPoints;
                case "structure_lines": return StructuresLines;
                case "measure_contour_polygons": return MeasureBoundary;
                case "branch_1d_lines": return RiverCenterLines;
                case "flow_blocking_lines": return FlowblockingLines;
                case "flow_blocking_polygons": return FlowblockingPolygons;
                case "section_polygons": return RiverBedZones;
                case "land_use_polygons": return RoughnessPolygons;
                case "land_use_lines": return RoughnessLines;
                case "land_use_points": return RoughnessPoints;
                case "terrain_jump_3d_events": return TerrainJumpsEvents;
                case "elevated_line_events": return WeirsEvents;
                // Empty feature dataset and dataset names give an empty FullName, and
                // SetDefaultSortField falls through to "OBJECTID".
                default: return new DatasetProperties("", "");
            }
        }
    }
    /// <summary>
    /// Identifies one dataset by its feature dataset and dataset name, and carries the field list
    /// used to sort its rows. A default-constructed value leaves all three fields null, and
    /// FullName then returns an empty string.
    /// </summary>
    public struct DatasetProperties
    {
        private readonly string _featureDatasetName;
        private string _datasetName;
        /// <summary>
        /// Holds one field name or several joined by ";", as SetDefaultSortField builds for event
        /// tables.
        /// </summary>
        private string _sortField;

        public DatasetProperties(string featureDatasetName, string datasetName)
        {
            _featureDatasetName = featureDatasetName;
            _datasetName = datasetName;
            // A struct must assign every field before it can call its own methods, so the empty
            // placeholder is set before SetDefaultSortField replaces it.
            _sortField = string.Empty;
            SetDefaultSortField(_datasetName);
        }

        public readonly string FeatureDatasetName => _featureDatasetName;

        public string DatasetName
        {
            readonly get => _datasetName;
            set 
            {
                _datasetName = value;
                // The sort field is worked out again only when it is null or empty. After
                // construction that happens only if a caller cleared it, so otherwise a renamed
                // dataset keeps its earlier sort field. Example: set SortField to "" and then
                // DatasetName to "x_routes", and SortField becomes "NUMBER".
                if (string.IsNullOrEmpty(SortField)) {
                    SetDefaultSortField(_datasetName);
                }
            } 
        }

        /// <summary>
        /// Joins the two names with a backslash, so "locations" and "bridge_routes" give
        /// "locations\bridge_routes". Without a feature dataset, only the dataset name is returned.
        /// </summary>
        public readonly string FullName =>
            string.IsNullOrEmpty(FeatureDatasetName)
                ? _datasetName ?? ""
                : FeatureDatasetName + "\\" + _datasetName;

        public string SortField
        {
            readonly get => _sortField;
            set => _sortField = value;
        }

        private void SetDefaultSortField(string datasetName)
        {
            // The suffix test ignores case, and "_routes" is tested first. A name such as
            // "weir_events" gets "NUMBER;MEASURE", and "model_area_polygon" gets "OBJECTID".
            if (datasetName.ToLower().EndsWith("_routes"))
            {
                SortField = DataProtocol.RouteFeatClsProps.RouteIdFieldName;
            }
            else if (datasetName.ToLower().EndsWith("_events"))
            {
                SortField = DataProtocol.RouteFeatClsProps.RouteIdFieldName + ";" + DataProtocol.RouteFeatClsProps.MeasureFieldName;
            }
            else
            {
                SortField = "OBJECTID";
            }
        }
    }
}
