using ArcGIS.Core.Geometry;
using ArcGIS.Core.Internal.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace Baseline.Logic.Extensions;

public static class GeometryExtensions
{
    /// <summary>
    /// Get's the interior rings inside of a polgon.
    /// </summary>
    /// <param name="polygon"></param>
    /// <param name="exteriorRing"></param>
    /// <returns></returns>
    public static List<Polygon> GetInteriorRing(this Polygon polygon, Polygon exteriorRing)
    {
        var result = new List<Polygon>();
        var rings = polygon.GetInteriorRings();
        // Only interior rings that intersect the given exterior ring are kept.
        result.AddRange(rings.Cast<Polygon>().Where(ring => GeometryEngine.Instance.Intersects(ring, exteriorRing)));
        return result;
    }

    /// <summary>
    /// Gets the rings inside a the exterior ring of a polygon.
    /// </summary>
    /// <param name="polygon"><see cref="Polygon"/></param>
    /// <returns></returns>
    public static List<Polygon> GetInteriorRings(this Polygon polygon)
    {
        var rings = polygon.GetRings();
        // A negative area marks an interior ring, because the orientation of holes is opposite to
        // that of outer rings.
        return rings.Where(item => item.Area < 0).ToList();
        
    }

    /// <summary>
    /// Gets the exterior and the interior rings inside of a polygon.
    /// </summary>
    /// <param name="polygon"><see cref="Polygon"/></param>
    /// <returns></returns>
    public static List<Polygon> GetRings(this Polygon polygon)
    {
        var output = new List<Polygon>();

        foreach (var part in polygon.Parts)
        {
            // Each part becomes its own polygon, so holes become separate polygons with negative
            // area.
            output.Add(PolygonBuilder.CreatePolygon(part));
        }

        return output;
    }

    public static Polygon Reverse(this Polygon polygon)
        => (Polygon)GeometryEngine.Instance.ReverseOrientation(polygon);
}
