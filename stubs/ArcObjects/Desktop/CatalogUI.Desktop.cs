// Stand-in for ArcObjects ESRI.ArcGIS.CatalogUI: the coordinate-system dialog. The window comes from the host;
// the chosen code becomes a spatial reference of this stand-in's factory.
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.CatalogUI
{
    public partial interface ISpatialReferenceDialog2
    {
        ISpatialReference DoModalCreate(bool allowProjected, bool allowGeographic, bool allowUnknown, int hWnd);
    }

    public partial interface SpatialReferenceDialog : ISpatialReferenceDialog2
    {
    }

    public partial class SpatialReferenceDialogClass : SpatialReferenceDialog
    {
        /// <summary>Null when cancelled or when no host is there to ask.</summary>
        public ISpatialReference DoModalCreate(bool allowProjected, bool allowGeographic, bool allowUnknown, int hWnd)
        {
            if (DesktopDialogs.Host == null)
                return null;
            int? code = DesktopDialogs.Host.ChooseCoordinateSystem(hWnd, 0);
            return code.HasValue ? new SpatialReferenceEnvironmentClass().CreateSpatialReference(code.Value) : null;
        }
    }
}
