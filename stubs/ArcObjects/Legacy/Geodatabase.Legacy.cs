// Stand-in for ArcObjects namespace ESRI.ArcGIS.Geodatabase: the members the older functions of Baseline.Core call
// (object id field name, selection sets, the Value/Field indexers, index lookup by name, field alias change), and the
// rows of a feature class with a table joined to it, as a tool reads a joined layer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriSelectionType { esriSelectionTypeIDSet = 1 }
    public enum esriSelectionOption { esriSelectionOptionNormal = 1 }

    public partial interface IEnumIDs
    {
        int Next();
        void Reset();
    }

    public partial interface ISelectionSet
    {
        int Count { get; }
        IEnumIDs IDs { get; }
    }

    public partial interface ITable { string OIDFieldName { get; } }

    public partial interface IFeatureClass
    {
        string OIDFieldName { get; }
        IIndexes Indexes { get; }
        ISelectionSet Select(IQueryFilter queryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer);
    }

    public partial interface IRow { RowValueIndexer Value { get; } }

    public partial interface IFields { FieldIndexer Field { get; } }

    public partial interface IIndexes { void FindIndex(string name, out int indexPosition); }

    public partial interface IClassSchemaEdit { void AlterFieldAliasName(string fieldName, string aliasName); }

    /// <summary>Reads a row's values as Value[i].</summary>
    public sealed class RowValueIndexer
    {
        private readonly IRowBuffer _row;
        public RowValueIndexer(IRowBuffer row) { _row = row; }
        public object this[int index] { get { return _row.get_Value(index); } set { _row.set_Value(index, value); } }
    }

    /// <summary>Reads the fields as Field[i].</summary>
    public sealed class FieldIndexer
    {
        private readonly IFields _fields;
        public FieldIndexer(IFields fields) { _fields = fields; }
        public IField this[int index] { get { return _fields.get_Field(index); } }
    }

    public partial class SelectionSetImpl : ISelectionSet, IEnumIDs
    {
        private readonly List<int> _ids;
        private int _next;
        internal SelectionSetImpl(List<int> ids) { _ids = ids; }
        public int Count { get { return _ids.Count; } }
        public IEnumIDs IDs { get { Reset(); return this; } }
        public int Next() { return _next < _ids.Count ? _ids[_next++] : -1; }
        public void Reset() { _next = 0; }
    }

    public partial class TableImpl : IClassSchemaEdit
    {
        public void AlterFieldAliasName(string fieldName, string aliasName)
        {
            int i = FindField(fieldName);
            if (i < 0) throw new ArgumentException("Field " + fieldName + " does not exist.");
            ((IFieldEdit)_fields.Items[i]).AliasName_2 = aliasName;
            Save();
        }

        /// <summary>For a joined layer's rows: each field's name unqualified to its name here (null when both sides have it).</summary>
        internal Dictionary<string, string> JoinNames;

        /// <summary>
        /// The rows of a feature class with a table joined to it (left outer, one to one), as a tool reads a joined layer:
        /// the class's object id and shape, then each field of both sides as "&lt;dataset&gt;_&lt;field&gt;" with alias
        /// "&lt;dataset&gt;.&lt;field&gt;"; a feature without a matching row gets empty table values.
        /// </summary>
        internal static TableImpl Joined(TableImpl features, string featureKey, TableImpl table, string tableKey)
        {
            var t = new TableImpl(features.Ws, null, Path.Combine(Path.GetTempPath(), "in_memory.gdb", "join_" + Guid.NewGuid().ToString("N") + Store.FeatureClassExt));
            t._loaded = true;
            t._isFeatureClass = features._isFeatureClass;
            t._shapeType = features._shapeType;
            t._hasZ = features._hasZ;
            t._shapeField = features._shapeField;
            t._srid = features._srid;
            t._fields = new FieldsClass();
            t.JoinNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var tableFields = new List<int>();
            foreach (var side in new[] { features, table })
                for (int i = 0; i < side._fields.Items.Count; i++)
                {
                    var f = side._fields.Items[i];
                    bool own = side == features && (f.Type == esriFieldType.esriFieldTypeOID || f.Type == esriFieldType.esriFieldTypeGeometry);
                    if (own) { t._fields.AddField(f); continue; }
                    if (f.Type == esriFieldType.esriFieldTypeGeometry) continue;
                    if (side == table) tableFields.Add(i);
                    var field = NewField(side.Name + "_" + f.Name, f.Type == esriFieldType.esriFieldTypeOID ? esriFieldType.esriFieldTypeInteger : f.Type, f.Length);
                    field.AliasName_2 = side.Name + "." + f.Name;
                    t._fields.AddField(field);
                    t.JoinNames[f.Name] = t.JoinNames.ContainsKey(f.Name) ? null : field.Name;
                }
            int fk = features.FindField(featureKey), tk = table.FindField(tableKey);
            var byKey = new Dictionary<string, object[]>();
            foreach (var r in table.Rows)
            {
                var key = Convert.ToString(r[tk], CultureInfo.InvariantCulture);
                if (!byKey.ContainsKey(key)) byKey.Add(key, r);
            }
            t.Rows = new List<object[]>();
            foreach (var r in features.Rows)
            {
                object[] match;
                byKey.TryGetValue(Convert.ToString(r[fk], CultureInfo.InvariantCulture), out match);
                t.Rows.Add(r.Concat(tableFields.Select(i => match == null ? DBNull.Value : match[i])).ToArray());
            }
            return t;
        }

        public string OIDFieldName { get { int o = OidIndex; return o >= 0 ? _fields.Items[o].Name : string.Empty; } }

        public ISelectionSet Select(IQueryFilter queryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer)
        {
            int o = OidIndex;
            return new SelectionSetImpl(Select(queryFilter).Select(r => o >= 0 ? Convert.ToInt32(r[o]) : -1).ToList());
        }
    }

    public partial class RowImpl
    {
        public RowValueIndexer Value { get { return new RowValueIndexer(this); } }
    }

    public partial class FieldsClass
    {
        public FieldIndexer Field { get { return new FieldIndexer(this); } }
    }

    public partial class IndexesImpl
    {
        public void FindIndex(string name, out int indexPosition)
        {
            indexPosition = Read().FindIndex(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
