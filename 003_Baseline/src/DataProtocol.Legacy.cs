/*
 * Supplies the older code's fixed names as an instance object. Three nested classes hold folder
 * names, file names and elevation-model settings. Each dataset of the older geodatabase is paired
 * with its feature dataset, alongside the event-table height fields, the route field names and the
 * list names. Most values are literals returned on every get; the list names are cut from the file
 * names, and some file names and BodemhoogteTypes are read from the static DataProtocol on each
 * access, so they follow it. Each instance builds its nested objects, datasets and lists once,
 * when it is created. The partial DatasetProperties at the end adds the Name alias the older
 * callers read.
 */
using System.Collections.Generic;

namespace Baseline
{
    /// <summary>
    /// The older (Dutch) data protocol that GeoDatabaseHelper.DataProtocol returns: folder, file and
    /// elevation-model names, the datasets of the older baseline.gdb with their feature datasets, the
    /// event height fields and the list names. Written from its callers; the datasets use the same
    /// DatasetProperties as the static DataProtocol (Name is its DatasetName).
    /// </summary>
    public class LegacyDataProtocol
    {
        /// <summary>
        /// The three name groups are created once per instance and never replaced, so a caller may
        /// keep a reference to them.
        /// </summary>
        public LegacyDirectoryNames DirectoryNames { get; } = new LegacyDirectoryNames();
        public LegacyFileNames FileNames { get; } = new LegacyFileNames();
        public LegacyElevationmodels Elevationmodels { get; } = new LegacyElevationmodels();

        // feature datasets of the older baseline.gdb; event tables sit at its root
        private const string Ruwheid = "ruwheid", Topografie = "topografie", Hoogte = "hoogte", Locaties = "locaties";

        /// <summary>
        /// The ruwheid group runs from Ecotopen to Bomen; each value pairs a feature dataset
        /// constant with the dataset's own name, in that order.
        /// </summary>
        public DatasetProperties Ecotopen { get; } = new DatasetProperties(Ruwheid, "ecotopen");
        public DatasetProperties EcotopenRuwheid { get; } = new DatasetProperties(Ruwheid, "ecotopen_ruwheid");
        public DatasetProperties RuwheidVlakken { get; } = new DatasetProperties(Ruwheid, "ruwheid_vlakken");
        public DatasetProperties RuwheidLijnen { get; } = new DatasetProperties(Ruwheid, "ruwheid_lijnen");
        public DatasetProperties RuwheidPunten { get; } = new DatasetProperties(Ruwheid, "ruwheid_punten");
        public DatasetProperties Heggen { get; } = new DatasetProperties(Ruwheid, "heggen");
        public DatasetProperties Lanen { get; } = new DatasetProperties(Ruwheid, "lanen");
        public DatasetProperties Bomen { get; } = new DatasetProperties(Ruwheid, "bomen");
        /// <summary>
        /// The topografie group runs from ZomerBed to RivierKilometerLijnen.
        /// </summary>
        public DatasetProperties ZomerBed { get; } = new DatasetProperties(Topografie, "zomerbed");
        public DatasetProperties Plassen { get; } = new DatasetProperties(Topografie, "plassen");
        public DatasetProperties Secties { get; } = new DatasetProperties(Topografie, "secties");
        public DatasetProperties RivierAssen { get; } = new DatasetProperties(Topografie, "rivierassen");
        public DatasetProperties RivierKilometerPunten { get; } = new DatasetProperties(Topografie, "rivierkilometer_punten");
        public DatasetProperties RivierKilometerLijnen { get; } = new DatasetProperties(Topografie, "rivierkilometer_lijnen");
        /// <summary>
        /// The hoogte group starts with the plain height datasets, up to PlasHoogtes; the route
        /// datasets that follow sit in the same group.
        /// </summary>
        public DatasetProperties HoogwatervrijVlakken { get; } = new DatasetProperties(Hoogte, "hoogwatervrij_vlakken");
        public DatasetProperties HoogwatervrijLijnen { get; } = new DatasetProperties(Hoogte, "hoogwatervrij_lijnen");
        public DatasetProperties ZomerbedHoogtes { get; } = new DatasetProperties(Hoogte, "zomerbed_hoogtes");
        public DatasetProperties WinterbedHoogtes { get; } = new DatasetProperties(Hoogte, "winterbed_hoogtes");
        public DatasetProperties OeverHoogtes { get; } = new DatasetProperties(Hoogte, "oever_hoogtes");
        public DatasetProperties PlasHoogtes { get; } = new DatasetProperties(Hoogte, "plas_hoogtes");
        /// <summary>
        /// From here datasets come in routes and events pairs for one structure kind: the routes go
        /// in Hoogte, and the events get an empty feature dataset, which puts them at the
        /// geodatabase root.
        /// </summary>
        public DatasetProperties KribbenRoutes { get; } = new DatasetProperties(Hoogte, "kribben_routes");
        public DatasetProperties KribbenEvents { get; } = new DatasetProperties(string.Empty, "kribben_events");
        public DatasetProperties KadesRoutes { get; } = new DatasetProperties(Hoogte, "kades_routes");
        public DatasetProperties KadesEvents { get; } = new DatasetProperties(string.Empty, "kades_events");
        public DatasetProperties HoogteverschilLijnenRoutes { get; } = new DatasetProperties(Hoogte, "hoogteverschillijnen_routes");
        public DatasetProperties HoogteverschilLijnenEvents { get; } = new DatasetProperties(string.Empty, "hoogteverschillijnen_events");
        public DatasetProperties BandijkenRoutes { get; } = new DatasetProperties(Hoogte, "bandijken_routes");
        public DatasetProperties BandijkenEvents { get; } = new DatasetProperties(string.Empty, "bandijken_events");
        public DatasetProperties BreuklijnenRoutes { get; } = new DatasetProperties(Hoogte, "breuklijnen_routes");
        public DatasetProperties BreuklijnenEvents { get; } = new DatasetProperties(string.Empty, "breuklijnen_events");
        public DatasetProperties OverlatenRoutes { get; } = new DatasetProperties(Hoogte, "overlaten_routes");
        public DatasetProperties OverlatenEvents { get; } = new DatasetProperties(string.Empty, "overlaten_events");
        /// <summary>
        /// The locaties group closes the dataset list.
        /// </summary>
        public DatasetProperties Uitvoerlocaties { get; } = new DatasetProperties(Locaties, "uitvoerlocaties");
        public DatasetProperties Meetpunten { get; } = new DatasetProperties(Locaties, "meetpunten");
        public DatasetProperties Kunstwerken { get; } = new DatasetProperties(Locaties, "kunstwerken");
        public DatasetProperties BronnenPutten { get; } = new DatasetProperties(Locaties, "bronnen_putten");

        // height fields of the event tables, lower case (compared lower-cased)
        public List<string> KribbenEventsHeightFieldNames { get; } = new List<string> { "kruinhoogte", "linkerhoogte", "rechterhoogte" };
        /// <summary>
        /// Kribben, kades and hoogteverschillijnen events share the same three field names, but
        /// each instance holds separate lists, so changing one list leaves the others as they are.
        /// </summary>
        public List<string> KadesEventsHeightFieldNames { get; } = new List<string> { "kruinhoogte", "linkerhoogte", "rechterhoogte" };
        public List<string> HoogteverschillijnenEventsHeightFieldNames { get; } = new List<string> { "kruinhoogte", "linkerhoogte", "rechterhoogte" };
        /// <summary>
        /// Bandijken events have two height fields, not three.
        /// </summary>
        public List<string> BandijkenEventsHeightFieldNames { get; } = new List<string> { "kruinhoogte", "teenhoogte" };
        /// <summary>
        /// Read from the static DataProtocol on every access, so this protocol lists the same
        /// bed-level types as the newer code.
        /// </summary>
        public List<string> BodemhoogteTypes => DataProtocol.BodemhoogteTypes;

        /// <summary>
        /// The route id, measure and error field names for the height lines; these are upper case,
        /// unlike the lower-case height fields above.
        /// </summary>
        public RouteProperties HoogtelijnenRouteProps { get; } = new RouteProperties { RouteIdFieldName = "NUMMER", MeasureFieldName = "MEASURE", ErrorFieldName = "LOC_ERROR" };

        // a list name is its file name without "_list.txt"
        public string WeirsListName => FileNames.WeirsList.Replace("_list.txt", "");
        /// <summary>
        /// For example "waqua_list.txt" becomes "waqua"; Replace removes every occurrence of the
        /// suffix, which in these file names is only the trailing one.
        /// </summary>
        public string WaquaListName => FileNames.WaquaList.Replace("_list.txt", "");
        public string Delft3DListName => FileNames.Delft3DList.Replace("_list.txt", "");
        /// <summary>
        /// A file name without the suffix would come back unchanged, so each list name depends on
        /// its file name keeping "_list.txt".
        /// </summary>
        public string RoughnessElementsListName => FileNames.RoughnessElementsList.Replace("_list.txt", "");
        public string RgfListName => FileNames.RgfList.Replace("_list.txt", "");
        public string ElevationModelListName => FileNames.ElevationModelList.Replace("_list.txt", "");
        public string EcotopesListName => FileNames.EcotopesList.Replace("_list.txt", "");
        public string AssimilateMeasuresListName => FileNames.AssimilateMeasuresList.Replace("_list.txt", "");

        /// <summary>
        /// All folder names are lower-case literals returned on each get.
        /// </summary>
        public class LegacyDirectoryNames
        {
            public string Archief => "archief";
            public string Baseline => "baseline";
            public string Berekeningen => "berekeningen";
            public string Bodem => "bodem";
            /// <summary>
            /// CompareLijsten is the one member whose folder name differs from its own name: it
            /// returns "regressietest".
            /// </summary>
            public string CompareLijsten => "regressietest";
            public string Data => "data";
            public string Delft3d => "delft3d";
            public string Export => "export";
            public string Import => "import";
            public string Initieel => "initieel";
            public string Invoer => "invoer";
            public string Layers => "layers";
            public string Lijsten => "lijsten";
            public string Locaties => "locaties";
            public string Logs => "logs";
            public string MetaInfo => "metainfo";
            public string Modellen => "modellen";
            public string Overlaten => "overlaten";
            public string Randen => "randen";
            public string Ruwheid => "ruwheid";
            public string Schotjes => "schotjes";
            public string Sobek => "sobek";
            public string Source => "source";
            public string Swan => "swan";
            public string Temp => "temp";
            public string Uitvoer => "uitvoer";
            public string Waqua => "waqua";
        }

        /// <summary>
        /// The list files all end in "_list.txt", which the list names above rely on; BatchFile,
        /// VariantBatchFile, AddList, EraseList, MeasureList and SwanList have no list name.
        /// </summary>
        public class LegacyFileNames
        {
            public string BaselineGDB => "baseline.gdb";
            public string BatchFile => "batch_list.txt";
            public string VariantBatchFile => "variant_list.txt";
            public string AddList => "append_list.txt";
            public string EraseList => "erase_list.txt";
            public string MeasureList => "measure_list.txt";
            public string AssimilateMeasuresList => "assimilatemeasures_list.txt";
            public string SwanList => "swan_list.txt";
            public string WaquaList => "waqua_list.txt";
            public string Delft3DList => "delft3d_list.txt";
            public string RgfList => "rgf_list.txt";
            public string WeirsList => "weirs_list.txt";
            public string EcotopesList => "ecotopes_list.txt";
            public string RoughnessElementsList => "roughnesselements_list.txt";
            public string ElevationModelList => "elevationmodel_list.txt";
            /// <summary>
            /// The protocol check log and the Sobek files are forwarded to DataProtocol.Files, so
            /// they always match the newer names.
            /// </summary>
            public string ProtocolCheckLogFile => DataProtocol.Files.ProtocolCheckLogFile;
            public string SobekResultsCsvFile => DataProtocol.Files.SobekResultsCsvFile;
            public string SobekSchematizationCsvFile => DataProtocol.Files.SobekSchematizationCsvFile;
            public string SobekRoughnessFile => DataProtocol.Files.SobekRoughnessFile;
            public string Sobek3RoughnessFile => DataProtocol.Files.Sobek3RoughnessFile;
            public string SobekRoughnessMatrixFile => DataProtocol.Files.SobekRoughnessMatrixFile;
            public string SobekGdbFile => DataProtocol.Files.SobekGdbFile;
            public string SobekAfvoerFile => DataProtocol.Files.SobekAfvoerFile;
        }

        /// <summary>
        /// Names of the elevation models and the values used to build the terrain.
        /// </summary>
        public class LegacyElevationmodels
        {
            public string None => "none";
            public string Terrain => "terrain";
            /// <summary>
            /// The terrain goes in the same feature dataset as the height datasets: the nested
            /// class reads the enclosing class's private Hoogte constant, which C# allows.
            /// </summary>
            public string TerrainFeatureDatasetname => Hoogte;
            public string BodemHoogteElevationmodelName => "bodemhoogte_terrain";
            public string WaterLevelModelPrefix => "waterstand_";
            public double TerrainAveragePointSpacing => 10.0;
            public string TerrainWindowSizePyramidLevels => "'160 100001';'80 50001';'40 25001';'20 10001'";
            /// <summary>
            /// Equals the window size of the first pyramid level in the string above, 160; keep the
            /// two in step.
            /// </summary>
            public int MaxResolutionWindowSize => 160;
        }
    }

    public partial struct DatasetProperties
    {
        /// <summary>The older protocol's name for DatasetName.</summary>
        public string Name => DatasetName;
    }
}
