// Stand-in for ArcObjects namespace ESRI.ArcGIS.Geodatabase: only the types and members the project's code calls.
// The store behind them is plain and file-backed (see GeodatabaseStore.cs).
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Only some of the ArcObjects dataset types are here; others, such as relationship classes and
    /// topologies, are not.
    /// </summary>
    public enum esriDatasetType
    {
        esriDTAny = 1, esriDTContainer = 2, esriDTGeo = 3, esriDTFeatureDataset = 4, esriDTFeatureClass = 5,
        esriDTTable = 10, esriDTRasterDataset = 12, esriDTTerrain = 22, esriDTMosaicDataset = 31
    }

    /// <summary>
    /// The ArcObjects raster field type, number 9, is not here, so the numbering skips from blob to
    /// GUID.
    /// </summary>
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger = 0, esriFieldTypeInteger = 1, esriFieldTypeSingle = 2, esriFieldTypeDouble = 3,
        esriFieldTypeString = 4, esriFieldTypeDate = 5, esriFieldTypeOID = 6, esriFieldTypeGeometry = 7,
        esriFieldTypeBlob = 8, esriFieldTypeGUID = 10
    }

    public enum esriFeatureType { esriFTSimple = 1 }

    public enum esriSchemaLock { esriSharedSchemaLock = 1, esriExclusiveSchemaLock = 2 }

    public enum esriSpatialRelEnum
    {
        esriSpatialRelUndefined = 0, esriSpatialRelIntersects = 1, esriSpatialRelEnvelopeIntersects = 2,
        esriSpatialRelTouches = 4, esriSpatialRelOverlaps = 5, esriSpatialRelCrosses = 6, esriSpatialRelWithin = 7,
        esriSpatialRelContains = 8
    }

    public enum esriRelCardinality { esriRelCardinalityOneToOne = 1, esriRelCardinalityOneToMany = 2 }

    public enum esriJoinType { esriLeftOuterJoin = 0, esriLeftInnerJoin = 1 }

    public enum esriWorkspacePropertyGroupType { esriWorkspacePropertyGroup = 0 }

    public enum esriWorkspacePropertyType { esriWorkspacePropMaxWhereClauseLength = 5 }

    // ---- workspace ----------------------------------------------------------------------

    public partial interface IWorkspace
    {
        string PathName { get; }
        IEnumDataset get_Datasets(esriDatasetType datasetType);
        IEnumDatasetName get_DatasetNames(esriDatasetType datasetType);
        DatasetTypeIndexer<IEnumDatasetName> DatasetNames { get; }
    }

    public partial interface IWorkspace2
    {
        bool get_NameExists(esriDatasetType datasetType, string name);
        NameExistsIndexer NameExists { get; }
    }

    /// <summary>Gives the indexed property form (ws.DatasetNames[type]) of the callers.</summary>
    public sealed class DatasetTypeIndexer<T>
    {
        private readonly Func<esriDatasetType, T> _get;
        public DatasetTypeIndexer(Func<esriDatasetType, T> get) { _get = get; }
        public T this[esriDatasetType type] { get { return _get(type); } }
    }

    /// <summary>Gives the indexed property form (ws.NameExists[type, name]) of the callers.</summary>
    public sealed class NameExistsIndexer
    {
        private readonly Func<esriDatasetType, string, bool> _get;
        public NameExistsIndexer(Func<esriDatasetType, string, bool> get) { _get = get; }
        public bool this[esriDatasetType type, string name] { get { return _get(type, name); } }
    }

    public partial interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string name);
        ITable OpenTable(string name);
        IFeatureDataset OpenFeatureDataset(string name);
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
        ITable CreateTable(string name, IFields fields, UID clsid, UID extClsid, string configKeyword);
    }

    public partial interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StartEditOperation();
        void StopEditOperation();
        void StopEditing(bool saveEdits);
        bool IsBeingEdited();
    }

    public partial interface IDatabaseCompact
    {
        bool CanCompact();
        void Compact();
    }

    public partial interface IWorkspaceProperties
    {
        IWorkspaceProperty get_Property(esriWorkspacePropertyGroupType groupType, int propType);
    }

    public partial interface IWorkspaceProperty
    {
        bool IsSupported { get; }
        object PropertyValue { get; }
    }

    public partial interface IWorkspaceFactory
    {
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);
        bool IsWorkspace(string fileName);
        IWorkspace OpenFromFile(string fileName, int hWnd);
    }

    public partial interface IScratchWorkspaceFactory
    {
        IWorkspace DefaultScratchWorkspace { get; }
    }

    public partial interface IWorkspaceName
    {
        string PathName { get; }
    }

    // ---- datasets -----------------------------------------------------------------------

    public partial interface IDataset
    {
        string Name { get; }
        esriDatasetType Type { get; }
        string Category { get; }
        IWorkspace Workspace { get; }
        IName FullName { get; }
        IEnumDataset Subsets { get; }
        bool CanDelete();
        void Delete();
        bool CanRename();
        void Rename(string name);
    }

    public partial interface IDatasetName
    {
        string Name { get; }
        esriDatasetType Type { get; }
        IEnumDatasetName SubsetNames { get; }
    }

    public partial interface IEnumDataset
    {
        IDataset Next();
        void Reset();
    }

    public partial interface IEnumDatasetName
    {
        IDatasetName Next();
        void Reset();
    }

    public partial interface IFeatureDataset : IDataset
    {
        IEnumDataset Subsets { get; }
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }

    public partial interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
        IEnvelope Extent { get; }
    }

    public partial interface IGeoDatasetSchemaEdit
    {
        bool CanAlterSpatialReference { get; }
        void AlterSpatialReference(ISpatialReference spatialReference);
    }

    public partial interface ISchemaLock
    {
        void ChangeSchemaLock(esriSchemaLock schemaLock);
    }

    public partial interface IObjectClass
    {
        string AliasName { get; }
    }

    // ---- tables, rows, fields -----------------------------------------------------------

    public partial interface ITable
    {
        IFields Fields { get; }
        int FindField(string name);
        void AddField(IField field);
        void DeleteField(IField field);
        IIndexes Indexes { get; }
        IRowBuffer CreateRowBuffer();
        IRow CreateRow();
        IRow GetRow(int oid);
        ICursor Insert(bool useBuffering);
        ICursor Search(IQueryFilter queryFilter, bool recycling);
        ICursor Update(IQueryFilter queryFilter, bool recycling);
        int RowCount(IQueryFilter queryFilter);
        void DeleteSearchedRows(IQueryFilter queryFilter);
    }

    public partial interface IFeatureClass
    {
        IFields Fields { get; }
        int FindField(string name);
        void AddField(IField field);
        void DeleteField(IField field);
        IField AreaField { get; }
        IField LengthField { get; }
        int FeatureClassID { get; }
        IFeatureDataset FeatureDataset { get; }
        string ShapeFieldName { get; }
        esriGeometryType ShapeType { get; }
        string AliasName { get; }
        IFeatureBuffer CreateFeatureBuffer();
        IFeature CreateFeature();
        IFeature GetFeature(int oid);
        int FeatureCount(IQueryFilter queryFilter);
        IFeatureCursor Insert(bool useBuffering);
        IFeatureCursor Search(IQueryFilter queryFilter, bool recycling);
        IFeatureCursor Update(IQueryFilter queryFilter, bool recycling);
    }

    public partial interface IFeatureClassLoad
    {
        bool LoadOnlyMode { get; set; }
    }

    public partial interface IRowBuffer
    {
        IFields Fields { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
    }

    public partial interface IRow : IRowBuffer
    {
        int OID { get; }
        bool HasOID { get; }
        ITable Table { get; }
        void Store();
        void Delete();
    }

    public partial interface IFeatureBuffer : IRowBuffer
    {
        IGeometry Shape { get; set; }
    }

    public partial interface IFeature : IRow
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
        IObjectClass Class { get; }
    }

    public partial interface ICursor
    {
        IFields Fields { get; }
        int FindField(string name);
        IRow NextRow();
        object InsertRow(IRowBuffer buffer);
        void UpdateRow(IRow row);
        void DeleteRow();
        void Flush();
    }

    public partial interface IFeatureCursor
    {
        IFields Fields { get; }
        int FindField(string name);
        IFeature NextFeature();
        object InsertFeature(IFeatureBuffer buffer);
        void UpdateFeature(IFeature feature);
        void DeleteFeature();
        void Flush();
    }

    public partial interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        int Length { get; }
        bool Editable { get; }
        bool IsNullable { get; }
        IGeometryDef GeometryDef { get; }
    }

    public partial interface IFieldEdit : IField
    {
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        bool IsNullable_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
    }

    public partial interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        int FindField(string name);
    }

    public partial interface IFieldsEdit : IFields
    {
        void AddField(IField field);
        int FieldCount_2 { set; }
    }

    public partial interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        bool HasZ { get; }
        bool HasM { get; }
        ISpatialReference SpatialReference { get; }
    }

    public partial interface IGeometryDefEdit : IGeometryDef
    {
        esriGeometryType GeometryType_2 { set; }
        bool HasZ_2 { set; }
        bool HasM_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
        int GridCount_2 { set; }
    }

    public partial interface IIndex
    {
        string Name { get; }
        IFields Fields { get; }
    }

    public partial interface IIndexes
    {
        int IndexCount { get; }
        IEnumIndex FindIndexesByFieldName(string fieldName);
    }

    public partial interface IEnumIndex
    {
        IIndex Next();
        void Reset();
    }

    public partial interface IQueryFilter
    {
        string WhereClause { get; set; }
        string SubFields { get; set; }
    }

    public partial interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        string GeometryField { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
    }

    public partial class QueryFilterClass : IQueryFilter
    {
        public string WhereClause { get; set; }
        /// <summary>
        /// SubFields starts as null in this stub, while a new ArcObjects query filter starts with
        /// "*", meaning all fields.
        /// </summary>
        public string SubFields { get; set; }
    }

    public partial class SpatialFilterClass : ISpatialFilter
    {
        public string WhereClause { get; set; }
        /// <summary>
        /// As in QueryFilterClass, SubFields starts as null here rather than the ArcObjects default
        /// of "*".
        /// </summary>
        public string SubFields { get; set; }
        public IGeometry Geometry { get; set; }
        public string GeometryField { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; }
    }

    public partial interface ITableSort
    {
        ITable Table { get; set; }
        IQueryFilter QueryFilter { get; set; }
        string Fields { get; set; }
        void set_Ascending(string field, bool ascending);
        void Sort(ITrackCancel trackCancel);
        ICursor Rows { get; }
    }

    // ---- relationships ------------------------------------------------------------------

    public partial interface IRelationshipClass
    {
        IObjectClass OriginClass { get; }
        IObjectClass DestinationClass { get; }
    }

    public partial interface IMemoryRelationshipClassFactory
    {
        IRelationshipClass Open(string name, IObjectClass originClass, string originPrimaryKey, IObjectClass destinationClass,
            string originForeignKey, string forwardLabel, string backwardLabel, esriRelCardinality cardinality);
    }
}
