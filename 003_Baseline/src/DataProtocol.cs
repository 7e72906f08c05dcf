/*
 * Defines the naming scheme for the baseline geodatabase and its working files: constants and
 * static properties give the feature dataset, feature class, directory and file names that the
 * rest of the program uses to find its data. The static constructor builds the shared
 * RouteProperties first, then one DatasetProperties value per feature class, and each of those
 * picks a default sort field from the route settings based on whether its name ends in "_routes"
 * or "_events". GetDatasetPropertiesByDatasetName maps a bare feature class name back to one of
 * these values. DirectoryNamesType, FileNamesType and ElevationmodelsType hold fixed name tables
 * behind read-only properties. FunctionSetProjection applies a chosen projected coordinate system
 * to the current settings and the template geodatabases.
 */
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.esriSystem;

namespace Baseline
{
    /// <summary>
    /// Static holder, so every value below is built once, in the static constructor, on first use
    /// of any member of the class.
    /// </summary>
    public static class DataProtocol
    {
        #region eigenschappen

        #region feature datasets

        /// <summary>
        /// Feature dataset names inside the geodatabase; DatasetProperties combines one of these
        /// with a feature class name to form a path such as "elevation\terrain_edge_3d_lines".
        /// </summary>
        public const string ElevationFeatureDataset = "elevation";
        public const string LocationsFeatureDataset = "locations";
        public const string MetadataFeatureDataset = "metadata";
        public const string ModelsFeatureDataset = "models";
        public const string MorphologyFeatureDataset = "morphology";
        public const string RoughnessFeatureDataset = "roughness";
        public const string ErasePolygonsFeatureDataset = "erase_polygons";

        #endregion

        #region fields
        public const string CharacteristicsField = "CHARACTERISTICS";
        #endregion

        #region nameext

        /// <summary>
        /// These suffixes are the same text that SetDefaultSortField tests for, but that method
        /// uses its own literals, so changing these constants does not change how sort fields are
        /// chosen.
        /// </summary>
        public const string SuffixEvents = "_events";
        public const string SuffixRoutes = "_routes";
        #endregion

        #region others

        public const string VertexCoordinatesDataset = "vertexCoordinates";
        #endregion

        #region elevation

        /// <summary>
        /// Holds the same text as Elevationmodel.TerrainElevationmodelName, but as a separate
        /// literal; the two do not follow each other if one is changed.
        /// </summary>
        public const string ElevationmodelTerrainName = "elevation_model_terrain";
        public const string WaterLevelTerrainName = "initial_water_level_terrain";

        #endregion

        #region directories

        // map van objecttypes in gdb vs ingerichte directories opslaan
        public static DirectoryNamesType Directories { get; }

        #endregion

        #region files

        /// <summary>
        /// Each table object is created once in the static constructor, and its properties return
        /// fixed strings read from an internal dictionary.
        /// </summary>
        public static FileNamesType Files { get; }

        public static ElevationmodelsType Elevationmodel { get; }

        /// <summary>
        /// Plain list whose contents callers can change, since only the property reference is
        /// read-only.
        /// </summary>
        public static List<string> BodemhoogteTypes { get; }

        /// <summary>
        /// Replace removes every occurrence of "_params.txt", not just a trailing one; with the
        /// current file name "assim_measures_params.txt" the result is "assim_measures".
        /// </summary>
        public static string AssimilateMeasuresParameterListName
        {
            get { return Files.AssimilateMeasuresParametersList.Replace("_params.txt", ""); }
        }

        public static string Bas2FmParametersListName
        {
            get { return Files.Bas2FmParametersList.Replace("_params.txt", ""); }
        }

        public static string Bas2FmInputParametersListName
        {
            // Bas2FmInputParametersList is a literal "netcdf_params.txt" outside the file table,
            // so this gives "netcdf".
            get { return Files.Bas2FmInputParametersList.Replace("_params.txt", ""); }
        }

        public static string InitialWaterLevelListName
        {
            get { return Files.InitialWaterLevelParametersList.Replace("_params.txt", ""); }
        }

        /// <summary>
        /// Strips "_list.txt" instead of "_params.txt": "swan_list.txt" becomes "swan".
        /// </summary>
        public static string SwanListName
        {
            get { return Files.SwanList.Replace("_list.txt", ""); }
        }


        #endregion

        #endregion

        #region object classes

        /// <summary>
        /// DatasetProperties is a struct, so each getter returns a copy; assigning to DatasetName
        /// or SortField on the copy does not change the value stored here.
        /// </summary>
        public static DatasetProperties RoughnessPolygons { get; }
        public static DatasetProperties RoughnessLines { get; }
        public static DatasetProperties RoughnessPoints { get; }

        public static DatasetProperties MeasureBoundary { get; }
        public static DatasetProperties RiverCenterLines { get; }
        public static DatasetProperties RiverBedZones { get; }

        public static DatasetProperties BoundaryTerrain { get; }

        /// <summary>
        /// Route and event pairs: the routes class lives in a feature dataset, while the events
        /// class is created with an empty feature dataset name, so its FullName is the bare table
        /// name.
        /// </summary>
        public static DatasetProperties TerrainJumpsRoutes { get; }
        public static DatasetProperties TerrainJumpsEvents { get; }

        public static DatasetProperties Breaklines { get; }

        public static DatasetProperties WaterbodyPoints { get; }
        public static DatasetProperties LandelevationPoints { get; }

        public static DatasetProperties ChannelPoints { get; }

        public static DatasetProperties WeirsRoutes { get; }
        public static DatasetProperties WeirsEvents { get; }
        /// <summary>
        /// Six attribute field names in a fixed order, with no link to a DatasetProperties value in
        /// this code.
        /// </summary>
        public static List<string> HoogteverschillijnenEventsHeightFieldNames { get; }

        public static DatasetProperties FlowblockingLines { get; }
        public static DatasetProperties FlowblockingPolygons { get; }

        public static DatasetProperties OutputLocationsPoints { get; }
        public static DatasetProperties LateralsPoints { get; }

        public static DatasetProperties StructuresLines { get; }
        public static DatasetProperties CrossSections { get; }

        public static DatasetProperties BridgeRoutes { get; }
        public static DatasetProperties BridgeEvents { get; }

        /// <summary>
        /// Shared route settings; DatasetProperties reads RouteIdFieldName and MeasureFieldName
        /// from here when it builds default sort fields such as "NUMBER;MEASURE".
        /// </summary>
        public static RouteProperties RouteFeatClsProps { get; }
        #endregion

        #region constructors

        /// <summary>
        /// RouteFeatClsProps is assigned first, because the DatasetProperties constructor reads
        /// DataProtocol.RouteFeatClsProps while working out a default sort field.
        /// </summary>
        static DataProtocol()
        {
            // Must be the first assignment: if a DatasetProperties were built before it,
            // RouteIdFieldName would still be null, giving a null sort field for "_routes" names
            // and ";" for "_events" names.
            RouteFeatClsProps = new RouteProperties
                {
                    AddErrorField = true,
                    ErrorFieldName = "LOC_ERROR",
                    AsPointFeature = true,
                    RouteIdFieldName = "NUMBER",
                    IdIsUnique = false,
                    MeasureFieldName = "MEASURE",
                    MeasureUnit = esriUnits.esriUnknownUnits
                };

            // The three table objects do not depend on RouteFeatClsProps, so their position after
            // it only matters for the DatasetProperties values further down.
            Directories = new DirectoryNamesType();
            Files = new FileNamesType();
            Elevationmodel = new ElevationmodelsType();

            BodemhoogteTypes = new List<string> {"bodemhoogtepunten", "waterstandspunten"};

            RoughnessPolygons = new DatasetProperties(RoughnessFeatureDataset, "land_use_polygons");
            RoughnessLines = new DatasetProperties(RoughnessFeatureDataset, "land_use_lines");
            RoughnessPoints = new DatasetProperties(RoughnessFeatureDataset, "land_use_points");

            MeasureBoundary = new DatasetProperties(MetadataFeatureDataset, "measure_contour_polygons");
            RiverCenterLines = new DatasetProperties(ModelsFeatureDataset, "branch_1d_lines");
            RiverBedZones = new DatasetProperties(ModelsFeatureDataset, "section_polygons");

            BoundaryTerrain = new DatasetProperties(ElevationFeatureDataset, "model_area_polygon");

            Breaklines = new DatasetProperties(ElevationFeatureDataset, "terrain_edge_3d_lines");

            WeirsRoutes = new DatasetProperties(ElevationFeatureDataset, "elevated_line_routes");
            // Empty feature dataset name: FullName gives just "elevated_line_events", and
            // SetDefaultSortField yields "NUMBER;MEASURE" because the name ends in "_events".
            WeirsEvents = new DatasetProperties(string.Empty, "elevated_line_events");

            TerrainJumpsRoutes = new DatasetProperties(ElevationFeatureDataset, "terrain_jump_3d_routes");
            TerrainJumpsEvents = new DatasetProperties(string.Empty, "terrain_jump_3d_events");

            // List of attribute field names in a fixed order; callers can change its contents.
            HoogteverschillijnenEventsHeightFieldNames = new List<string>
                {
                    "ELEVATION_LEFT",
                    "ELEVATION_RIGHT",
                    "CREST_WIDTH",
                    "SLOPE_LEFT",
                    "SLOPE_RIGHT",
                    "ROUGHNESS_CODE"
                };

            WaterbodyPoints = new DatasetProperties(ElevationFeatureDataset, "waterbody_bedlevel_points");
            LandelevationPoints = new DatasetProperties(ElevationFeatureDataset, "surfacelevel_points");

            ChannelPoints = new DatasetProperties(ElevationFeatureDataset, "bedlevel_points");

            FlowblockingLines = new DatasetProperties(ModelsFeatureDataset, "flow_blocking_lines");
            FlowblockingPolygons = new DatasetProperties(ModelsFeatureDataset, "flow_blocking_polygons");

            OutputLocationsPoints = new DatasetProperties(LocationsFeatureDataset, "output_location_points");
            LateralsPoints = new DatasetProperties(LocationsFeatureDataset, "source_sink_points");

            StructuresLines = new DatasetProperties(LocationsFeatureDataset, "structure_lines");
            CrossSections = new DatasetProperties(LocationsFeatureDataset, "cross_section_lines");

            BridgeRoutes = new DatasetProperties(LocationsFeatureDataset, "bridge_routes");
            BridgeEvents = new DatasetProperties(string.Empty, "bridge_events");
        }

        #endregion
        #region methodes

        /// <summary>
        /// Returns the stored value whose feature class name matches, ignoring case; each of the 23
        /// DatasetProperties properties above has a case. Only the bare feature class name matches,
        /// so "elevation\bedlevel_points" falls to the default. A null name throws a
        /// NullReferenceException at the ToLower call.
        /// </summary>
        public static DatasetProperties GetDatasetPropertiesByDatasetName(string name)
        {
            // Lowercasing the input is enough for a case-insensitive match, because every case
            // label is lowercase.
            switch (name.ToLower())
            {
                case "bedlevel_points":
                    // Returns a copy of the stored struct, so the caller can change it without
                    // affecting DataProtocol.
                    return ChannelPoints;
                case "elevated_line_routes":
                    return WeirsRoutes;
                case "model_area_polygon":
                    return BoundaryTerrain;
                case "surfacelevel_points":
                    return LandelevationPoints;
                case "terrain_edge_3d_lines":
                    return Breaklines;
                case "terrain_jump_3d_routes":
                    return TerrainJumpsRoutes;
                case "waterbody_bedlevel_points":
                    return WaterbodyPoints;
                case "bridge_routes":
                    return BridgeRoutes;
                case "bridge_events":
                    return BridgeEvents;
                case "cross_section_lines":
                    return CrossSections;
                case "output_location_points":
                    return OutputLocationsPoints;
                case "source_sink_points":
                    return LateralsPoints;
                case "structure_lines":
                    return StructuresLines;
                case "measure_contour_polygons":
                    return MeasureBoundary;
                case "branch_1d_lines":
                    return RiverCenterLines;
                case "flow_blocking_lines":
                    return FlowblockingLines;
                case "flow_blocking_polygons":
                    return FlowblockingPolygons;
                case "section_polygons":
                    return RiverBedZones;
                case "land_use_polygons":
                    return RoughnessPolygons;
                case "land_use_lines":
                    return RoughnessLines;
                case "land_use_points":
                    return RoughnessPoints;
                case "terrain_jump_3d_events":
                    return TerrainJumpsEvents;
                case "elevated_line_events":
                    return WeirsEvents;
                default:
                    // Unknown names get an empty value instead of an exception: FeatureDatasetName
                    // and DatasetName are empty, FullName is empty and SortField is "OBJECTID".
                    return new DatasetProperties(string.Empty, string.Empty);
            }
        }

        #endregion

    }

    #region metadata
    public partial struct DatasetProperties
    {
        /// <summary>
        /// The feature dataset name is fixed at construction, while the feature class name and sort
        /// field can be changed through their setters.
        /// </summary>
        private readonly string _featureDatasetName;
        private string _datasetName;
        private string _sortField;

        /// <summary>
        /// Both names are stored before the sort field is derived from the feature class name, so a
        /// null datasetName throws inside SetDefaultSortField.
        /// </summary>
        public DatasetProperties(string featureDatasetName, string datasetName)
        {
            _featureDatasetName = featureDatasetName;
            _datasetName = datasetName;
            _sortField = string.Empty;

            // Runs every time a value is constructed, so a newly built value always has a sort
            // field, as long as the route settings are already set.
            SetDefaultSortField(_datasetName);
        }

        public string FeatureDatasetName => _featureDatasetName;

        /// <summary>
        /// Renaming re-derives the sort field only when it is null or empty; after the constructor
        /// it is normally set, so a rename keeps the old sort field unless SortField was cleared
        /// first.
        /// </summary>
        public string DatasetName
        {
            get => _datasetName;
            set
            {
                _datasetName = value;
                if(string.IsNullOrEmpty(_sortField))
                    SetDefaultSortField(_datasetName);
            }
        }

        /// <summary>
        /// Joins the two names with a backslash: ("locations", "bridge_routes") gives
        /// "locations\bridge_routes", and ("", "bridge_events") gives "bridge_events".
        /// </summary>
        public string FullName
        {
            get
            {
                return string.IsNullOrEmpty(_featureDatasetName)
                           ? $"{_datasetName}"
                           : $"{_featureDatasetName}\\{_datasetName}";
            }
        }

        /// <summary>
        /// Setting this to null or empty makes the next DatasetName assignment derive a new
        /// default.
        /// </summary>
        public string SortField
        {
            get => _sortField;
            set => _sortField = value;
        }

        /// <summary>
        /// Picks the default sort order from the name's ending, ignoring case: "bridge_routes"
        /// gives "NUMBER", "bridge_events" gives "NUMBER;MEASURE", and any other name, including an
        /// empty one, gives "OBJECTID".
        /// </summary>
        private void SetDefaultSortField(string datasetName)
        {
            // The "_routes" test comes first, so a name ending in "_routes" never reaches the
            // "_events" branch; the two endings cannot both match anyway.
            if (datasetName.ToLower().EndsWith("_routes"))
                SortField = DataProtocol.RouteFeatClsProps.RouteIdFieldName;
            else if (datasetName.ToLower().EndsWith("_events"))
                SortField = $"{DataProtocol.RouteFeatClsProps.RouteIdFieldName};{DataProtocol.RouteFeatClsProps.MeasureFieldName}";
            else
                SortField = "OBJECTID";
        }
    }

    /// <summary>
    /// Plain value holder for route settings; DataProtocol fills one instance in its static
    /// constructor and shares it through RouteFeatClsProps.
    /// </summary>
    public struct RouteProperties
    {
        public string RouteIdFieldName { get; set; }

        public bool IdIsUnique { get; set; }

        public esriUnits MeasureUnit { get; set; }

        public bool AddErrorField { get; set; }

        public string ErrorFieldName { get; set; }

        public bool AsPointFeature { get; set; }

        public string MeasureFieldName { get; set; }
    }

    #endregion
    #region types

    /// <summary>
    /// Maps directory roles to folder names; the property names do not always match the folder text
    /// (Bas2Fm is "dflowfm", Invoer is "geometry").
    /// </summary>
    public class DirectoryNamesType
    {
        /// <summary>
        /// Private enum used only as the dictionary key; the constructor assigns a name to each of
        /// its 16 members, so no getter can raise KeyNotFoundException.
        /// </summary>
        private enum DirectoryName
        {
            Baseline,
            Data,
            Bas2Fm,
            Export,
            Import,
            Invoer,Layers,Lijsten,
            CompareLijsten,
            Logs,
            MetaInfo,
            MergedMeasure,
            Modellen,
            Sobek,
            Source,
            Swan
        };

        private readonly Dictionary<DirectoryName, string> _directoryNames;

        /// <summary>
        /// Using the indexer instead of Add means a repeated key would overwrite the earlier entry
        /// rather than throw.
        /// </summary>
        public DirectoryNamesType()
        {
            _directoryNames = new Dictionary<DirectoryName, string>();

            _directoryNames[DirectoryName.Baseline] = "baseline";
            _directoryNames[DirectoryName.Data] = "data";
            _directoryNames[DirectoryName.Bas2Fm] = "dflowfm";
            _directoryNames[DirectoryName.Export] = "export";
            _directoryNames[DirectoryName.Import] = "import";
            _directoryNames[DirectoryName.Invoer] = "geometry";
            _directoryNames[DirectoryName.Layers] = "layers";
            _directoryNames[DirectoryName.Lijsten] = "lists";
            _directoryNames[DirectoryName.CompareLijsten] = "regressietest";
            _directoryNames[DirectoryName.Logs] = "logs";
            _directoryNames[DirectoryName.MetaInfo] = "metainfo";
            _directoryNames[DirectoryName.MergedMeasure] = "merged_measures";
            _directoryNames[DirectoryName.Modellen] = "models";
            _directoryNames[DirectoryName.Sobek] = "sobek";
            _directoryNames[DirectoryName.Source] = "source";
            _directoryNames[DirectoryName.Swan] = "swan";
        }

        public string Baseline => _directoryNames[DirectoryName.Baseline];

        public string Data => _directoryNames[DirectoryName.Data];

        public string Bas2Fm => _directoryNames[DirectoryName.Bas2Fm];

        public string Export => _directoryNames[DirectoryName.Export];

        public string Import => _directoryNames[DirectoryName.Import];

        public string Invoer => _directoryNames[DirectoryName.Invoer];

        public string Layers => _directoryNames[DirectoryName.Layers];

        public string Lijsten => _directoryNames[DirectoryName.Lijsten];

        public string CompareLijsten => _directoryNames[DirectoryName.CompareLijsten];

        public string Logs => _directoryNames[DirectoryName.Logs];

        public string MetaInfo => _directoryNames[DirectoryName.MetaInfo];

        /// <summary>
        /// Relative path built with Path.Combine, for example "metainfo" and "lists" become
        /// "metainfo\lists" on Windows.
        /// </summary>
        public string MetaInfoLijsten => Path.Combine(_directoryNames[DirectoryName.MetaInfo],
            _directoryNames[DirectoryName.Lijsten]);

        public string MergedMeasure => _directoryNames[DirectoryName.MergedMeasure];

        public string Modellen => _directoryNames[DirectoryName.Modellen];

        public string Sobek => _directoryNames[DirectoryName.Sobek];

        public string Source => _directoryNames[DirectoryName.Source];

        public string Swan => _directoryNames[DirectoryName.Swan];
    }

    /// <summary>
    /// Maps file roles to fixed file names; the constructor assigns all 20 enum members, so every
    /// dictionary lookup below finds its key.
    /// </summary>
    public class FileNamesType
    {
        private enum FileNames
        {
            BaselineGdb,
            BatchFile,
            VariantBatchFile,
            SwanList,
            EraseList,
            RgfList,
            AppendList,
            AssimilateMeasuresParametersList,
            MeasureList,
            ProtocolCheckLogFile,
            ContentCheckLogFile,
            SobekResultsCsvFile,
            SobekSchematizationCsvFile,
            SobekRoughnessFile,
            Sobek3RoughnessFile,
            SobekRoughnessMatrixFile,
            SobekGdbFile,
            SobekAfvoerFile,
            Bas2FmParametersList,
            InitialWaterLevelParametersList
        };

        /// <summary>
        /// Filled only in the constructor and never changed afterwards.
        /// </summary>
        private readonly Dictionary<FileNames, string> _fileNames;

        public FileNamesType()
        {
            _fileNames = new Dictionary<FileNames, string>();

            _fileNames[FileNames.BaselineGdb] = "baseline.gdb";
            _fileNames[FileNames.BatchFile] = "batch_list.txt";
            _fileNames[FileNames.VariantBatchFile] = "variant_list.txt";
            _fileNames[FileNames.SwanList] = "swan_list.txt";
            _fileNames[FileNames.EraseList] = "erase_list.txt";
            _fileNames[FileNames.RgfList] = "rgf_list.txt";
            _fileNames[FileNames.AppendList] = "append_list.txt";
            _fileNames[FileNames.AssimilateMeasuresParametersList] = "assim_measures_params.txt";
            _fileNames[FileNames.MeasureList] = "measure_list.txt";
            _fileNames[FileNames.ProtocolCheckLogFile] = "ProtocolCheck.log";
            _fileNames[FileNames.ContentCheckLogFile] = "ContentCheck.log";
            _fileNames[FileNames.SobekResultsCsvFile] = "weirs.csv";
            _fileNames[FileNames.SobekSchematizationCsvFile] = "schematics.csv";
            _fileNames[FileNames.SobekRoughnessFile] = "deffrc.1";
            _fileNames[FileNames.Sobek3RoughnessFile] = "roughnesses.csv";
            _fileNames[FileNames.SobekRoughnessMatrixFile] = "vmatrix.1";
            _fileNames[FileNames.SobekGdbFile] = "basis.gdb";
            _fileNames[FileNames.SobekAfvoerFile] = "branch_discharge.csv";
            _fileNames[FileNames.Bas2FmParametersList] = "bas2fm_params.txt";
            _fileNames[FileNames.InitialWaterLevelParametersList] = "initialwaterlevel_params.txt";
        }

        public string BaselineGdb => _fileNames[FileNames.BaselineGdb];

        public string BatchFile => _fileNames[FileNames.BatchFile];

        public string VariantBatchFile => _fileNames[FileNames.VariantBatchFile];

        public string SwanList => _fileNames[FileNames.SwanList];

        public string EraseList => _fileNames[FileNames.EraseList];

        public string RgfList => _fileNames[FileNames.RgfList];

        /// <summary>
        /// Reads the AppendList entry ("append_list.txt"), even though the property is named
        /// AddList.
        /// </summary>
        public string AddList => _fileNames[FileNames.AppendList];
        

        public string AssimilateMeasuresParametersList
        {
            get { return _fileNames[FileNames.AssimilateMeasuresParametersList]; }
        }

        public string Bas2FmParametersList
        {
            get { return _fileNames[FileNames.Bas2FmParametersList]; }
        }

        /// <summary>
        /// Not stored in the dictionary; returns the literal directly, and
        /// Bas2FmInputParametersListName depends on its "_params.txt" ending.
        /// </summary>
        public string Bas2FmInputParametersList
        {
            get { return "netcdf_params.txt"; }
        }

        public string InitialWaterLevelParametersList
        {
            get { return _fileNames[FileNames.InitialWaterLevelParametersList]; }
        }

        public string MeasureList => _fileNames[FileNames.MeasureList];

        public string ProtocolCheckLogFile => _fileNames[FileNames.ProtocolCheckLogFile];

        public string ContentCheckLogFile => _fileNames[FileNames.ContentCheckLogFile];

        public string SobekResultsCsvFile => _fileNames[FileNames.SobekResultsCsvFile];

        public string SobekSchematizationCsvFile => _fileNames[FileNames.SobekSchematizationCsvFile];

        public string SobekRoughnessFile => _fileNames[FileNames.SobekRoughnessFile];

        public string Sobek3RoughnessFile => _fileNames[FileNames.Sobek3RoughnessFile];

        public string SobekRoughnessMatrixFile => _fileNames[FileNames.SobekRoughnessMatrixFile];

        public string SobekGdbFile => _fileNames[FileNames.SobekGdbFile];

        public string SobekAfvoerFile => _fileNames[FileNames.SobekAfvoerFile];
    }

    /// <summary>
    /// Names and fixed settings for the terrain elevation model, all set in the constructor and
    /// read-only afterwards.
    /// </summary>
    public class ElevationmodelsType
    {
        /// <summary>
        /// Public enum, unlike the private keys of the other tables; both members are assigned a
        /// name, so None and Terrain always resolve.
        /// </summary>
        public enum Elevationmodels
        {
            None,
            Terrain
        };

        private readonly Dictionary<Elevationmodels, string> _elevationmodels;

        public ElevationmodelsType()
        {
            _elevationmodels = new Dictionary<Elevationmodels, string>();

            _elevationmodels[Elevationmodels.None] = "none";
            _elevationmodels[Elevationmodels.Terrain] = "terrain";
            
            TerrainFeatureDatasetname = "elevation";
            TerrainElevationmodelName = "elevation_model_terrain";
            // One string of four quoted pairs separated by semicolons, each pair holding two
            // numbers separated by a space; it is kept as a single string.
            TerrainWindowSizePyramidLevels = "'160 100001';'80 50001';'40 25001';'20 10001'";
            MaxResolutionWindowSize = 160;
            TerrainAveragePointSpacing = 10.0;
        }

        public string None => _elevationmodels[Elevationmodels.None];

        public string Terrain => _elevationmodels[Elevationmodels.Terrain];

        public string TerrainFeatureDatasetname { get; }

        public string TerrainElevationmodelName { get; }

        public string TerrainWindowSizePyramidLevels { get; }

        public int MaxResolutionWindowSize { get; }

        public double TerrainAveragePointSpacing { get; }
    }

    #endregion
    #region functions

    /// <summary>
    /// Command that applies a projected coordinate system chosen in the user interface to the
    /// current settings and the template geodatabases.
    /// </summary>
    public class FunctionSetProjection : BaselineFunction
    {
        #region constructors

        public FunctionSetProjection()
            : base("Set projection", 1)
        {
        }

        #endregion

        #region methodes

        /// <summary>
        /// Expects an ISpatialReference from the user interface; any other non-null type throws
        /// InvalidCastException at the cast. A null result means nothing was chosen, so the method
        /// returns before any progress is reported.
        /// </summary>
        public void Execute(object uiResult)
        {
            if (null == uiResult)
                return;

            // Post-increment: listeners get the old Progress value, and the counter then moves on
            // by one.
            ProgressUpdate?.Invoke(Progress++);

            // Changes are made to the shared settings object, not to a copy.
            var settings = BaselineSystem.GetInstance().Settings; // huidige settings ophalen
            var projection = (ESRI.ArcGIS.Geometry.ISpatialReference) uiResult;

            // Only projected systems are accepted; a geographic system goes to the else branch and
            // throws.
            if (projection is ESRI.ArcGIS.Geometry.ProjectedCoordinateSystem)
            {
                // wijziging doorvoeren in huidige settings
                settings.Projection = projection.FactoryCode.ToString();

                // variant zetten op leeg als variant werkdir niet in het gekozen coordinaatstelsel staat
                if (settings.ActiveVariantPath != null && !settings.ActiveVariantPath.Trim().Equals(string.Empty) && !GdbWorkspaceHelper.CompareWorkspaceProjection(GdbWorkspaceHelper.OpenBaselineGdb(settings.ActiveVariantPath), projection.FactoryCode))
                {
                    // The active variant path is cleared only when it is non-blank and its
                    // geodatabase has a different projection; the short-circuit in the condition
                    // means OpenBaselineGdb is not called for a null or blank path.
                    // settings.Projection is already changed at this point, so if a later call
                    // throws, the new code stays in the settings.
                    settings.ActiveVariantPath = string.Empty;
                }

                // templates projecteren in baseline directory
                GdbWorkspaceHelper.SetProjectedTemplatesProjection(settings, projection.FactoryCode);
                // Logged only after the templates have been projected; if
                // SetProjectedTemplatesProjection throws, this message is not written.
                Baseline.Log.Info(EnumLogType.ConsoleWindow,
                    $"Template geodatabases projected to new chosen system: {projection.FactoryCode}");
            }

            else
            {
                // The same text goes to the console log and into the exception, so the caller sees
                // the reason either way.
                var logmsg =
                    "Geographic system chosen, this is not valid at this point. For baseline sea we assume the SRID is 4326. The Sea templates should have this system.";
                Baseline.Log.Warn(EnumLogType.ConsoleWindow, logmsg);
                // Throwing here skips the final progress update, so progress stops after the first
                // step.
                throw new BaselineException(logmsg);
            }

            // Second and last progress step, reached only on the projected-system path.
            ProgressUpdate?.Invoke(Progress++);
        }

        #endregion
    }

    #endregion
}
