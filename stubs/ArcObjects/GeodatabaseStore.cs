// Stand-in for the file geodatabase of ArcObjects (ESRI.ArcGIS.Geodatabase coclasses, DataSourcesGDB factories):
// a plain file-backed store. A workspace is a folder (a file geodatabase a folder named *.gdb), a feature dataset a
// sub-folder holding a "_dataset.sr" file with its spatial reference code, a feature class one "<name>.fc" text file,
// a table one "<name>.tab" text file, a terrain/raster/mosaic dataset a "<name>.terrain"/".raster"/".mosaic" text file.
// A .fc/.tab file: line 1 "#<kind>\t<key>=<value>..." (geometry type, srid, shape field), line 2 the fields
// ("name:type:length"), then one row per line (tab separated, geometry as WKT, "LINESTRING M"/"ZM" where the shape carries measures, "\N" for null).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.GeoDatabaseExtensions;

namespace ESRI.ArcGIS.Geodatabase
{
    internal static class Store
    {
        internal const string FeatureClassExt = ".fc";
        internal const string TableExt = ".tab";
        internal const string TerrainExt = ".terrain";
        internal const string RasterExt = ".raster";
        internal const string MosaicExt = ".mosaic";
        internal const string DatasetSrFile = "_dataset.sr";

        internal static string Norm(string path) { return path.Replace('\\', '/').TrimEnd('/'); }

        internal static COMException NotFound(string what) { return new COMException("Object not found: " + what, unchecked((int)0x80040351)); }

        internal static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        internal static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        internal static ISpatialReference Sr(int code) { return code == 0 ? null : new SpatialReferenceEnvironmentClass().CreateSpatialReference(code); }

        /// <summary>
        /// Only the factory code is kept, so a spatial reference without one (code 0) is stored and
        /// read back as no spatial reference. Its tolerances and domains are also lost, unlike in a
        /// real geodatabase.
        /// </summary>
        internal static int Code(ISpatialReference sr) { return sr == null ? 0 : sr.FactoryCode; }
    }

    // ---- factories ----------------------------------------------------------------------

    public partial class WorkspaceNameClass : IWorkspaceName, IName
    {
        public string PathName { get; set; }
        public object Open() { return new Workspace(PathName); }
    }

    /// <summary>The workspace: a folder.</summary>
    public partial class Workspace : IWorkspace, IWorkspace2, IFeatureWorkspace, IDataset, IWorkspaceEdit, IDatabaseCompact,
        IWorkspaceProperties, IRasterWorkspaceEx, IName, IWorkspaceName
    {
        private readonly string _path;
        private bool _editing;

        public Workspace(string path)
        {
            _path = Store.Norm(path);
            if (!Directory.Exists(_path)) throw Store.NotFound(path);
        }

        public string PathName { get { return _path; } }
        public string Name { get { return Path.GetFileName(_path); } }
        public esriDatasetType Type { get { return esriDatasetType.esriDTContainer; } }
        public string Category { get { return _path.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase) ? "File Geodatabase" : "Folder"; } }
        IWorkspace IDataset.Workspace { get { return this; } }
        public IName FullName { get { return this; } }
        public object Open() { return this; }
        public IEnumDataset Subsets { get { return get_Datasets(esriDatasetType.esriDTAny); } }
        public bool CanDelete() { return false; }
        public void Delete() { throw new NotSupportedException("A workspace is not deleted through the stand-in."); }
        public bool CanRename() { return false; }
        public void Rename(string name) { throw new NotSupportedException("A workspace is not renamed through the stand-in."); }

        /// <summary>Top-level datasets of the workspace folder (feature datasets, classes, tables, rasters, mosaics).</summary>
        internal IEnumerable<StoreDataset> Children(string folder, FeatureDatasetImpl parent)
        {
            var list = new List<StoreDataset>();
            if (parent == null)
            {
                foreach (var dir in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
                    if (File.Exists(Path.Combine(dir, Store.DatasetSrFile))) list.Add(new FeatureDatasetImpl(this, dir));
            }
            foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == Store.FeatureClassExt || ext == Store.TableExt) list.Add(new TableImpl(this, parent, file));
                else if (ext == Store.TerrainExt) list.Add(new TerrainImpl(this, parent, file));
                else if (ext == Store.RasterExt) list.Add(new RasterImpl(this, parent, file));
                else if (ext == Store.MosaicExt) list.Add(new MosaicImpl(this, parent, file));
            }
            return list;
        }

        internal IEnumerable<StoreDataset> AllDatasets()
        {
            foreach (var d in Children(_path, null))
            {
                yield return d;
                var fd = d as FeatureDatasetImpl;
                if (fd != null) foreach (var s in Children(fd.FolderPath, fd)) yield return s;
            }
        }

        internal StoreDataset Find(string name, Func<StoreDataset, bool> kind)
        {
            string n = Store.Norm(name);
            if (n.Contains("/")) n = n.Substring(n.LastIndexOf('/') + 1);
            return AllDatasets().FirstOrDefault(d => kind(d) && string.Equals(d.Name, n, StringComparison.OrdinalIgnoreCase));
        }

        internal static bool OfType(StoreDataset d, esriDatasetType type)
        {
            if (type == esriDatasetType.esriDTAny) return true;
            if (type == esriDatasetType.esriDTTable) return d.Type == esriDatasetType.esriDTTable || d.Type == esriDatasetType.esriDTFeatureClass;
            return d.Type == type;
        }

        public IEnumDataset get_Datasets(esriDatasetType datasetType)
        {
            return new EnumDataset(Children(_path, null).Where(d => OfType(d, datasetType) && (datasetType != esriDatasetType.esriDTTable || d.Type == esriDatasetType.esriDTTable)));
        }

        public IEnumDatasetName get_DatasetNames(esriDatasetType datasetType) { return new EnumDataset(((EnumDataset)get_Datasets(datasetType)).Items); }
        public DatasetTypeIndexer<IEnumDatasetName> DatasetNames { get { return new DatasetTypeIndexer<IEnumDatasetName>(get_DatasetNames); } }

        public bool get_NameExists(esriDatasetType datasetType, string name) { return Find(name, d => OfType(d, datasetType)) != null; }
        public NameExistsIndexer NameExists { get { return new NameExistsIndexer(get_NameExists); } }

        public IFeatureClass OpenFeatureClass(string name)
        {
            var d = Find(name, x => x.Type == esriDatasetType.esriDTFeatureClass);
            if (d == null) throw Store.NotFound(name);
            return (IFeatureClass)d;
        }

        public ITable OpenTable(string name)
        {
            var d = Find(name, x => x is TableImpl);
            if (d == null) throw Store.NotFound(name);
            return (ITable)d;
        }

        public IFeatureDataset OpenFeatureDataset(string name)
        {
            var d = Find(name, x => x.Type == esriDatasetType.esriDTFeatureDataset);
            if (d == null) throw Store.NotFound(name);
            return (IFeatureDataset)d;
        }

        public IRasterDataset OpenRasterDataset(string name)
        {
            var d = Find(name, x => x.Type == esriDatasetType.esriDTRasterDataset);
            if (d == null) throw Store.NotFound(name);
            return (IRasterDataset)d;
        }

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            // The clsid, extClsid, featureType and configKeyword arguments are ignored here.
            // ArcObjects uses them for the class's behaviour and storage.
            return TableImpl.Create(this, null, _path, name, fields, shapeFieldName);
        }

        public ITable CreateTable(string name, IFields fields, UID clsid, UID extClsid, string configKeyword)
        {
            // The clsid, extClsid and configKeyword arguments are ignored here, unlike ArcObjects.
            return TableImpl.Create(this, null, _path, name, fields, null);
        }

        /// <summary>Creates a feature dataset (a sub-folder) with the given spatial reference.</summary>
        public IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference)
        {
            // A name already in use is not refused: the folder is reused and its spatial reference
            // file is overwritten, where ArcObjects raises an error.
            string dir = Path.Combine(_path, name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, Store.DatasetSrFile), Store.Code(spatialReference).ToString(CultureInfo.InvariantCulture));
            return new FeatureDatasetImpl(this, dir);
        }

        // Edits are written at once; an edit session only marks the state.
        public void StartEditing(bool withUndoRedo) { _editing = true; }
        public void StartEditOperation() { }
        public void StopEditOperation() { }
        /// <summary>
        /// saveEdits is ignored, so edits made since StartEditing stay on disk even after
        /// StopEditing(false), which in ArcObjects discards them.
        /// </summary>
        public void StopEditing(bool saveEdits) { _editing = false; }
        public bool IsBeingEdited() { return _editing; }

        public bool CanCompact() { return true; }
        /// <summary>
        /// Compact does nothing here, while ArcObjects rewrites the geodatabase files to reclaim
        /// space.
        /// </summary>
        public void Compact() { }

        public IWorkspaceProperty get_Property(esriWorkspacePropertyGroupType groupType, int propType) { return new WorkspacePropertyImpl(); }
    }

    /// <summary>Properties of the file store: none is supported (no limit on where clauses).</summary>
    public partial class WorkspacePropertyImpl : IWorkspaceProperty
    {
        public bool IsSupported { get { return false; } }
        public object PropertyValue { get { return null; } }
    }

    public partial class EnumDataset : IEnumDataset, IEnumDatasetName
    {
        internal readonly List<StoreDataset> Items;
        private int _pos;
        internal EnumDataset(IEnumerable<StoreDataset> items) { Items = items.ToList(); }
        public IDataset Next() { return _pos < Items.Count ? Items[_pos++] : null; }
        IDatasetName IEnumDatasetName.Next() { return _pos < Items.Count ? Items[_pos++] : null; }
        public void Reset() { _pos = 0; }
    }

    /// <summary>Common part of the datasets in the store.</summary>
    public abstract partial class StoreDataset : IDataset, IDatasetName, IName, IGeoDataset, IGeoDatasetSchemaEdit, ISchemaLock
    {
        protected StoreDataset(Workspace workspace, FeatureDatasetImpl parent, string path)
        {
            Ws = workspace;
            Parent = parent;
            FilePath = Store.Norm(path);
        }

        internal Workspace Ws { get; private set; }
        internal FeatureDatasetImpl Parent { get; private set; }
        internal string FilePath { get; set; }

        public virtual string Name { get { return Path.GetFileNameWithoutExtension(FilePath); } }
        public abstract esriDatasetType Type { get; }
        /// <summary>
        /// The text is built from the enum name minus its "esriDT" prefix: a feature class gives
        /// "File Geodatabase FeatureClass", where ArcObjects shows "File Geodatabase Feature Class"
        /// with a space.
        /// </summary>
        public virtual string Category { get { return "File Geodatabase " + Type.ToString().Substring(6); } }
        public IWorkspace Workspace { get { return Ws; } }
        public IName FullName { get { return this; } }
        public virtual object Open() { return this; }
        public virtual IEnumDataset Subsets { get { return new EnumDataset(new StoreDataset[0]); } }
        public virtual IEnumDatasetName SubsetNames { get { return (IEnumDatasetName)Subsets; } }
        public virtual bool CanDelete() { return true; }
        public virtual void Delete() { File.Delete(FilePath); }
        public bool CanRename() { return true; }
        public virtual void Rename(string name)
        {
            string target = Path.Combine(Path.GetDirectoryName(FilePath), name + Path.GetExtension(FilePath));
            File.Move(FilePath, target);
            FilePath = Store.Norm(target);
        }

        internal abstract int Srid { get; set; }
        public ISpatialReference SpatialReference { get { return Store.Sr(Srid); } }
        /// <summary>
        /// This base extent is an empty envelope carrying only the spatial reference, whatever data
        /// the dataset holds. ArcObjects gives the data's actual extent.
        /// </summary>
        public virtual IEnvelope Extent { get { return new EnvelopeClass { SpatialReference = SpatialReference }; } }
        public bool CanAlterSpatialReference { get { return true; } }
        public virtual void AlterSpatialReference(ISpatialReference spatialReference) { Srid = Store.Code(spatialReference); }
        /// <summary>
        /// No lock is taken or checked here, so a second exclusive lock never fails. ArcObjects
        /// raises an error when another holder has a lock.
        /// </summary>
        public void ChangeSchemaLock(esriSchemaLock schemaLock) { }

        public override bool Equals(object obj) { var o = obj as StoreDataset; return o != null && o.FilePath == FilePath; }
        public override int GetHashCode() { return FilePath.GetHashCode(); }
    }

    /// <summary>A feature dataset: a sub-folder of the workspace.</summary>
    public partial class FeatureDatasetImpl : StoreDataset, IFeatureDataset
    {
        internal FeatureDatasetImpl(Workspace ws, string folder) : base(ws, null, folder) { }
        internal string FolderPath { get { return FilePath; } }
        public override string Name { get { return Path.GetFileName(FilePath); } }
        public override esriDatasetType Type { get { return esriDatasetType.esriDTFeatureDataset; } }
        public override IEnumDataset Subsets { get { return new EnumDataset(Ws.Children(FilePath, this)); } }
        public override void Delete() { Directory.Delete(FilePath, true); }
        public override void Rename(string name)
        {
            string target = Path.Combine(Path.GetDirectoryName(FilePath), name);
            Directory.Move(FilePath, target);
            FilePath = Store.Norm(target);
        }

        internal override int Srid
        {
            get { int c; return int.TryParse(File.ReadAllText(Path.Combine(FilePath, Store.DatasetSrFile)).Trim(), out c) ? c : 0; }
            set { File.WriteAllText(Path.Combine(FilePath, Store.DatasetSrFile), value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>The classes of a feature dataset share its spatial reference.</summary>
        public override void AlterSpatialReference(ISpatialReference spatialReference)
        {
            Srid = Store.Code(spatialReference);
            foreach (var d in Ws.Children(FilePath, this)) d.AlterSpatialReference(spatialReference);
        }

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            return TableImpl.Create(Ws, this, FilePath, name, fields, shapeFieldName);
        }
    }

    /// <summary>A marker dataset (terrain, raster, mosaic): a text file holding "srid=" and further "key=value" lines.</summary>
    public abstract partial class MarkerDataset : StoreDataset
    {
        protected MarkerDataset(Workspace ws, FeatureDatasetImpl parent, string path) : base(ws, parent, path) { }

        internal Dictionary<string, string> Read()
        {
            return File.ReadAllLines(FilePath).Where(l => l.Contains("=")).GroupBy(l => l.Substring(0, l.IndexOf('=')))
                .ToDictionary(g => g.Key, g => g.Last().Substring(g.Key.Length + 1));
        }

        internal void Write(Dictionary<string, string> values)
        {
            File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "=" + kv.Value).ToArray());
        }

        internal override int Srid
        {
            get
            {
                if (Parent != null) return Parent.Srid;
                string v; int c;
                return Read().TryGetValue("srid", out v) && int.TryParse(v, out c) ? c : 0;
            }
            set
            {
                var values = Read();
                values["srid"] = value.ToString(CultureInfo.InvariantCulture);
                Write(values);
            }
        }
    }

    public partial class TerrainImpl : MarkerDataset, ITerrain
    {
        internal TerrainImpl(Workspace ws, FeatureDatasetImpl parent, string path) : base(ws, parent, path) { }
        public override esriDatasetType Type { get { return esriDatasetType.esriDTTerrain; } }

        private List<string> SourceNames
        {
            get { string v; return Read().TryGetValue("sources", out v) && v.Length > 0 ? v.Split(';').ToList() : new List<string>(); }
        }

        public int DataSourceCount { get { return SourceNames.Count; } }

        public ITerrainDataSource get_DataSource(int index)
        {
            var fc = (TableImpl)Ws.OpenFeatureClass(SourceNames[index]);
            return new TerrainDataSourceImpl { FeatureClassID = fc.FeatureClassID, SourceName = fc.Name };
        }

        public bool IsDirty { get { string v; return Read().TryGetValue("dirty", out v) && v == "1"; } }
        /// <summary>
        /// This is always true here, while ArcObjects reports whether the terrain's definition is
        /// valid.
        /// </summary>
        public bool IsValid { get { return true; } }
    }

    public partial class TerrainDataSourceImpl : ITerrainDataSource
    {
        public int FeatureClassID { get; set; }
        public string SourceName { get; set; }
    }

    public partial class RasterImpl : MarkerDataset, IRasterDataset3
    {
        internal RasterImpl(Workspace ws, FeatureDatasetImpl parent, string path) : base(ws, parent, path) { }
        public override esriDatasetType Type { get { return esriDatasetType.esriDTRasterDataset; } }
    }

    public partial class MosaicImpl : MarkerDataset, IMosaicDataset
    {
        internal MosaicImpl(Workspace ws, FeatureDatasetImpl parent, string path) : base(ws, parent, path) { }
        public override esriDatasetType Type { get { return esriDatasetType.esriDTMosaicDataset; } }
    }
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
    using ESRI.ArcGIS.Geodatabase;

    /// <summary>Stand-in for the file geodatabase workspace factory: a workspace is a folder.</summary>
    public partial class FileGDBWorkspaceFactoryClass : IWorkspaceFactory
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            // An existing folder is reused without error, and the name is used as given.
            string path = Path.Combine(parentDirectory, name);
            Directory.CreateDirectory(path);
            return new WorkspaceNameClass { PathName = Store.Norm(path) };
        }

        /// <summary>
        /// Any existing folder counts as a workspace here, not only a file geodatabase folder as in
        /// ArcObjects.
        /// </summary>
        public bool IsWorkspace(string fileName) { return !string.IsNullOrEmpty(fileName) && Directory.Exists(Store.Norm(fileName)); }

        public IWorkspace OpenFromFile(string fileName, int hWnd) { return new Workspace(fileName); }
    }

    /// <summary>Stand-in for the scratch workspace factory: a scratch.gdb folder in the temp folder.</summary>
    public partial class FileGDBScratchWorkspaceFactoryClass : IScratchWorkspaceFactory
    {
        public IWorkspace DefaultScratchWorkspace
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), "scratch.gdb");
                Directory.CreateDirectory(path);
                return new Workspace(path);
            }
        }
    }
}
