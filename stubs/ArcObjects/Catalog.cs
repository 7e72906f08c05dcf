// Stand-in for ArcObjects namespace ESRI.ArcGIS.Catalog: only the types and members the project's code calls.
using System;
using ESRI.ArcGIS.Carto;

namespace ESRI.ArcGIS.Catalog
{
    public partial interface IGxFile
    {
        string Path { get; set; }
    }

    public partial interface GxLayer
    {
        ILayer Layer { get; }
    }

    /// <summary>A layer file seen in the catalog: its layer is read from the file at Path.</summary>
    public partial class GxLayerClass : GxLayer, IGxFile
    {
        public string Path { get; set; }
        public ILayer Layer
        {
            get
            {
                var file = new LayerFileClass();
                file.Open(Path);
                return file.Layer;
            }
        }
    }
}
