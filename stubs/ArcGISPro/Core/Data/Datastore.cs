// Stand-in for ArcGIS.Core.Data (ArcGIS Pro SDK): datastores, definitions and datasets on the
// file-backed store (see FileStore).
using ArcGIS.Core.Data.Raster;
using ArcGIS.Core.Geometry;

namespace ArcGIS.Core.Data
{
    public enum FieldType { SmallInteger, Integer, BigInteger, Single, Double, String, Date, OID, Geometry, Blob, Raster, GUID, GlobalID, XML }

    public enum DefinitionRelationshipType { DatasetInFeatureDataset, DatasetInDataset }

    public enum FileSystemDatastoreType { Shapefile, Raster }

    public class GeodatabaseException : Exception
    {
        public GeodatabaseException(string message) : base(message) { }
    }

    public class FileGeodatabaseConnectionPath
    {
        public FileGeodatabaseConnectionPath(Uri path) { Path = path; }
        public Uri Path { get; }
    }

    public class MemoryConnectionProperties
    {
        public MemoryConnectionProperties(string name = "memory") { Name = name; }
        public string Name { get; }
    }

    public class FileSystemConnectionPath
    {
        public FileSystemConnectionPath(Uri path, FileSystemDatastoreType type) { Path = path; Type = type; }
        public Uri Path { get; }
        public FileSystemDatastoreType Type { get; }
    }

    public abstract class Datastore : IDisposable
    {
        internal Datastore(string folder) { Folder = folder; }
        internal string Folder { get; }
        public Uri GetPath() => new(Folder);
        /// <summary>
        /// Dispose does nothing in this stub, while a datastore in the ArcGIS Pro SDK releases its
        /// connection to the underlying data.
        /// </summary>
        public void Dispose() { }

        public T GetDefinition<T>(string name) where T : Definition =>
            GetDefinitions<T>().FirstOrDefault(d => string.Equals(d.GetName(), name, StringComparison.OrdinalIgnoreCase))
            ?? throw new GeodatabaseException($"The dataset {name} was not found.");

        public IReadOnlyList<T> GetDefinitions<T>() where T : Definition =>
            AllDefinitions().OfType<T>().Where(d => d.GetType() == typeof(T)).ToList();

        internal IEnumerable<Definition> AllDefinitions()
        {
            if (!Directory.Exists(Folder)) yield break;
            foreach (var file in Directory.GetFiles(Folder).Where(FileStore.IsDatasetFile).OrderBy(f => f))
                yield return Definition.FromFile(file, null);
            foreach (var sub in Directory.GetDirectories(Folder).OrderBy(f => f))
            {
                if (sub.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase)) continue;
                yield return new FeatureDatasetDefinition(sub);
                foreach (var file in Directory.GetFiles(sub).Where(FileStore.IsDatasetFile).OrderBy(f => f))
                    yield return Definition.FromFile(file, sub);
            }
        }

        /// <summary>
        /// The relationship type is ignored here, so a feature dataset gives every definition
        /// stored in its folder whatever type is asked, while the SDK returns only the definitions
        /// related by that type.
        /// </summary>
        public IReadOnlyList<Definition> GetRelatedDefinitions(Definition definition, DefinitionRelationshipType type) =>
            definition is FeatureDatasetDefinition fds
                ? AllDefinitions().Where(d => d.FeatureDatasetFolder == fds.FolderPath).ToList()
                : new List<Definition>();

        public T OpenDataset<T>(string name) where T : Dataset
        {
            var definition = AllDefinitions().FirstOrDefault(d => string.Equals(d.GetName(), name, StringComparison.OrdinalIgnoreCase))
                ?? throw new GeodatabaseException($"The dataset {name} was not found.");
            var dataset = Dataset.Open(this, definition);
            return dataset as T ?? throw new InvalidOperationException($"The dataset {name} is not a {typeof(T).Name}.");
        }
    }

    public class Geodatabase : Datastore
    {
        public Geodatabase(FileGeodatabaseConnectionPath path) : base(Check(FileStore.Normalize(path.Path))) { }

        /// <summary>
        /// The connection name is ignored, so every memory geodatabase opens the same per-process
        /// folder, while in the SDK the name picks a separate memory geodatabase.
        /// </summary>
        public Geodatabase(MemoryConnectionProperties properties) : base(FileStore.Normalize("memory")) { }

        private static string Check(string folder)
        {
            if (!Directory.Exists(folder))
                throw new GeodatabaseException($"The geodatabase {folder} was not found.");
            return folder;
        }
    }

    public class FileSystemDatastore : Datastore
    {
        public FileSystemDatastore(FileSystemConnectionPath path) : base(FileStore.Normalize(path.Path)) { }
    }

    public class Definition : IDisposable
    {
        internal Definition(string name, string? file, string? featureDatasetFolder)
        {
            Name = name;
            File = file;
            FeatureDatasetFolder = featureDatasetFolder;
        }

        internal string Name { get; }
        internal string? File { get; }
        internal string? FeatureDatasetFolder { get; }
        internal StoredDataset? Data { get; set; }

        public string GetName() => Name;
        public void Dispose() { }

        internal static Definition FromFile(string file, string? featureDatasetFolder)
        {
            var data = FileStore.Read(file);
            var name = Path.GetFileNameWithoutExtension(file);
            Definition definition = data.Kind switch
            {
                "FeatureClass" => new FeatureClassDefinition(name, file, featureDatasetFolder),
                "RasterDataset" => new RasterDatasetDefinition(name, file, featureDatasetFolder),
                "MosaicDataset" => new MosaicDatasetDefinition(name, file, featureDatasetFolder),
                "Terrain" => new TerrainDefinition(name, file, featureDatasetFolder),
                "Topology" => new Topology.TopologyDefinition(name, file, featureDatasetFolder),
                _ => new TableDefinition(name, file, featureDatasetFolder)
            };
            definition.Data = data;
            return definition;
        }
    }

    public class TableDefinition : Definition
    {
        internal TableDefinition(string name, string? file, string? fds) : base(name, file, fds) { }

        public IReadOnlyList<Field> GetFields() => Data!.Fields.Select(f => new Field(f.Name, f.Type)).ToList();
        public string GetObjectIDField() => Data!.Fields.FirstOrDefault(f => f.Type == FieldType.OID)?.Name ?? "OBJECTID";
        /// <summary>
        /// The alias is always the dataset name here, while the SDK returns the alias stored with
        /// the table, which may differ.
        /// </summary>
        public string GetAliasName() => Name;
        public IReadOnlyList<Index> GetIndexes() =>
            Data!.Indexes.Select(i => new Index(i.Split(':')[0], i.Split(':').Skip(1).Select(f => new Field(f, FieldType.String)).ToList())).ToList();
        public int FindField(string name) => Data!.Fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class FeatureClassDefinition : TableDefinition
    {
        internal FeatureClassDefinition(string name, string? file, string? fds) : base(name, file, fds) { }

        public GeometryType GetShapeType() => Enum.TryParse<GeometryType>(Data!.ShapeType, true, out var t) ? t : GeometryType.Unknown;
        public string GetShapeField() => Data!.Fields.FirstOrDefault(f => f.Type == FieldType.Geometry)?.Name ?? "Shape";
        public SpatialReference GetSpatialReference() => SpatialReferenceBuilder.CreateSpatialReference(Data!.Wkid);
        public bool HasZ() => Data!.HasZ;
    }

    public class FeatureDatasetDefinition : Definition
    {
        internal FeatureDatasetDefinition(string folder) : base(Path.GetFileName(folder), null, null) { FolderPath = folder; }
        internal string FolderPath { get; }
        public SpatialReference GetSpatialReference() => SpatialReferenceBuilder.CreateSpatialReference(FileStore.ReadDatasetWkid(FolderPath));
    }

    public class TerrainDefinition : Definition
    {
        internal TerrainDefinition(string name, string? file, string? fds) : base(name, file, fds) { }
    }

    public class Field
    {
        internal Field(string name, FieldType type) { Name = name; FieldType = type; }
        public string Name { get; }
        /// <summary>
        /// Alias, nullability and length are fixed in this stub. The alias is the name, every field
        /// is nullable, and string fields are 255 long while all others are 0. The SDK reads all
        /// three from the stored field definition.
        /// </summary>
        public string AliasName => Name;
        public FieldType FieldType { get; }
        public bool IsEditable => FieldType != FieldType.OID && FieldType != FieldType.GlobalID;
        public bool IsNullable => true;
        public int Length => FieldType == FieldType.String ? 255 : 0;
    }

    public class Index
    {
        internal Index(string name, IReadOnlyList<Field> fields) { Name = name; Fields = fields; }
        public string Name { get; }
        public IReadOnlyList<Field> GetFields() => Fields;
        private IReadOnlyList<Field> Fields { get; }
        public string GetName() => Name;
    }
}
