using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework.Controls;
using ArcGIS.Desktop.Mapping.Controls;

namespace Baseline.Controls.UI
{
    /// <summary>
    /// Window for choosing a coordinate system, starting from the one given. SpatialReference
    /// holds the choice once the window closes.
    /// </summary>
    public class CoordSysDialog : ProWindow
    {
        private readonly CoordinateSystemsControl coordinateSystemsControl = new();

        public CoordSysDialog(SpatialReference spatialReference)
        {
            Title = "Select coordinate system";
            Width = 400;
            Height = 600;
            coordinateSystemsControl.ConfigureControl(new CoordinateSystemsControlProperties()
            {
                SpatialReference = spatialReference
            });
            Content = coordinateSystemsControl;
        }

        public SpatialReference SpatialReference => coordinateSystemsControl.SelectedSpatialReference;
    }
}
