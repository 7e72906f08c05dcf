// Stand-in for ArcObjects namespace ESRI.ArcGIS.Carto: only the types and members the project's code calls.
// A map is a list of layers; a layer file is a text file, one layer a line, indented by tabs under its group:
// "<kind>\t<name>[\t<data source type>]" with kind Group, Feature, Terrain, Raster or Mosaic; a feature layer on a
// dataset adds "\t<dataset path>", and with a table joined "\t<table path>\t<table field>\t<layer field>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.GeoDatabaseExtensions;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public enum esriViewDrawPhase { esriViewNone = 0, esriViewBackground = 1, esriViewGeography = 2, esriViewGeoSelection = 4, esriViewGraphics = 8 }

    public partial interface ILayer
    {
        string Name { get; set; }
        bool Visible { get; set; }
        bool Valid { get; }
    }

    public partial interface ILayerGeneralProperties
    {
        string LayerDescription { get; set; }
    }

    public partial interface ILayerExtensions
    {
        int ExtensionCount { get; }
        object get_Extension(int index);
        void AddExtension(object extension);
    }

    public partial interface IServerLayerExtension
    {
        IPropertySet ServerProperties { get; set; }
    }

    public partial class ServerLayerExtensionClass : IServerLayerExtension
    {
        public IPropertySet ServerProperties { get; set; }
    }

    public partial interface IDataLayer
    {
        bool Connect(IName pOptRepairName);
    }

    public partial interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
        string DataSourceType { get; set; }
        IEnvelope AreaOfInterest { get; }
    }

    public partial interface IFeatureRenderer { }

    public partial interface IGeoFeatureLayer : IFeatureLayer
    {
        IFeatureRenderer Renderer { get; set; }
        bool DisplayAnnotation { get; set; }
        IFeatureClass DisplayFeatureClass { get; }
    }

    public partial interface IDisplayRelationshipClass
    {
        void DisplayRelationshipClass(IRelationshipClass relationshipClass, esriJoinType joinType);
        IRelationshipClass RelationshipClass { get; }
    }

    public partial interface ICompositeLayer
    {
        int Count { get; }
        ILayer get_Layer(int index);
    }

    public partial interface IGroupLayer : ILayer
    {
        void Add(ILayer layer);
        void Delete(ILayer layer);
        void Clear();
    }

    public partial interface ITerrainRenderer
    {
        bool CanRender();
        object Tin { get; }
    }

    public partial interface TinElevationRenderer : ITerrainRenderer { }

    public partial interface ITinColorRampRenderer
    {
        int BreakCount { get; }
        double MinimumBreak { get; set; }
        bool SortClassesAscending { get; }
        void set_Break(int index, double value);
        void set_Label(int index, string label);
        void set_Description(int index, string description);
    }

    public partial interface IClassBreaksUIProperties
    {
        INumberFormat NumberFormat { get; }
        void set_LowBreak(int index, double value);
    }

    public partial interface IDataSampling { }

    public enum esriTinHistogramType { esriTinHistogramArea = 1 }

    public partial interface IHistogram
    {
        void GetHistogram(out object doubleArrayValues, out object longArrayFrequencies);
    }

    /// <summary>Histogram of a TIN: the stand-in holds no surface, so the histogram is empty.</summary>
    public partial class TinHistogramClass : IHistogram
    {
        public esriTinHistogramType HistogramType { get; set; }
        public object Tin { get; set; }
        public IDataSampling Sampling { get; set; }
        public void GetHistogram(out object doubleArrayValues, out object longArrayFrequencies)
        {
            doubleArrayValues = new double[0];
            longArrayFrequencies = new int[0];
        }
    }

    public partial interface ITerrainLayer : ILayer
    {
        ITerrain Terrain { get; set; }
        ISpatialReference SpatialReference { set; }
        int RendererCount { get; }
        object GetRenderer(int index);
    }

    public partial interface IRasterLayer : ILayer
    {
        void CreateFromDataset(IRasterDataset rasterDataset);
    }

    public partial interface IMosaicLayer : ILayer
    {
        void CreateFromMosaicDataset(IMosaicDataset mosaicDataset);
    }

    public partial interface IEnumLayer
    {
        ILayer Next();
        void Reset();
    }

    public partial interface IMap
    {
        int LayerCount { get; }
        ILayer get_Layer(int index);
        IEnumLayer get_Layers(UID uid, bool recursive);
        void AddLayer(ILayer layer);
        void MoveLayer(ILayer layer, int toIndex);
        void DeleteLayer(ILayer layer);
        void ClearLayers();
        ISpatialReference SpatialReference { get; set; }
    }

    public partial interface IActiveView
    {
        IScreenDisplay ScreenDisplay { get; }
        IEnvelope Extent { get; set; }
        void Refresh();
        void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope);
    }

    public partial interface ILayerFile
    {
        ILayer Layer { get; }
        bool get_IsLayerFile(string fileName);
        bool get_IsPresent(string fileName);
        void Open(string fileName);
        void New(string fileName);
        void ReplaceContents(ILayer layer);
        void Save();
    }

    // ---- implementation -----------------------------------------------------------------

    public abstract partial class LayerBase : ILayer, ILayerGeneralProperties, ILayerExtensions
    {
        private readonly List<object> _extensions = new List<object>();
        protected LayerBase() { Visible = true; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public abstract bool Valid { get; }
        public string LayerDescription { get; set; }
        public int ExtensionCount { get { return _extensions.Count; } }
        public object get_Extension(int index) { return _extensions[index]; }
        public void AddExtension(object extension) { _extensions.Add(extension); }
        internal abstract string Kind { get; }
        internal virtual string Extra { get { return null; } }
    }

    public partial class FeatureLayerClass : LayerBase, IGeoFeatureLayer, IDataLayer, IDisplayRelationshipClass, IGeoDataset
    {
        public FeatureLayerClass() { DataSourceType = "File Geodatabase Feature Class"; }
        public IFeatureClass FeatureClass { get; set; }
        public string DataSourceType { get; set; }
        public override bool Valid { get { return FeatureClass != null; } }
        public IEnvelope AreaOfInterest { get { return FeatureClass == null ? new EnvelopeClass() : ((IGeoDataset)FeatureClass).Extent; } }
        public IFeatureRenderer Renderer { get; set; }
        public bool DisplayAnnotation { get; set; }
        public IFeatureClass DisplayFeatureClass { get { return FeatureClass; } }
        public IRelationshipClass RelationshipClass { get; private set; }
        /// <summary>
        /// The join type is ignored and the relationship class is simply kept, so inner and left
        /// outer joins behave alike; ArcObjects displays the join with the given type.
        /// </summary>
        public void DisplayRelationshipClass(IRelationshipClass relationshipClass, esriJoinType joinType) { RelationshipClass = relationshipClass; }
        /// <summary>
        /// The repair name is ignored: the layer reports connected exactly when it has a feature
        /// class, while ArcObjects tries to reconnect the data source.
        /// </summary>
        public bool Connect(IName pOptRepairName) { return FeatureClass != null; }
        public ISpatialReference SpatialReference { get { return FeatureClass == null ? null : ((IGeoDataset)FeatureClass).SpatialReference; } }
        public IEnvelope Extent { get { return AreaOfInterest; } }
        internal override string Kind { get { return "Feature"; } }
        internal override string Extra
        {
            get
            {
                var source = FeatureClass as StoreDataset;
                if (source == null) return DataSourceType;
                var join = RelationshipClass as RelationshipClassImpl;
                var table = join == null ? null : join.OriginClass as StoreDataset;
                return DataSourceType + "\t" + Path.ChangeExtension(source.FilePath, null)
                    + (table == null ? "" : "\t" + Path.ChangeExtension(table.FilePath, null) + "\t" + join.OriginPrimaryKey + "\t" + join.OriginForeignKey);
            }
        }
    }

    public partial class GroupLayerClass : LayerBase, IGroupLayer, ICompositeLayer
    {
        internal readonly List<ILayer> Layers = new List<ILayer>();
        public override bool Valid { get { return true; } }
        public int Count { get { return Layers.Count; } }
        public ILayer get_Layer(int index) { return Layers[index]; }
        public void Add(ILayer layer) { Layers.Add(layer); }
        public void Delete(ILayer layer) { Layers.Remove(layer); }
        public void Clear() { Layers.Clear(); }
        internal override string Kind { get { return "Group"; } }
    }

    public partial class TerrainLayerClass : LayerBase, ITerrainLayer, IDataLayer
    {
        public ITerrain Terrain { get; set; }
        /// <summary>
        /// The assigned spatial reference is dropped, unlike ArcObjects, where the terrain layer
        /// takes it on.
        /// </summary>
        public ISpatialReference SpatialReference { set { } }
        /// <summary>
        /// No renderers exist here, so RendererCount is always 0 and GetRenderer throws for every
        /// index; a real terrain layer holds its renderers.
        /// </summary>
        public int RendererCount { get { return 0; } }
        public object GetRenderer(int index) { throw new ArgumentOutOfRangeException("index"); }
        public override bool Valid { get { return Terrain != null; } }
        public bool Connect(IName pOptRepairName) { return Terrain != null; }
        internal override string Kind { get { return "Terrain"; } }
    }

    public partial class RasterLayerClass : LayerBase, IRasterLayer
    {
        public IRasterDataset Dataset { get; private set; }
        public void CreateFromDataset(IRasterDataset rasterDataset) { Dataset = rasterDataset; }
        public override bool Valid { get { return Dataset != null; } }
        internal override string Kind { get { return "Raster"; } }
    }

    public partial class MosaicLayerClass : LayerBase, IMosaicLayer
    {
        public IMosaicDataset Dataset { get; private set; }
        public void CreateFromMosaicDataset(IMosaicDataset mosaicDataset) { Dataset = mosaicDataset; }
        public override bool Valid { get { return Dataset != null; } }
        internal override string Kind { get { return "Mosaic"; } }
    }

    public partial class EnumLayerImpl : IEnumLayer
    {
        private readonly List<ILayer> _items;
        private int _pos;
        internal EnumLayerImpl(IEnumerable<ILayer> items) { _items = items.ToList(); }
        public ILayer Next() { return _pos < _items.Count ? _items[_pos++] : null; }
        public void Reset() { _pos = 0; }
    }

    /// <summary>The focus map: an ordered list of layers (index 0 on top).</summary>
    public partial class MapClass : IMap, IActiveView
    {
        internal readonly List<ILayer> Layers = new List<ILayer>();
        private readonly ScreenDisplayImpl _display = new ScreenDisplayImpl();

        public int LayerCount { get { return Layers.Count; } }
        public ILayer get_Layer(int index) { return Layers[index]; }

        /// <summary>Layers of the kind the UID names ({E156D7E5-...} feature layers, {EDAD6644-...} group layers), else all.</summary>
        public IEnumLayer get_Layers(UID uid, bool recursive)
        {
            var all = new List<ILayer>();
            Collect(Layers, recursive, all);
            // Any UID other than the two listed, as well as null, returns every layer, whereas
            // ArcObjects filters by whichever layer interface the UID names, such as
            // IGeoFeatureLayer or IDataLayer.
            string kind = uid == null ? null : Convert.ToString(uid.Value).ToUpperInvariant();
            if (kind == "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}") all = all.Where(l => l is IFeatureLayer).ToList();
            else if (kind == "{EDAD6644-1810-11D1-86AE-0000F8751720}") all = all.Where(l => l is IGroupLayer).ToList();
            return new EnumLayerImpl(all);
        }

        private static void Collect(IEnumerable<ILayer> layers, bool recursive, List<ILayer> result)
        {
            foreach (var l in layers)
            {
                result.Add(l);
                if (recursive && l is GroupLayerClass) Collect(((GroupLayerClass)l).Layers, true, result);
            }
        }

        public void AddLayer(ILayer layer) { Layers.Insert(0, layer); }
        public void MoveLayer(ILayer layer, int toIndex) { Layers.Remove(layer); Layers.Insert(Math.Min(toIndex, Layers.Count), layer); }
        public void DeleteLayer(ILayer layer) { Layers.Remove(layer); }
        public void ClearLayers() { Layers.Clear(); }
        public ISpatialReference SpatialReference { get; set; }

        public IScreenDisplay ScreenDisplay { get { return _display; } }
        public IEnvelope Extent
        {
            get { return _display.VisibleBounds; }
            set { _display.VisibleBounds = value; }
        }
        /// <summary>
        /// Neither refresh draws anything; in ArcObjects both repaint the view, the whole of it or
        /// just the given phase and envelope.
        /// </summary>
        public void Refresh() { }
        public void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope) { }
    }

    public partial class LayerFileClass : ILayerFile
    {
        private string _fileName;
        public ILayer Layer { get; private set; }

        public bool get_IsLayerFile(string fileName) { return fileName != null && fileName.EndsWith(".lyr", StringComparison.OrdinalIgnoreCase); }
        public bool get_IsPresent(string fileName) { return File.Exists(fileName); }

        public void Open(string fileName)
        {
            _fileName = fileName;
            Layer = Read(File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).ToList());
        }

        public void New(string fileName) { _fileName = fileName; Layer = null; }
        public void ReplaceContents(ILayer layer) { Layer = layer; }

        public void Save()
        {
            var sb = new StringBuilder();
            if (Layer != null) Write((LayerBase)Layer, 0, sb);
            File.WriteAllText(_fileName, sb.ToString());
        }

        /// <summary>
        /// Only kind, name and Extra are written; raster, mosaic and terrain layers have no Extra,
        /// so their data sources are lost and they read back invalid, and visibility, description
        /// and layer extensions are not kept either, whereas an ArcMap layer file keeps each
        /// layer's data source, visibility and symbology.
        /// </summary>
        private static void Write(LayerBase layer, int depth, StringBuilder sb)
        {
            sb.Append(new string('\t', depth)).Append(layer.Kind).Append('\t').Append(layer.Name);
            if (layer.Extra != null) sb.Append('\t').Append(layer.Extra);
            sb.Append('\n');
            var group = layer as GroupLayerClass;
            if (group != null) foreach (var child in group.Layers) Write((LayerBase)child, depth + 1, sb);
        }

        private static ILayer Read(List<string> lines)
        {
            int pos = 0;
            return lines.Count == 0 ? null : ReadLayer(lines, ref pos);
        }

        private static ILayer ReadLayer(List<string> lines, ref int pos)
        {
            string line = lines[pos];
            int depth = line.Length - line.TrimStart('\t').Length;
            var parts = line.Trim('\t').Split('\t');
            pos++;
            LayerBase layer;
            switch (parts[0])
            {
                case "Group":
                    var group = new GroupLayerClass();
                    while (pos < lines.Count && lines[pos].Length - lines[pos].TrimStart('\t').Length > depth) group.Add(ReadLayer(lines, ref pos));
                    layer = group;
                    break;
                case "Terrain": layer = new TerrainLayerClass(); break;
                case "Raster": layer = new RasterLayerClass(); break;
                case "Mosaic": layer = new MosaicLayerClass(); break;
                default:
                    var fl = new FeatureLayerClass();
                    if (parts.Length > 2) fl.DataSourceType = parts[2];
                    if (parts.Length > 3) fl.FeatureClass = ESRI.ArcGIS.Geoprocessor.Target.Of(parts[3]).Existing as IFeatureClass;
                    if (parts.Length > 6)
                        fl.DisplayRelationshipClass(new RelationshipClassImpl { OriginClass = ESRI.ArcGIS.Geoprocessor.Target.Of(parts[4]).Existing as IObjectClass,
                            DestinationClass = fl.FeatureClass as IObjectClass, OriginPrimaryKey = parts[5], OriginForeignKey = parts[6] }, esriJoinType.esriLeftOuterJoin);
                    layer = fl;
                    break;
            }
            layer.Name = parts.Length > 1 ? parts[1] : string.Empty;
            return layer;
        }
    }
}
