// Stand-in for ArcGIS.Desktop.Mapping.MapMember (ArcGIS Pro SDK) as a tool argument: a layer handed to
// Geoprocessing.MakeValueArray stands for the layer of that name in the map, as the add-in's panes pass the
// layer picked in their input lists.
namespace ArcGIS.Desktop.Mapping
{
    public partial class MapMember
    {
        public override string ToString() => Name;
    }
}
