// Stand-in for ArcObjects namespace ESRI.ArcGIS.Geodatabase: the members the older functions of Baseline.Core call
// (object id field name, selection sets, the Value/Field indexers, index lookup by name, field alias change).
using System;
using System.Collections.Generic;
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
