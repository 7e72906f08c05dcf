// Stand-in for the tables and feature classes of the ArcObjects file geodatabase (ESRI.ArcGIS.Geodatabase): one text
// file per table (format in GeodatabaseStore.cs); rows are read into memory and the file is written after each change.
// Where clauses are evaluated as System.Data expressions; spatial filters through NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.IO;

namespace ESRI.ArcGIS.Geodatabase
{
    public partial class FieldClass : IFieldEdit
    {
        private string _alias;
        public FieldClass() { Editable = true; IsNullable = true; }
        public string Name { get; private set; }
        public string AliasName { get { return _alias ?? Name; } }
        public esriFieldType Type { get; private set; }
        public int Length { get; private set; }
        public bool Editable { get; internal set; }
        public bool IsNullable { get; private set; }
        public IGeometryDef GeometryDef { get; private set; }
        public string Name_2 { set { Name = value; } }
        public string AliasName_2 { set { _alias = value; } }
        public esriFieldType Type_2 { set { Type = value; Editable = value != esriFieldType.esriFieldTypeOID; } }
        public int Length_2 { set { Length = value; } }
        public bool IsNullable_2 { set { IsNullable = value; } }
        public IGeometryDef GeometryDef_2 { set { GeometryDef = value; } }
    }

    public partial class FieldsClass : IFieldsEdit
    {
        internal readonly List<IField> Items = new List<IField>();
        public int FieldCount { get { return Items.Count; } }
        public IField get_Field(int index) { return Items[index]; }
        public int FindField(string name) { return Items.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)); }
        public void AddField(IField field) { Items.Add(field); }
        /// <summary>
        /// Setting the field count does nothing in this stub: fields are only appended through
        /// AddField, whereas in ArcObjects this property reserves the slots that set_Field then
        /// fills.
        /// </summary>
        public int FieldCount_2 { set { } }
    }

    public partial class GeometryDefClass : IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; private set; }
        public bool HasZ { get; private set; }
        public bool HasM { get; private set; }
        public ISpatialReference SpatialReference { get; private set; }
        public esriGeometryType GeometryType_2 { set { GeometryType = value; } }
        public bool HasZ_2 { set { HasZ = value; } }
        public bool HasM_2 { set { HasM = value; } }
        public ISpatialReference SpatialReference_2 { set { SpatialReference = value; } }
        /// <summary>
        /// Setting the grid count does nothing in this stub, whereas ArcObjects uses it to size the
        /// spatial index grids.
        /// </summary>
        public int GridCount_2 { set { } }
    }

    /// <summary>A table or feature class of the store.</summary>
    public partial class TableImpl : StoreDataset, ITable, IFeatureClass, IObjectClass, IFeatureClassLoad
    {
        private bool _loaded;
        private bool _isFeatureClass;
        private esriGeometryType _shapeType;
        private int _srid;
        private bool _hasZ;
        private string _shapeField;
        private FieldsClass _fields;
        internal List<object[]> Rows;

        internal TableImpl(Workspace ws, FeatureDatasetImpl parent, string path) : base(ws, parent, path) { }

        internal static TableImpl Create(Workspace ws, FeatureDatasetImpl parent, string folder, string name, IFields fields, string shapeFieldName)
        {
            if (ws.Find(name, d => true) != null) throw new System.Runtime.InteropServices.COMException("Object already exists: " + name);
            var t = new TableImpl(ws, parent, Path.Combine(folder, name + (shapeFieldName != null ? Store.FeatureClassExt : Store.TableExt)));
            t._loaded = true;
            t._isFeatureClass = shapeFieldName != null;
            t._fields = new FieldsClass();
            t.Rows = new List<object[]>();
            if (fields.FindField("OBJECTID") < 0 && !Enumerable.Range(0, fields.FieldCount).Any(i => fields.get_Field(i).Type == esriFieldType.esriFieldTypeOID))
                t._fields.AddField(NewField("OBJECTID", esriFieldType.esriFieldTypeOID, 0));
            for (int i = 0; i < fields.FieldCount; i++)
            {
                var f = fields.get_Field(i);
                t._fields.AddField(f);
                if (f.Type == esriFieldType.esriFieldTypeGeometry)
                {
                    t._shapeField = f.Name;
                    if (f.GeometryDef != null)
                    {
                        t._shapeType = f.GeometryDef.GeometryType;
                        t._hasZ = f.GeometryDef.HasZ;
                        t._srid = Store.Code(f.GeometryDef.SpatialReference);
                    }
                }
            }
            if (parent != null) t._srid = parent.Srid;
            t.Save();
            return t;
        }

        internal static FieldClass NewField(string name, esriFieldType type, int length)
        {
            var f = new FieldClass();
            f.Name_2 = name;
            f.Type_2 = type;
            f.Length_2 = length;
            return f;
        }

        // what each file's last save in this process was: an instance loaded before another one saved reads it again,
        // as every opening of a geodatabase table sees the same rows
        private static readonly Dictionary<string, int> Versions = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int _version;

        private int Version { get { lock (Versions) { int v; return Versions.TryGetValue(FilePath, out v) ? v : 0; } } }

        private void Load()
        {
            if (_loaded && (_version == Version || !File.Exists(FilePath))) return;
            _version = Version;
            var lines = File.ReadAllLines(FilePath, Encoding.UTF8);
            var head = lines[0].Split('\t');
            _isFeatureClass = head[0] == "#FEATURECLASS";
            foreach (var kv in head.Skip(1).Select(h => h.Split(new[] { '=' }, 2)))
            {
                if (kv[0] == "geometry") _shapeType = (esriGeometryType)Enum.Parse(typeof(esriGeometryType), "esriGeometry" + kv[1]);
                else if (kv[0] == "srid") _srid = int.Parse(kv[1], CultureInfo.InvariantCulture);
                else if (kv[0] == "hasZ") _hasZ = kv[1] == "1";
                else if (kv[0] == "shape") _shapeField = kv[1];
            }
            if (Parent != null) _srid = Parent.Srid;
            _fields = new FieldsClass();
            foreach (var def in lines[1].Split('\t'))
            {
                var p = def.Split(':');
                var f = NewField(p[0], (esriFieldType)Enum.Parse(typeof(esriFieldType), "esriFieldType" + p[1]), p.Length > 2 ? int.Parse(p[2], CultureInfo.InvariantCulture) : 0);
                if (f.Type == esriFieldType.esriFieldTypeGeometry)
                {
                    var gd = new GeometryDefClass();
                    gd.GeometryType_2 = _shapeType;
                    gd.HasZ_2 = _hasZ;
                    gd.SpatialReference_2 = Store.Sr(_srid);
                    f.GeometryDef_2 = gd;
                }
                _fields.AddField(f);
            }
            Rows = new List<object[]>();
            var reader = new WKTReader();
            foreach (var line in lines.Skip(2).Where(l => l.Length > 0))
            {
                var cells = line.Split('\t');
                var row = new object[_fields.FieldCount];
                for (int i = 0; i < row.Length && i < cells.Length; i++) row[i] = Parse(_fields.get_Field(i).Type, cells[i], reader);
                Rows.Add(row);
            }
            _loaded = true;
        }

        private object Parse(esriFieldType type, string cell, WKTReader reader)
        {
            if (cell == "\\N") return DBNull.Value;
            var c = CultureInfo.InvariantCulture;
            switch (type)
            {
                case esriFieldType.esriFieldTypeOID:
                case esriFieldType.esriFieldTypeInteger: return int.Parse(cell, c);
                case esriFieldType.esriFieldTypeSmallInteger: return short.Parse(cell, c);
                case esriFieldType.esriFieldTypeSingle: return float.Parse(cell, c);
                case esriFieldType.esriFieldTypeDouble: return double.Parse(cell, c);
                case esriFieldType.esriFieldTypeDate: return DateTime.Parse(cell, c);
                case esriFieldType.esriFieldTypeGeometry: return GeometryBase.FromNts(reader.Read(cell), Store.Sr(_srid));
                default: return Store.Unescape(cell);
            }
        }

        private string Format(object value)
        {
            if (value == null || value is DBNull) return "\\N";
            var g = value as GeometryBase;
            if (g != null)
            {
                // measures are kept where the shape carries them ("LINESTRING M" / "ZM")
                var n = g.ToNts();
                var writer = new WKTWriter(_hasZ ? 3 : 2);
                if (n.Coordinates.Any(c => !double.IsNaN(c.M))) writer.OutputOrdinates |= NetTopologySuite.Geometries.Ordinates.M;
                return writer.Write(n);
            }
            if (value is DateTime) return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return Store.Escape(value.ToString());
        }

        internal void Save()
        {
            if (_readOnly) return;
            var sb = new StringBuilder();
            sb.Append(_isFeatureClass
                ? "#FEATURECLASS\tgeometry=" + _shapeType.ToString().Substring(12) + "\tsrid=" + _srid + "\thasZ=" + (_hasZ ? 1 : 0) + "\tshape=" + _shapeField
                : "#TABLE");
            sb.Append('\n');
            sb.Append(string.Join("\t", _fields.Items.Select(f => f.Name + ":" + f.Type.ToString().Substring(13) + (f.Length > 0 ? ":" + f.Length : ""))));
            sb.Append('\n');
            foreach (var row in Rows) sb.Append(string.Join("\t", row.Select(Format))).Append('\n');
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
            lock (Versions) Versions[FilePath] = _version = Version + 1;
        }

        public override esriDatasetType Type
        {
            get { Load(); return _isFeatureClass ? esriDatasetType.esriDTFeatureClass : esriDatasetType.esriDTTable; }
        }

        internal override int Srid
        {
            get { Load(); return _srid; }
            set { Load(); _srid = value; Save(); }
        }

        public override IEnvelope Extent
        {
            get
            {
                Load();
                var env = new NetTopologySuite.Geometries.Envelope();
                int s = ShapeIndex;
                if (s >= 0) foreach (var r in Rows) if (r[s] is GeometryBase) env.ExpandToInclude(((GeometryBase)r[s]).ToNts().EnvelopeInternal);
                return new EnvelopeClass { XMin = env.MinX, XMax = env.MaxX, YMin = env.MinY, YMax = env.MaxY, SpatialReference = SpatialReference };
            }
        }

        internal int ShapeIndex { get { Load(); return _shapeField == null ? -1 : _fields.FindField(_shapeField); } }
        internal int OidIndex { get { Load(); return _fields.Items.FindIndex(f => f.Type == esriFieldType.esriFieldTypeOID); } }

        public IFields Fields { get { Load(); return _fields; } }
        public int FindField(string name) { Load(); return _fields.FindField(name); }

        public void AddField(IField field)
        {
            Load();
            if (FindField(field.Name) >= 0) throw new System.Runtime.InteropServices.COMException("Field already exists: " + field.Name);
            _fields.AddField(field);
            for (int i = 0; i < Rows.Count; i++) Rows[i] = Rows[i].Concat(new object[] { DBNull.Value }).ToArray();
            Save();
        }

        public void DeleteField(IField field)
        {
            Load();
            int index = FindField(field.Name);
            if (index < 0) return;
            _fields.Items.RemoveAt(index);
            for (int i = 0; i < Rows.Count; i++) Rows[i] = Rows[i].Where((v, k) => k != index).ToArray();
            Save();
        }

        public IIndexes Indexes { get { return new IndexesImpl(this); } }
        public string AliasName { get { return Name; } }
        public IField AreaField { get { Load(); int i = _fields.FindField("Shape_Area"); return i < 0 ? null : _fields.get_Field(i); } }
        public IField LengthField { get { Load(); int i = _fields.FindField("Shape_Length"); return i < 0 ? null : _fields.get_Field(i); } }
        /// <summary>
        /// In this stub the ID comes from a hash of the lower-cased file path, not from an ID that
        /// the geodatabase assigns and stores when the class is registered.
        /// </summary>
        public int FeatureClassID { get { return Math.Abs(FilePath.ToLowerInvariant().GetHashCode()); } }
        public IFeatureDataset FeatureDataset { get { return Parent; } }
        public string ShapeFieldName { get { Load(); return _shapeField; } }
        public esriGeometryType ShapeType { get { Load(); return _shapeType; } }
        /// <summary>
        /// Only stored in this stub: nothing reads it. In ArcObjects, load-only mode suspends index
        /// maintenance while features are inserted.
        /// </summary>
        public bool LoadOnlyMode { get; set; }

        internal int NextOid()
        {
            int o = OidIndex;
            return o < 0 || Rows.Count == 0 ? 1 : Rows.Max(r => r[o] is int ? (int)r[o] : 0) + 1;
        }

        internal RowImpl NewBuffer() { Load(); return new RowImpl(this, Enumerable.Repeat((object)DBNull.Value, _fields.FieldCount).ToArray(), false); }

        /// <summary>Adds a buffer's values as a new row and returns its object id.</summary>
        internal int InsertValues(object[] values)
        {
            Load();
            var row = (object[])values.Clone();
            int oid = NextOid();
            if (OidIndex >= 0) row[OidIndex] = oid;
            int s = ShapeIndex;
            if (s >= 0 && row[s] is GeometryBase) ((GeometryBase)row[s]).SpatialReference = SpatialReference;
            Rows.Add(row);
            return oid;
        }

        public IRowBuffer CreateRowBuffer() { return NewBuffer(); }
        public IFeatureBuffer CreateFeatureBuffer() { return NewBuffer(); }
        /// <summary>
        /// Unlike ArcObjects, which gives a new row its ObjectID when it is created, this stub
        /// gives the row no ObjectID until Store, so OID reads -1 before then.
        /// </summary>
        public IRow CreateRow() { var b = NewBuffer(); b.Pending = true; return b; }
        public IFeature CreateFeature() { var b = NewBuffer(); b.Pending = true; return b; }

        public IRow GetRow(int oid) { return GetFeature(oid); }
        public IFeature GetFeature(int oid)
        {
            Load();
            var r = Rows.FirstOrDefault(x => OidIndex >= 0 && Equals(x[OidIndex], oid));
            if (r == null) throw Store.NotFound("row " + oid);
            return new RowImpl(this, r, true);
        }

        /// <summary>The rows a filter selects: where clause as a System.Data expression, geometry through NetTopologySuite.</summary>
        internal List<object[]> Select(IQueryFilter filter)
        {
            Load();
            IEnumerable<object[]> rows = Rows.ToList();
            if (filter != null && !string.IsNullOrWhiteSpace(filter.WhereClause)) rows = WhereClause.Filter(this, rows, filter.WhereClause);
            var sf = filter as ISpatialFilter;
            if (sf != null && sf.Geometry != null && ShapeIndex >= 0)
            {
                var g = ((GeometryBase)sf.Geometry).ToNts();
                int s = ShapeIndex;
                rows = rows.Where(r => r[s] is GeometryBase && Matches(sf.SpatialRel, ((GeometryBase)r[s]).ToNts(), g));
            }
            return rows.ToList();
        }

        private static bool Matches(esriSpatialRelEnum rel, NetTopologySuite.Geometries.Geometry a, NetTopologySuite.Geometries.Geometry b)
        {
            switch (rel)
            {
                case esriSpatialRelEnum.esriSpatialRelEnvelopeIntersects: return a.EnvelopeInternal.Intersects(b.EnvelopeInternal);
                case esriSpatialRelEnum.esriSpatialRelTouches: return a.Touches(b);
                case esriSpatialRelEnum.esriSpatialRelOverlaps: return a.Overlaps(b);
                case esriSpatialRelEnum.esriSpatialRelCrosses: return a.Crosses(b);
                case esriSpatialRelEnum.esriSpatialRelWithin: return a.Within(b);
                case esriSpatialRelEnum.esriSpatialRelContains: return a.Contains(b);
                // In this stub every relation that is not listed above, esriSpatialRelRelation
                // among them, is tested as a plain intersection. The SpatialRelDescription of the
                // filter is never consulted.
                default: return a.Intersects(b);
            }
        }

        public int RowCount(IQueryFilter queryFilter) { return Select(queryFilter).Count; }
        public int FeatureCount(IQueryFilter queryFilter) { return Select(queryFilter).Count; }

        public void DeleteSearchedRows(IQueryFilter queryFilter)
        {
            var selected = Select(queryFilter);
            Rows.RemoveAll(r => selected.Contains(r));
            Save();
        }

        /// <summary>
        /// useBuffering is ignored in this stub. Rows inserted through the cursor only join the
        /// in-memory list, and the file is written on Flush or on the table's next save, whichever
        /// way buffering is set.
        /// </summary>
        public ICursor Insert(bool useBuffering) { Load(); return new CursorImpl(this, null, true); }
        /// <summary>
        /// The recycling argument is ignored: each NextRow returns a new RowImpl over the stored
        /// values array, unlike an ArcObjects recycling cursor, which reuses one row object.
        /// </summary>
        public ICursor Search(IQueryFilter queryFilter, bool recycling) { return new CursorImpl(this, Select(queryFilter), false); }
        /// <summary>
        /// In this stub an update cursor is built exactly like a search cursor over the rows the
        /// filter selects. Its updates and deletes go through CursorImpl.Replace and DeleteRow,
        /// which rewrite the whole file on each call.
        /// </summary>
        public ICursor Update(IQueryFilter queryFilter, bool recycling) { return new CursorImpl(this, Select(queryFilter), false); }
        IFeatureCursor IFeatureClass.Insert(bool useBuffering) { Load(); return new CursorImpl(this, null, true); }
        IFeatureCursor IFeatureClass.Search(IQueryFilter queryFilter, bool recycling) { return new CursorImpl(this, Select(queryFilter), false); }
        IFeatureCursor IFeatureClass.Update(IQueryFilter queryFilter, bool recycling) { return new CursorImpl(this, Select(queryFilter), false); }
    }

    /// <summary>Where clauses of the callers, evaluated as System.Data expressions over the row values.</summary>
    internal static class WhereClause
    {
        internal static IEnumerable<object[]> Filter(TableImpl table, IEnumerable<object[]> rows, string where)
        {
            var dt = new System.Data.DataTable();
            var fields = table.Fields;
            var usable = new List<int>();
            for (int i = 0; i < fields.FieldCount; i++)
            {
                if (fields.get_Field(i).Type == esriFieldType.esriFieldTypeGeometry) continue;
                dt.Columns.Add(fields.get_Field(i).Name, ColumnType(fields.get_Field(i).Type));
                usable.Add(i);
            }
            var list = rows.ToList();
            foreach (var r in list) dt.Rows.Add(usable.Select(i => r[i] ?? DBNull.Value).ToArray());
            // System.Data has no ABS: Abs(x) is written out with IIF
            var expression = System.Text.RegularExpressions.Regex.Replace(where.Replace("\"", ""), @"\bAbs\(([^()]*)\)", "IIF(($1) < 0, -($1), ($1))", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var selected = new HashSet<System.Data.DataRow>(dt.Select(expression));
            for (int i = 0; i < list.Count; i++) if (selected.Contains(dt.Rows[i])) yield return list[i];
        }

        /// <summary>A value as its field keeps it (text "102" in an integer field is the number 102).</summary>
        internal static object ToFieldType(esriFieldType t, object value)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            switch (t)
            {
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble:
                case esriFieldType.esriFieldTypeDate:
                case esriFieldType.esriFieldTypeString:
                    return Convert.ChangeType(value, ColumnType(t), CultureInfo.InvariantCulture);
                default: return value;
            }
        }

        private static Type ColumnType(esriFieldType t)
        {
            switch (t)
            {
                case esriFieldType.esriFieldTypeOID:
                case esriFieldType.esriFieldTypeInteger: return typeof(int);
                case esriFieldType.esriFieldTypeSmallInteger: return typeof(short);
                case esriFieldType.esriFieldTypeSingle: return typeof(float);
                case esriFieldType.esriFieldTypeDouble: return typeof(double);
                case esriFieldType.esriFieldTypeDate: return typeof(DateTime);
                default: return typeof(string);
            }
        }
    }

    /// <summary>A row, feature or buffer of a table of the store.</summary>
    public partial class RowImpl : IRow, IFeature, IFeatureBuffer
    {
        private readonly TableImpl _table;
        internal object[] Values;
        private readonly bool _stored;
        internal bool Pending;

        internal RowImpl(TableImpl table, object[] values, bool stored)
        {
            _table = table;
            Values = values;
            _stored = stored;
        }

        public IFields Fields { get { return _table.Fields; } }
        public object get_Value(int index) { return Values[index]; }
        public void set_Value(int index, object value) { Values[index] = WhereClause.ToFieldType(_table.Fields.get_Field(index).Type, value); }
        public int OID { get { int o = _table.OidIndex; return o >= 0 && Values[o] is int ? (int)Values[o] : -1; } }
        public bool HasOID { get { return _table.OidIndex >= 0; } }
        public ITable Table { get { return _table; } }
        public IObjectClass Class { get { return _table; } }

        public IGeometry Shape
        {
            get { int s = _table.ShapeIndex; return s >= 0 ? Values[s] as IGeometry : null; }
            set { int s = _table.ShapeIndex; if (s >= 0) Values[s] = value; }
        }

        public IGeometry ShapeCopy
        {
            get { var g = Shape as GeometryBase; return g == null ? null : GeometryBase.FromNts(g.ToNts().Copy(), g.SpatialReference); }
        }

        public void Store()
        {
            if (Pending) { Values[_table.OidIndex] = _table.InsertValues(Values); Pending = false; Values = _table.Rows[_table.Rows.Count - 1]; }
            _table.Save();
        }

        public void Delete()
        {
            _table.Rows.Remove(Values);
            _table.Save();
        }
    }

    public partial class CursorImpl : ICursor, IFeatureCursor
    {
        private readonly TableImpl _table;
        private readonly List<object[]> _rows;
        private readonly bool _insert;
        private int _pos;
        private object[] _current;

        internal CursorImpl(TableImpl table, List<object[]> rows, bool insert)
        {
            _table = table;
            _rows = rows ?? new List<object[]>();
            _insert = insert;
        }

        public IFields Fields { get { return _table.Fields; } }
        public int FindField(string name) { return _table.FindField(name); }

        public IRow NextRow() { return NextFeature(); }

        public IFeature NextFeature()
        {
            if (_pos >= _rows.Count) { _current = null; return null; }
            _current = _rows[_pos++];
            return new RowImpl(_table, _current, true);
        }

        public object InsertRow(IRowBuffer buffer) { return _table.InsertValues(((RowImpl)buffer).Values); }
        public object InsertFeature(IFeatureBuffer buffer) { return _table.InsertValues(((RowImpl)buffer).Values); }

        public void UpdateRow(IRow row) { Replace(((RowImpl)row).Values); }
        public void UpdateFeature(IFeature feature) { Replace(((RowImpl)feature).Values); }

        private void Replace(object[] values)
        {
            int i = _table.Rows.IndexOf(_current);
            if (i >= 0) _table.Rows[i] = values;
            _current = values;
            _table.Save();
        }

        public void DeleteRow() { _table.Rows.Remove(_current); _table.Save(); }
        public void DeleteFeature() { DeleteRow(); }

        public void Flush() { _table.Save(); }
    }

    /// <summary>Attribute indexes are kept as "<table>.idx" lines "name=field" beside the table file.</summary>
    public partial class IndexesImpl : IIndexes
    {
        private readonly TableImpl _table;
        internal IndexesImpl(TableImpl table) { _table = table; }
        private string IndexFile { get { return _table.FilePath + ".idx"; } }

        internal List<KeyValuePair<string, string>> Read()
        {
            if (!File.Exists(IndexFile)) return new List<KeyValuePair<string, string>>();
            return File.ReadAllLines(IndexFile).Where(l => l.Contains("="))
                .Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf('=')), l.Substring(l.IndexOf('=') + 1))).ToList();
        }

        internal void Add(string name, string field) { File.AppendAllText(IndexFile, name + "=" + field + "\n"); }

        public int IndexCount { get { return Read().Count; } }

        public IEnumIndex FindIndexesByFieldName(string fieldName)
        {
            return new EnumIndexImpl(Read().Where(kv => string.Equals(kv.Value, fieldName, StringComparison.OrdinalIgnoreCase))
                .Select(kv => (IIndex)new IndexImpl(kv.Key, _table, kv.Value)).ToList());
        }
    }

    public partial class IndexImpl : IIndex
    {
        private readonly FieldsClass _fields = new FieldsClass();
        internal IndexImpl(string name, TableImpl table, string field)
        {
            Name = name;
            int i = table.FindField(field);
            if (i >= 0) _fields.AddField(table.Fields.get_Field(i));
        }
        public string Name { get; private set; }
        public IFields Fields { get { return _fields; } }
    }

    public partial class EnumIndexImpl : IEnumIndex
    {
        private readonly List<IIndex> _items;
        private int _pos;
        internal EnumIndexImpl(List<IIndex> items) { _items = items; }
        public IIndex Next() { return _pos < _items.Count ? _items[_pos++] : null; }
        public void Reset() { _pos = 0; }
    }

    /// <summary>Sorts the rows of a table on one or more comma separated fields.</summary>
    public partial class TableSortClass : ITableSort
    {
        private readonly Dictionary<string, bool> _ascending = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private List<object[]> _sorted;
        public ITable Table { get; set; }
        public IQueryFilter QueryFilter { get; set; }
        public string Fields { get; set; }
        public void set_Ascending(string field, bool ascending) { _ascending[field] = ascending; }

        /// <summary>
        /// trackCancel is never read in this stub, so a sort cannot be cancelled. The sorted rows
        /// are held as a list that Rows wraps in a new cursor each time it is read.
        /// </summary>
        public void Sort(ITrackCancel trackCancel)
        {
            var t = (TableImpl)Table;
            IEnumerable<object[]> rows = t.Select(QueryFilter);
            IOrderedEnumerable<object[]> ordered = null;
            foreach (var name in (Fields ?? "").Split(',').Select(f => f.Trim()).Where(f => f.Length > 0))
            {
                int i = t.FindField(name);
                bool asc = !_ascending.ContainsKey(name) || _ascending[name];
                Func<object[], object> key = r => r[i] is DBNull ? null : r[i];
                ordered = ordered == null
                    ? (asc ? rows.OrderBy(key, Comparer<object>.Default) : rows.OrderByDescending(key, Comparer<object>.Default))
                    : (asc ? ordered.ThenBy(key, Comparer<object>.Default) : ordered.ThenByDescending(key, Comparer<object>.Default));
            }
            _sorted = (ordered ?? rows).ToList();
        }

        public ICursor Rows { get { return new CursorImpl((TableImpl)Table, _sorted, false); } }
    }

    /// <summary>An in-memory relationship between two classes (used for joins).</summary>
    public partial class MemoryRelationshipClassFactoryClass : IMemoryRelationshipClassFactory
    {
        /// <summary>
        /// In this stub only the two classes and the two key field names are kept. The name, both
        /// labels and the cardinality are ignored, unlike ArcObjects, where they define the
        /// relationship class.
        /// </summary>
        public IRelationshipClass Open(string name, IObjectClass originClass, string originPrimaryKey, IObjectClass destinationClass,
            string originForeignKey, string forwardLabel, string backwardLabel, esriRelCardinality cardinality)
        {
            return new RelationshipClassImpl { OriginClass = originClass, DestinationClass = destinationClass, OriginPrimaryKey = originPrimaryKey, OriginForeignKey = originForeignKey };
        }
    }

    public partial class RelationshipClassImpl : IRelationshipClass
    {
        public IObjectClass OriginClass { get; set; }
        public IObjectClass DestinationClass { get; set; }
        public string OriginPrimaryKey { get; set; }
        public string OriginForeignKey { get; set; }
    }
}
