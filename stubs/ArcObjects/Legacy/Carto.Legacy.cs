// Stand-in for ArcObjects ESRI.ArcGIS.Carto.FeatureLayer: the feature layer coclass as the older functions create it.
namespace ESRI.ArcGIS.Carto
{
    public partial class FeatureLayer : FeatureLayerClass { }
}
