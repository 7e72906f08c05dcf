// Stand-in for the map-view overlay contract of ArcGIS.Desktop.Mapping (ArcGIS Pro SDK): what an overlay on the
// map view gives, as ActiveVariantControl implements it.
using System.Windows;

namespace ArcGIS.Desktop.Mapping
{
    public enum OverlayControlRelativePosition { TopLeft }

    public interface IMapViewOverlayControl
    {
        FrameworkElement Control { get; }
        bool CanMove { get; }
        bool CanResizeHorizontally { get; }
        bool CanResizeVertically { get; }
    }
}
