// Stand-in for ArcGIS.Core.Data (ArcGIS Pro SDK): datasets, rows, cursors, filters, sorting and
// statistics on the file-backed store.
using ArcGIS.Core.Data.Raster;
using ArcGIS.Core.Geometry;

namespace ArcGIS.Core.Data
{
    public abstract class Dataset : IDisposable
    {
        internal Dataset(Datastore datastore, Definition definition)
        {
            Datastore = datastore;
            Definition = definition;
        }

        internal Datastore Datastore { get; }
        internal Definition Definition { get; }
        internal string FilePath => Definition.File ?? Path.Combine(Datastore.Folder, Definition.GetName());

        public string GetName() => Definition.GetName();
        public Datastore GetDatastore() => Datastore;

        /// <summary>workspace\[feature dataset\]name</summary>
        public Uri GetPath()
        {
            var folder = Definition.FeatureDatasetFolder ?? Datastore.Folder;
            return new Uri(Path.Combine(folder, GetName()));
        }

        /// <summary>
        /// Dispose does nothing here, while Pro releases the dataset's underlying handle; the same
        /// holds for the rows, cursors and buffers below.
        /// </summary>
        public void Dispose() { }

        internal static Dataset Open(Datastore datastore, Definition definition) => definition switch
        {
            FeatureClassDefinition => new FeatureClass(datastore, definition),
            TableDefinition => new Table(datastore, definition),
            FeatureDatasetDefinition => new FeatureDataset(datastore, definition),
            RasterDatasetDefinition => new RasterDataset(datastore, definition),
            MosaicDatasetDefinition => new MosaicDataset(datastore, definition),
            _ => new OtherDataset(datastore, definition)
        };
    }

    internal class OtherDataset : Dataset
    {
        internal OtherDataset(Datastore datastore, Definition definition) : base(datastore, definition) { }
    }

    public class FeatureDataset : Dataset
    {
        internal FeatureDataset(Datastore datastore, Definition definition) : base(datastore, definition) { }
        public FeatureDatasetDefinition GetDefinition() => (FeatureDatasetDefinition)Definition;
    }

    public class Table : Dataset
    {
        internal Table(Datastore datastore, Definition definition) : base(datastore, definition) { }

        internal StoredDataset Load() => FileStore.Read(Definition.File!);
        internal void Save(StoredDataset data) => FileStore.Write(Definition.File!, data);
        internal SpatialReference? SpatialReference => this is FeatureClass ? SpatialReferenceBuilder.CreateSpatialReference(Load().Wkid) : null;

        public TableDefinition GetDefinition()
        {
            Definition.Data = Load();
            return (TableDefinition)Definition;
        }

        public CIM.CIMDataConnection GetDataConnection() => new CIM.CIMStandardDataConnection { WorkspaceConnectionString = "DATABASE=" + Datastore.Folder, Dataset = GetName() };

        internal IEnumerable<Row> Rows(QueryFilter? filter)
        {
            var data = Load();
            var sr = SpatialReferenceBuilder.CreateSpatialReference(data.Wkid);
            foreach (var values in data.Rows)
            {
                var row = NewRow(data, values, sr);
                // Only WhereClause, ObjectIDs and a spatial filter narrow the rows here. SubFields
                // and PostfixClause are ignored, so every field is loaded and no ORDER BY applies,
                // while Pro honours both.
                if (filter != null && !WhereClause.Matches(filter.WhereClause, name => row.ValueOrNull(name)))
                    continue;
                if (filter?.ObjectIDs?.Count > 0 && !filter.ObjectIDs.Contains(row.GetObjectID()))
                    continue;
                if (filter is SpatialQueryFilter spatial && spatial.FilterGeometry != null && row is Feature feature)
                {
                    var shape = feature.GetShape();
                    // Any relationship other than Contains is tested as Intersects here, so
                    // Within, Touches, Crosses, Overlaps and EnvelopeIntersects all give
                    // Intersects results, unlike Pro.
                    bool hit = spatial.SpatialRelationship == SpatialRelationship.Contains
                        ? GeometryEngine.Instance.Contains(spatial.FilterGeometry, shape)
                        : GeometryEngine.Instance.Intersects(spatial.FilterGeometry, shape);
                    if (!hit) continue;
                }
                yield return row;
            }
        }

        internal Row NewRow(StoredDataset data, List<string?> values, SpatialReference sr)
        {
            var objects = data.Fields.Select((f, i) => FileStore.FromText(i < values.Count ? values[i] : null, f.Type, sr)).ToList();
            return this is FeatureClass ? new Feature(this, data.Fields, objects) : new Row(this, data.Fields, objects);
        }

        /// <summary>
        /// All matching rows are read into the cursor at once and useRecyclingCursor is ignored, so
        /// each row is its own object; Pro's recycling cursor reuses one row object.
        /// </summary>
        public RowCursor Search(QueryFilter? queryFilter = null, bool useRecyclingCursor = true) => new(Rows(queryFilter).ToList());

        public long GetCount(QueryFilter? queryFilter = null) => Rows(queryFilter).LongCount();

        public RowBuffer CreateRowBuffer()
        {
            var data = Load();
            return new RowBuffer(data.Fields);
        }

        public InsertCursor CreateInsertCursor() => new(this);

        public Row CreateRow(RowBuffer buffer)
        {
            var data = Load();
            var id = Append(data, buffer);
            Save(data);
            return Rows(new QueryFilter { ObjectIDs = new List<long> { id } }).First();
        }

        internal long Append(StoredDataset data, RowBuffer buffer)
        {
            long id = data.NextObjectId++;
            var values = data.Fields.Select(f => f.Type == FieldType.OID ? id.ToString() : FileStore.ToText(buffer.Get(f.Name))).ToList();
            data.Rows.Add(values);
            return id;
        }

        public void DeleteRows(QueryFilter? queryFilter)
        {
            var keep = Rows(null).Select(r => r.GetObjectID()).Except(Rows(queryFilter).Select(r => r.GetObjectID())).ToHashSet();
            RemoveAllBut(keep);
        }

        internal void RemoveAllBut(HashSet<long> keep)
        {
            var data = Load();
            int oid = data.Fields.FindIndex(f => f.Type == FieldType.OID);
            data.Rows = data.Rows.Where(r => oid < 0 || keep.Contains(long.Parse(r[oid]!))).ToList();
            Save(data);
        }

        internal void Update(Row row)
        {
            var data = Load();
            int oid = data.Fields.FindIndex(f => f.Type == FieldType.OID);
            var index = data.Rows.FindIndex(r => long.Parse(r[oid]!) == row.GetObjectID());
            if (index >= 0)
                data.Rows[index] = row.Values.Select(FileStore.ToText).ToList()!;
            Save(data);
        }

        public RowCursor Sort(TableSortDescription description)
        {
            IEnumerable<Row> rows = Rows(description.QueryFilter);
            IOrderedEnumerable<Row>? ordered = null;
            foreach (var sort in description.SortDescriptions)
            {
                // The sort description's CaseSensitivity is not read here: strings compare with
                // the default comparer, while Pro sorts as the description asks.
                Func<Row, object?> key = r => r.ValueOrNull(sort.Field.Name);
                bool desc = sort.SortOrder == SortOrder.Descending;
                ordered = ordered == null
                    ? (desc ? rows.OrderByDescending(key, ValueComparer.Instance) : rows.OrderBy(key, ValueComparer.Instance))
                    : (desc ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance));
            }
            return new RowCursor((ordered ?? rows).ToList());
        }

        public IReadOnlyList<TableStatisticsResult> CalculateStatistics(TableStatisticsDescription description)
        {
            var rows = Rows(description.QueryFilter).ToList();
            var results = description.StatisticsDescriptions.Select(d =>
            {
                // StatisticsFunctions is not read here, so every listed statistic is filled in for
                // each field and no standard deviation is computed, while Pro returns the
                // functions requested.
                var values = rows.Select(r => r.ValueOrNull(d.StatisticsField.Name)).Where(v => v != null).Select(v => Convert.ToDouble(v)).ToList();
                return new StatisticsResult(d.StatisticsField)
                {
                    Count = values.Count,
                    Max = values.Count > 0 ? values.Max() : 0,
                    Min = values.Count > 0 ? values.Min() : 0,
                    Sum = values.Sum(),
                    Average = values.Count > 0 ? values.Average() : 0
                };
            }).ToList();
            return new List<TableStatisticsResult> { new(results) };
        }

        private sealed class ValueComparer : IComparer<object?>
        {
            public static readonly ValueComparer Instance = new();
            public int Compare(object? x, object? y) => x == null ? (y == null ? 0 : -1) : y == null ? 1 : Comparer<object>.Default.Compare(x, y);
        }
    }

    public class FeatureClass : Table
    {
        internal FeatureClass(Datastore datastore, Definition definition) : base(datastore, definition) { }

        public new FeatureClassDefinition GetDefinition() => (FeatureClassDefinition)base.GetDefinition();

        public FeatureDataset? GetFeatureDataset() =>
            Definition.FeatureDatasetFolder == null ? null : new FeatureDataset(Datastore, new FeatureDatasetDefinition(Definition.FeatureDatasetFolder));

        public Envelope GetExtent()
        {
            var env = new NetTopologySuite.Geometries.Envelope();
            foreach (var row in Rows(null).OfType<Feature>())
                env.ExpandToInclude(row.GetShape().Extent.Env);
            return new Envelope(env, SpatialReference);
        }
    }

    public class Row : IDisposable
    {
        internal Row(Table table, List<StoredField> fields, List<object?> values)
        {
            Table = table;
            Fields = fields;
            Values = values;
        }

        internal Table Table { get; }
        internal List<StoredField> Fields { get; }
        internal List<object?> Values { get; }

        internal int IndexOf(string name) => Fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        internal object? ValueOrNull(string name) { var i = IndexOf(name); return i < 0 ? null : Values[i]; }

        public object? this[string name]
        {
            get { var i = IndexOf(name); if (i < 0) throw new ArgumentException($"Field {name} not found"); return Values[i]; }
            set { var i = IndexOf(name); if (i < 0) throw new ArgumentException($"Field {name} not found"); Values[i] = value; }
        }

        public object? this[int index]
        {
            get => Values[index];
            set => Values[index] = value;
        }

        public long GetObjectID()
        {
            var i = Fields.FindIndex(f => f.Type == FieldType.OID);
            return i < 0 ? -1 : Convert.ToInt64(Values[i]);
        }

        public IReadOnlyList<Field> GetFields() => Fields.Select(f => new Field(f.Name, f.Type)).ToList();
        public int FindField(string name) => IndexOf(name);
        /// <summary>
        /// GetOriginalValue gives the current value here, including any edit, while Pro gives the
        /// value as it was stored before the edit.
        /// </summary>
        public object? GetOriginalValue(int index) => Values[index];
        public Table GetTable() => Table;
        public void Store() => Table.Update(this);
        public void Delete() => Table.RemoveAllBut(Table.Rows(null).Select(r => r.GetObjectID()).Where(id => id != GetObjectID()).ToHashSet());
        public void Dispose() { }
    }

    public class Feature : Row
    {
        internal Feature(Table table, List<StoredField> fields, List<object?> values) : base(table, fields, values) { }

        public Geometry.Geometry GetShape()
        {
            var i = Fields.FindIndex(f => f.Type == FieldType.Geometry);
            return (Geometry.Geometry)Values[i]!;
        }

        public void SetShape(Geometry.Geometry shape)
        {
            var i = Fields.FindIndex(f => f.Type == FieldType.Geometry);
            Values[i] = shape;
        }
    }

    public class RowCursor : IDisposable
    {
        private readonly List<Row> _rows;
        private int _index = -1;
        internal RowCursor(List<Row> rows) { _rows = rows; }
        public bool MoveNext() => ++_index < _rows.Count;
        public Row Current => _rows[_index];
        /// <summary>
        /// A cursor with no rows finds no field and gives -1 here, while Pro finds the field among
        /// the table's fields.
        /// </summary>
        public int FindField(string name) => _rows.Count > 0 ? _rows[0].IndexOf(name) : -1;
        public void Dispose() { }
    }

    public class RowBuffer : IDisposable
    {
        private readonly List<StoredField> _fields;
        private readonly object?[] _values;
        internal RowBuffer(List<StoredField> fields) { _fields = fields; _values = new object?[fields.Count]; }

        internal object? Get(string name) { var i = Index(name); return _values[i]; }
        private int Index(string name)
        {
            var i = _fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new ArgumentException($"Field {name} not found");
            return i;
        }

        public object? this[string name] { get => _values[Index(name)]; set => _values[Index(name)] = value; }
        public object? this[int index] { get => _values[index]; set => _values[index] = value; }
        public void Dispose() { }
    }

    public class InsertCursor : IDisposable
    {
        private readonly Table _table;
        private StoredDataset? _pending;
        internal InsertCursor(Table table) { _table = table; }

        public long Insert(RowBuffer buffer)
        {
            _pending ??= _table.Load();
            return _table.Append(_pending, buffer);
        }

        public void Flush()
        {
            if (_pending != null) _table.Save(_pending);
            _pending = null;
        }

        public void Dispose() => Flush();
    }

    public class QueryFilter
    {
        public string WhereClause { get; set; } = "";
        public string SubFields { get; set; } = "*";
        public IReadOnlyList<long>? ObjectIDs { get; set; }
        public string PostfixClause { get; set; } = "";
        public string PrefixClause { get; set; } = "";
    }

    public class SpatialQueryFilter : QueryFilter
    {
        public Geometry.Geometry? FilterGeometry { get; set; }
        public SpatialRelationship SpatialRelationship { get; set; } = SpatialRelationship.Intersects;
    }

    public enum SortOrder { Ascending, Descending }

    public enum SpatialRelationship { Intersects, Contains, Within, Crosses, Touches, Overlaps, EnvelopeIntersects }

    public class SortDescription
    {
        public SortDescription(Field field) { Field = field; }
        public Field Field { get; }
        public SortOrder SortOrder { get; set; } = SortOrder.Ascending;
        public CaseSensitivity CaseSensitivity { get; set; }
    }

    public enum CaseSensitivity { Insensitive, Sensitive }

    public class TableSortDescription
    {
        public TableSortDescription(IEnumerable<SortDescription> sortDescriptions) { SortDescriptions = sortDescriptions.ToList(); }
        public IReadOnlyList<SortDescription> SortDescriptions { get; }
        public QueryFilter QueryFilter { get; set; } = new();
    }

    public enum StatisticsFunction { Count, Sum, Min, Max, Average, StandardDeviation }

    public class StatisticsDescription
    {
        public StatisticsDescription(Field statisticsField, IReadOnlyList<StatisticsFunction> functions)
        {
            StatisticsField = statisticsField;
            StatisticsFunctions = functions;
        }
        public Field StatisticsField { get; }
        public IReadOnlyList<StatisticsFunction> StatisticsFunctions { get; }
    }

    public class TableStatisticsDescription
    {
        public TableStatisticsDescription(IReadOnlyList<StatisticsDescription> descriptions) { StatisticsDescriptions = descriptions; }
        public IReadOnlyList<StatisticsDescription> StatisticsDescriptions { get; }
        public QueryFilter? QueryFilter { get; set; }
    }

    public class TableStatisticsResult
    {
        internal TableStatisticsResult(IReadOnlyList<StatisticsResult> results) { StatisticsResults = results; }
        public IReadOnlyList<StatisticsResult> StatisticsResults { get; }
    }

    public class StatisticsResult
    {
        internal StatisticsResult(Field field) { Field = field; }
        public Field Field { get; }
        public double Max { get; internal set; }
        public double Min { get; internal set; }
        public double Sum { get; internal set; }
        public double Average { get; internal set; }
        public long Count { get; internal set; }
    }
}

namespace ArcGIS.Core.Data.Raster
{
    public class RasterDatasetDefinition : Definition
    {
        internal RasterDatasetDefinition(string name, string? file, string? fds) : base(name, file, fds) { }
    }

    public class MosaicDatasetDefinition : Definition
    {
        internal MosaicDatasetDefinition(string name, string? file, string? fds) : base(name, file, fds) { }
    }

    public class RasterDataset : Dataset
    {
        internal RasterDataset(Datastore datastore, Definition definition) : base(datastore, definition) { }
        public RasterDatasetDefinition GetDefinition() => (RasterDatasetDefinition)Definition;
    }

    public class MosaicDataset : Dataset
    {
        internal MosaicDataset(Datastore datastore, Definition definition) : base(datastore, definition) { }
        public MosaicDatasetDefinition GetDefinition() => (MosaicDatasetDefinition)Definition;
    }
}

namespace ArcGIS.Core.Data.Topology
{
    public class TopologyDefinition : Definition
    {
        internal TopologyDefinition(string name, string? file, string? fds) : base(name, file, fds) { }
    }
}

namespace ArcGIS.Core.Data.UtilityNetwork
{
    public class UtilityNetworkDefinition : Definition
    {
        internal UtilityNetworkDefinition(string name) : base(name, null, null) { }
    }
}
