using ArcGIS.Core.Geometry;

namespace Baseline.Controls.Controls.Items
{
    /// <summary>
    /// A spatial reference to choose from a list, shown by its name.
    /// </summary>
    public class SpatialReferenceComboItem
    {
        public SpatialReference SpatialReference { get; }

        public SpatialReferenceComboItem(SpatialReference spatialReference)
        {
            SpatialReference = spatialReference;
        }

        public override string ToString()
        {
            return SpatialReference.Name;
        }
    }
}
