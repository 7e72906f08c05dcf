// Stand-in for ArcGIS.Core.Geometry.SpatialReferences (ArcGIS Pro SDK): the well-known reference the add-in's
// projection pane starts from when no map is open.
namespace ArcGIS.Core.Geometry
{
    public static class SpatialReferences
    {
        public static SpatialReference WebMercator { get; } = SpatialReferenceBuilder.CreateSpatialReference(3857);
    }
}
