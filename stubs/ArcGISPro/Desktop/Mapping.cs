// Stand-in for ArcGIS.Desktop.Mapping (ArcGIS Pro SDK): the active map view, its map, layers and
// standalone tables, layer documents (.lyrx) and the layer factory. The map is a plain list.
using ArcGIS.Core.CIM;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;

namespace ArcGIS.Desktop.Mapping
{
    public enum ConnectionStatus { Connected, Broken }

    public interface ILayerContainer
    {
        IReadOnlyList<Layer> Layers { get; }
    }

    public interface ILayerContainerEdit : ILayerContainer { }

    public partial class MapMember
    {
        public string Name { get; set; } = "";
        internal string? DataPath { get; set; }
        public Uri GetPath() => new(DataPath ?? ("memory/" + Name), UriKind.RelativeOrAbsolute);
    }

    public class Layer : MapMember
    {
        internal CIMDefinition Definition { get; set; } = new CIMBaseLayer();
        public ILayerContainer? Parent { get; internal set; }
        public ConnectionStatus ConnectionStatus => DataPath == null || FileStore.FindDatasetFile(DataPath) != null || Directory.Exists(DataPath) ? ConnectionStatus.Connected : ConnectionStatus.Broken;
        public CIMDefinition GetDefinition() => Definition;
        public Map? Map { get; internal set; }
    }

    public class GroupLayer : Layer, ILayerContainerEdit
    {
        internal List<Layer> Children { get; } = new();
        public IReadOnlyList<Layer> Layers => Children;
        public IReadOnlyList<Layer> GetLayersAsFlattenedList() => Flatten(Children).ToList();
        internal static IEnumerable<Layer> Flatten(IEnumerable<Layer> layers) =>
            layers.SelectMany(l => new[] { l }.Concat(l is GroupLayer g ? Flatten(g.Children) : Enumerable.Empty<Layer>()));
    }

    public partial class FeatureLayer : Layer
    {
        private CIMDataConnection? _connection;

        public FeatureClass? GetFeatureClass()
        {
            if (DataPath == null) return null;
            var file = FileStore.FindDatasetFile(DataPath);
            if (file == null) return null;
            using var gdb = new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(WorkspaceOf(file))));
            return gdb.OpenDataset<FeatureClass>(Path.GetFileNameWithoutExtension(file));
        }

        private static string WorkspaceOf(string file)
        {
            var folder = Path.GetDirectoryName(file)!;
            return File.Exists(Path.Combine(folder, FileStore.DatasetInfoFile)) ? Path.GetDirectoryName(folder)! : folder;
        }

        public RowCursor Search(QueryFilter? filter = null) => GetFeatureClass()?.Search(filter) ?? throw new InvalidOperationException("The layer has no data source.");

        /// <summary>
        /// The validate argument is ignored here, and only a CIMStandardDataConnection changes the
        /// data path, so any other connection type leaves the layer reading its old data, unlike
        /// ArcGIS Pro, which repoints the layer.
        /// </summary>
        public void SetDataConnection(CIMDataConnection connection, bool validate = true)
        {
            _connection = connection;
            if (connection is CIMStandardDataConnection s)
                DataPath = Path.Combine(s.WorkspaceConnectionString.Replace("DATABASE=", "", StringComparison.OrdinalIgnoreCase), s.Dataset);
        }
    }

    public class StandaloneTable : MapMember { }

    public class Map : ILayerContainerEdit
    {
        internal List<Layer> LayerList { get; } = new();
        internal List<StandaloneTable> TableList { get; } = new();
        public string Name { get; set; } = "Map";
        public SpatialReference? SpatialReference { get; set; }
        public IReadOnlyList<Layer> Layers => LayerList;
        public IReadOnlyList<StandaloneTable> StandaloneTables => TableList;
        public IReadOnlyList<Layer> GetLayersAsFlattenedList() => GroupLayer.Flatten(LayerList).ToList();
        public IReadOnlyList<Layer> FindLayers(string name, bool recursive = false) =>
            (recursive ? GetLayersAsFlattenedList() : Layers).Where(l => l.Name == name).ToList();

        public void RemoveLayer(Layer layer)
        {
            if (!LayerList.Remove(layer))
                foreach (var group in GetLayersAsFlattenedList().OfType<GroupLayer>()) group.Children.Remove(layer);
        }

        public void RemoveStandaloneTable(StandaloneTable table) => TableList.Remove(table);
    }

    public partial class MapView
    {
        /// <summary>The map view the add-in works on; the host opens one empty map.</summary>
        public static MapView? Active { get; set; } = new() { Map = new Map() };
        public Map Map { get; set; } = new();
        /// <summary>
        /// Always true here without moving anything, whereas ArcGIS Pro pans and zooms the view.
        /// </summary>
        public bool ZoomTo(Layer layer, TimeSpan? duration = null) => true;
        public bool ZoomTo(Geometry geometry, TimeSpan? duration = null) => true;
    }

    public class LayerDocument
    {
        private readonly string _path;
        public LayerDocument(string path) { _path = path; }
        public CIMLayerDocument GetCIMLayerDocument() => CIMLayerDocument.FromJson(File.ReadAllText(_path));
    }

    public class LayerCreationParams
    {
        public LayerCreationParams(CIMLayerDocument document) { Document = document; }
        public LayerCreationParams(Uri uri) { Uri = uri; }
        internal CIMLayerDocument? Document { get; }
        internal Uri? Uri { get; }
        public string? Name { get; set; }
    }

    public class FeatureLayerCreationParams : LayerCreationParams
    {
        public FeatureLayerCreationParams(CIMLayerDocument document) : base(document) { }
        public FeatureLayerCreationParams(Uri uri) : base(uri) { }
    }

    public class LayerFactory
    {
        public static LayerFactory Instance { get; } = new();

        public T CreateLayer<T>(LayerCreationParams parameters, ILayerContainerEdit container) where T : Layer
        {
            // The Uri of the creation parameters is never read here, whereas ArcGIS Pro builds the
            // layer from the data at that Uri.
            var definitions = parameters.Document?.LayerDefinitions ?? Array.Empty<CIMDefinition>();
            Layer layer;
            if (typeof(T) == typeof(FeatureLayer) || (definitions.Length == 1 && definitions[0] is CIMFeatureLayer))
            {
                layer = FromDefinition(definitions.FirstOrDefault() ?? new CIMFeatureLayer());
            }
            else
            {
                var group = new GroupLayer { Definition = new CIMGroupLayer() };
                // Group definitions are skipped and every other definition becomes a direct child,
                // so the document's nesting is lost, where ArcGIS Pro rebuilds the group
                // structure.
                foreach (var definition in definitions.Where(d => d is not CIMGroupLayer))
                {
                    var child = FromDefinition(definition);
                    child.Parent = group;
                    group.Children.Add(child);
                }
                layer = group;
            }
            if (parameters.Name != null) layer.Name = parameters.Name;
            Add(layer, container, 0);
            return layer as T ?? throw new InvalidOperationException($"Layer is not a {typeof(T).Name}");
        }

        public Layer CreateLayer(Uri uri, ILayerContainerEdit container, int index = 0, string? layerName = null)
        {
            var layer = new FeatureLayer { Name = layerName ?? Path.GetFileName(uri.LocalPath), DataPath = uri.LocalPath, Definition = new CIMFeatureLayer() };
            Add(layer, container, index);
            return layer;
        }

        private static void Add(Layer layer, ILayerContainerEdit container, int index)
        {
            switch (container)
            {
                case Map map:
                    layer.Map = map;
                    map.LayerList.Insert(Math.Min(index, map.LayerList.Count), layer);
                    break;
                case GroupLayer group:
                    layer.Parent = group;
                    group.Children.Insert(Math.Min(index, group.Children.Count), layer);
                    break;
            }
        }

        private static Layer FromDefinition(CIMDefinition definition)
        {
            // Any definition other than a feature layer gives a plain Layer here, where ArcGIS Pro
            // creates a raster, terrain or mosaic layer of the matching type.
            Layer layer = definition is CIMFeatureLayer ? new FeatureLayer() : new Layer();
            layer.Name = definition.Name;
            layer.Definition = definition;
            var connection = definition switch
            {
                CIMFeatureLayer f => f.FeatureTable.DataConnection,
                CIMTerrainLayer t => t.DataConnection,
                CIMRasterLayer r => r.DataConnection,
                CIMMosaicLayer m => m.MosaicDatasetConnection,
                _ => null
            };
            layer.DataPath = connection switch
            {
                CIMStandardDataConnection s => Path.Combine(s.WorkspaceConnectionString.Replace("DATABASE=", "", StringComparison.OrdinalIgnoreCase), s.Dataset),
                CIMFeatureDatasetDataConnection d => Path.Combine(d.WorkspaceConnectionString.Replace("DATABASE=", "", StringComparison.OrdinalIgnoreCase), d.FeatureDataset, d.Dataset),
                _ => null
            };
            return layer;
        }
    }
}

namespace ArcGIS.Desktop.Mapping.Events
{
    public class MapViewEventArgs : EventArgs { }
}
