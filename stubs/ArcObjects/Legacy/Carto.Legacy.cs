// Stand-in for ArcObjects ESRI.ArcGIS.Carto.FeatureLayer: the feature layer coclass as the older functions create it;
// a feature layer's selection, and a layer found by its name in the host's maps, as the geoprocessor resolves a layer
// name given to a tool.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESRI.ArcGIS.Carto
{
    public partial class FeatureLayer : FeatureLayerClass { }

    public partial class FeatureLayerClass
    {
        /// <summary>The object ids of the selected features; null when nothing is selected (a tool then takes all).</summary>
        internal List<int> SelectedOids;
    }

    public partial class MapClass
    {
        private static readonly List<WeakReference> Maps = new List<WeakReference>();

        public MapClass() { lock (Maps) Maps.Add(new WeakReference(this)); }

        /// <summary>The feature layer of that name in a map of the host, or null.</summary>
        internal static FeatureLayerClass FindFeatureLayer(string name)
        {
            List<MapClass> maps;
            lock (Maps) maps = Maps.Select(w => w.Target as MapClass).Where(m => m != null).ToList();
            var all = new List<ILayer>();
            foreach (var map in maps) Collect(map.Layers, true, all);
            return all.OfType<FeatureLayerClass>().FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
