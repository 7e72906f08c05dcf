// Stand-in for ArcObjects ESRI.ArcGIS.Geometry, the members the coordinates tool calls: the indexed Geometry
// property of a geometry collection and the length of a line.
using System;

namespace ESRI.ArcGIS.Geometry
{
    public partial interface IGeometryCollection
    {
        GeometryIndexer Geometry { get; }
    }

    /// <summary>Gives the indexed property form (collection.Geometry[i]) of the callers.</summary>
    public sealed partial class GeometryIndexer
    {
        private readonly Func<int, IGeometry> _get;
        public GeometryIndexer(Func<int, IGeometry> get) { _get = get; }
        public IGeometry this[int index] { get { return _get(index); } }
    }

    public abstract partial class MultipartGeometry
    {
        public GeometryIndexer Geometry { get { return new GeometryIndexer(get_Geometry); } }
    }

    public partial class GeometryBagClass
    {
        public GeometryIndexer Geometry { get { return new GeometryIndexer(get_Geometry); } }
    }

    public partial interface ILine
    {
        double Length { get; }
    }

    public partial class LineClass
    {
        public double Length { get { return IsEmpty ? 0 : ToNts().Length; } }
    }
}
