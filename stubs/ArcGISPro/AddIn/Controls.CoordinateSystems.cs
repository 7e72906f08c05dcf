// Stand-in for ArcGIS Pro's ArcGIS.Desktop.Mapping.Controls.CoordinateSystemsControl (a WPF control for picking
// a coordinate system): the members CoordSysDialog calls. It holds the spatial reference it was configured with.
using ArcGIS.Core.Geometry;

namespace ArcGIS.Desktop.Mapping.Controls
{
    public class CoordinateSystemsControlProperties
    {
        public SpatialReference? SpatialReference { get; set; }
    }

    public class CoordinateSystemsControl : System.Windows.Controls.UserControl
    {
        public SpatialReference? SelectedSpatialReference { get; private set; }

        public void ConfigureControl(CoordinateSystemsControlProperties properties)
        {
            SelectedSpatialReference = properties.SpatialReference;
        }
    }
}
