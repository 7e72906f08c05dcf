// Stand-in for ArcGIS.Core.Data.DDL (ArcGIS Pro SDK): schema edits on the file-backed store.
using ArcGIS.Core.Geometry;

namespace ArcGIS.Core.Data.DDL
{
    public abstract class Description
    {
        public string Name { get; protected set; } = "";
    }

    public class FieldDescription : Description
    {
        public FieldDescription(string name, FieldType fieldType) { Name = name; FieldType = fieldType; }
        public FieldType FieldType { get; }
        public int Length { get; set; }
        public static FieldDescription CreateObjectIDField() => new("OBJECTID", FieldType.OID);
        public static FieldDescription CreateStringField(string name, int length) => new(name, FieldType.String) { Length = length };
    }

    public class ShapeDescription
    {
        public ShapeDescription(GeometryType geometryType, SpatialReference spatialReference)
        {
            GeometryType = geometryType;
            SpatialReference = spatialReference;
        }
        public GeometryType GeometryType { get; }
        public SpatialReference SpatialReference { get; }
        public bool HasZ { get; set; }
    }

    public class TableDescription : Description
    {
        public TableDescription(TableDefinition definition) { Name = definition.GetName(); Definition = definition; }
        protected TableDescription(string name) { Name = name; }
        internal TableDefinition? Definition { get; }
        public IReadOnlyList<FieldDescription> FieldDescriptions { get; protected set; } = new List<FieldDescription>();
    }

    public class FeatureClassDescription : TableDescription
    {
        public FeatureClassDescription(FeatureClassDefinition definition) : base(definition)
        {
            FieldDescriptions = definition.GetFields().Select(f => new FieldDescription(f.Name, f.FieldType)).ToList();
        }

        public FeatureClassDescription(string name, IEnumerable<FieldDescription> fields, ShapeDescription shape) : base(name)
        {
            FieldDescriptions = fields.ToList();
            Shape = shape;
        }

        internal ShapeDescription? Shape { get; }
    }

    public class FeatureDatasetDescription : Description
    {
        public FeatureDatasetDescription(string name, SpatialReference spatialReference) { Name = name; SpatialReference = spatialReference; }
        public SpatialReference SpatialReference { get; }
    }

    public class AttributeIndexDescription : Description
    {
        public AttributeIndexDescription(string name, TableDescription table, IReadOnlyList<string> fields) { Name = name; Table = table; Fields = fields; }
        public TableDescription Table { get; }
        public IReadOnlyList<string> Fields { get; }
    }

    /// <summary>Collects schema edits and applies them on Build.</summary>
    public class SchemaBuilder
    {
        private readonly Geodatabase _geodatabase;
        private readonly List<Action> _edits = new();

        public SchemaBuilder(Geodatabase geodatabase) { _geodatabase = geodatabase; }

        public IReadOnlyList<string> ErrorMessages { get; private set; } = new List<string>();

        /// <summary>
        /// Here a new geodatabase is only an empty folder, while Pro writes a file geodatabase with
        /// its system tables.
        /// </summary>
        public static Geodatabase CreateGeodatabase(FileGeodatabaseConnectionPath path)
        {
            var folder = FileStore.Normalize(path.Path);
            if (Directory.Exists(folder)) throw new GeodatabaseException($"The geodatabase {folder} already exists.");
            Directory.CreateDirectory(folder);
            return new Geodatabase(path);
        }

        public void Create(FeatureDatasetDescription description) =>
            _edits.Add(() => FileStore.WriteDatasetInfo(Path.Combine(_geodatabase.Folder, description.Name), description.SpatialReference.Wkid));

        public void Create(FeatureClassDescription description) => Create(null, description);

        /// <summary>Creates the feature class in the given feature dataset (at the root when null).</summary>
        public void Create(FeatureDatasetDescription? featureDataset, FeatureClassDescription description) => _edits.Add(() =>
        {
            var folder = featureDataset == null ? _geodatabase.Folder : Path.Combine(_geodatabase.Folder, featureDataset.Name);
            var file = Path.Combine(folder, description.Name + FileStore.Extension);
            if (File.Exists(file)) throw new GeodatabaseException($"{description.Name} already exists.");
            var data = new StoredDataset
            {
                Kind = "FeatureClass",
                ShapeType = description.Shape?.GeometryType.ToString(),
                HasZ = description.Shape?.HasZ ?? false,
                Wkid = description.Shape?.SpatialReference?.Wkid ?? 0,
                Fields = description.FieldDescriptions.Select(f => new StoredField { Name = f.Name, Type = f.FieldType }).ToList()
            };
            data.Fields.Add(new StoredField { Name = "Shape", Type = FieldType.Geometry });
            FileStore.Write(file, data);
        });

        public void Create(AttributeIndexDescription description) => _edits.Add(() =>
        {
            var file = Table(description.Table.Name);
            var data = FileStore.Read(file);
            // The index is only recorded as text, its name followed by its fields, in the table's
            // file, and no query here uses it; Pro builds a real attribute index.
            data.Indexes.Add(string.Join(":", new[] { description.Name }.Concat(description.Fields)));
            FileStore.Write(file, data);
        });

        public void Delete(TableDescription description) => _edits.Add(() => File.Delete(Table(description.Name)));

        public void Rename(TableDescription description, string newName) => _edits.Add(() =>
        {
            var file = Table(description.Name);
            File.Move(file, Path.Combine(Path.GetDirectoryName(file)!, newName + FileStore.Extension));
        });

        private string Table(string name) =>
            FileStore.FindInWorkspace(_geodatabase.Folder, name) ?? throw new GeodatabaseException($"{name} not found.");

        public bool Build()
        {
            var errors = new List<string>();
            foreach (var edit in _edits)
            {
                try { edit(); }
                catch (Exception e) { errors.Add(e.Message); }
            }
            _edits.Clear();
            ErrorMessages = errors;
            return errors.Count == 0;
        }
    }
}
