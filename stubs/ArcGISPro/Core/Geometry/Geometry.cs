// Stand-in for ArcGIS.Core.Geometry (ArcGIS Pro SDK): geometries, builders, the geometry engine and
// spatial references, backed by NetTopologySuite.
using System.Collections;
using NG = NetTopologySuite.Geometries;

namespace ArcGIS.Core.Geometry
{
    public enum GeometryType { Unknown, Point, Multipoint, Polyline, Polygon, Envelope }



    public struct Coordinate2D
    {
        public Coordinate2D(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class SpatialReference
    {
        internal SpatialReference(int wkid) { Wkid = wkid; }
        public int Wkid { get; }
        /// <summary>Geographic when the wkid is one of the EPSG geographic codes (4000-4999), else projected.</summary>
        public bool IsProjected => Wkid != 0 && (Wkid < 4000 || Wkid > 4999);
        public bool IsGeographic => Wkid >= 4000 && Wkid <= 4999;
        /// <summary>
        /// Apart from 0 and the two listed codes, a wkid is named "EPSG_" plus its code, while the
        /// SDK takes the name from the coordinate system definition.
        /// </summary>
        public string Name => Wkid switch { 28992 => "RD_New", 4326 => "GCS_WGS_1984", 0 => "Unknown", _ => "EPSG_" + Wkid };
        /// <summary>
        /// Only a minimal WKT is built here, holding just the name and the authority code, while
        /// the SDK returns the full coordinate system definition.
        /// </summary>
        public string Wkt => IsGeographic ? $"GEOGCS[\"{Name}\",AUTHORITY[\"EPSG\",{Wkid}]]" : $"PROJCS[\"{Name}\",AUTHORITY[\"EPSG\",{Wkid}]]";
        public override bool Equals(object? obj) => obj is SpatialReference other && other.Wkid == Wkid;
        public override int GetHashCode() => Wkid;
        public override string ToString() => Name;
    }

    public class SpatialReferenceBuilder : IDisposable
    {
        private readonly int _wkid;
        public SpatialReferenceBuilder(int wkid) { _wkid = wkid; }
        public SpatialReference ToSpatialReference() => new(_wkid);
        public static SpatialReference CreateSpatialReference(int wkid) => new(wkid);
        public static SpatialReference CreateSpatialReference(string wkt)
        {
            // Only the last number in the text is kept as the wkid, or 0 when there is none, so a
            // WKT ending in AUTHORITY["EPSG",28992]] gives 28992. The SDK parses the whole WKT and
            // can also build systems that have no wkid.
            var match = System.Text.RegularExpressions.Regex.Match(wkt ?? "", @"(\d+)\]*\s*$");
            return new SpatialReference(match.Success ? int.Parse(match.Groups[1].Value) : 0);
        }
        public void Dispose() { }
    }

    public abstract class Geometry
    {
        internal Geometry(NG.Geometry nts, SpatialReference? sr) { Nts = nts; SpatialReference = sr; }
        internal NG.Geometry Nts { get; }
        public SpatialReference? SpatialReference { get; }
        public abstract GeometryType GeometryType { get; }
        public bool IsEmpty => Nts.IsEmpty;
        public virtual int PointCount => Nts.NumPoints;
        /// <summary>
        /// HasZ here is true when any coordinate carries a Z value, while in the SDK it is the
        /// geometry's Z-awareness flag.
        /// </summary>
        public bool HasZ => Nts.Coordinates.Any(c => !double.IsNaN(c.Z));
        public Envelope Extent => new(Nts.EnvelopeInternal, SpatialReference);
        public override string ToString() => Nts.AsText();

        internal static Geometry Wrap(NG.Geometry g, SpatialReference? sr) => g switch
        {
            NG.Point p => new MapPoint(p, sr),
            NG.Polygon or NG.MultiPolygon => new Polygon(g, sr),
            NG.LineString or NG.MultiLineString => new Polyline(g, sr),
            NG.MultiPoint => new Multipoint(g, sr),
            NG.GeometryCollection c when c.IsEmpty => new Polygon(Factory.CreateMultiPolygon(), sr),
            _ => new Polygon(g.Buffer(0), sr)
        };

        internal static readonly NG.GeometryFactory Factory = new();
    }

    public sealed class Envelope : Geometry
    {
        internal Envelope(NG.Envelope env, SpatialReference? sr) : base(env.IsNull ? Factory.CreatePolygon() : Factory.ToGeometry(env), sr) { Env = env; }
        internal NG.Envelope Env { get; }
        public override GeometryType GeometryType => GeometryType.Envelope;
        public double XMin => Env.MinX;
        public double YMin => Env.MinY;
        public double XMax => Env.MaxX;
        public double YMax => Env.MaxY;
        public double Width => Env.Width;
        public double Height => Env.Height;
    }

    public sealed class MapPoint : Geometry
    {
        internal MapPoint(NG.Point p, SpatialReference? sr) : base(p, sr) { }
        private NG.Point P => (NG.Point)Nts;
        public override GeometryType GeometryType => GeometryType.Point;
        public double X => P.IsEmpty ? double.NaN : P.X;
        public double Y => P.IsEmpty ? double.NaN : P.Y;
        public double Z => P.IsEmpty || double.IsNaN(P.Coordinate.Z) ? 0 : P.Coordinate.Z;
        public Coordinate2D Coordinate2D => new(X, Y);
    }

    public sealed class Multipoint : Geometry
    {
        internal Multipoint(NG.Geometry g, SpatialReference? sr) : base(g, sr) { }
        public override GeometryType GeometryType => GeometryType.Multipoint;
    }

    public class Segment
    {
        internal Segment(MapPoint start, MapPoint end) { StartPoint = start; EndPoint = end; }
        public MapPoint StartPoint { get; }
        public MapPoint EndPoint { get; }
        /// <summary>
        /// Segment is a concrete straight line here, while in the SDK it is abstract, with line,
        /// elliptic arc and Bezier kinds. Length is the 2D distance between the end points.
        /// </summary>
        public double Length => Math.Sqrt(Math.Pow(EndPoint.X - StartPoint.X, 2) + Math.Pow(EndPoint.Y - StartPoint.Y, 2));
    }

    public class ReadOnlySegmentCollection : IReadOnlyList<Segment>
    {
        private readonly List<Segment> _segments;
        internal ReadOnlySegmentCollection(List<Segment> segments) { _segments = segments; }
        public Segment this[int index] => _segments[index];
        public int Count => _segments.Count;
        public IEnumerator<Segment> GetEnumerator() => _segments.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ReadOnlyPointCollection : IReadOnlyList<MapPoint>
    {
        private readonly List<MapPoint> _points;
        internal ReadOnlyPointCollection(List<MapPoint> points) { _points = points; }
        public MapPoint this[int index] => _points[index];
        public int Count => _points.Count;
        public IEnumerator<MapPoint> GetEnumerator() => _points.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ReadOnlyPartCollection : IReadOnlyList<ReadOnlySegmentCollection>
    {
        private readonly List<ReadOnlySegmentCollection> _parts;
        internal ReadOnlyPartCollection(List<ReadOnlySegmentCollection> parts) { _parts = parts; }
        public ReadOnlySegmentCollection this[int index] => _parts[index];
        public int Count => _parts.Count;
        public IEnumerator<ReadOnlySegmentCollection> GetEnumerator() => _parts.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Multipart : Geometry
    {
        internal Multipart(NG.Geometry g, SpatialReference? sr) : base(g, sr) { }

        /// <summary>The rings (polygon) or paths (polyline), in order.</summary>
        internal IEnumerable<NG.LineString> Lines()
        {
            for (int i = 0; i < Nts.NumGeometries; i++)
            {
                var part = Nts.GetGeometryN(i);
                if (part is NG.Polygon polygon)
                {
                    yield return polygon.ExteriorRing;
                    foreach (var hole in polygon.InteriorRings) yield return hole;
                }
                else if (part is NG.LineString line)
                {
                    yield return line;
                }
            }
        }

        internal MapPoint Point(NG.Coordinate c) =>
            new(Factory.CreatePoint(new NG.CoordinateZ(c.X, c.Y, c.Z)), SpatialReference);

        public ReadOnlyPartCollection Parts => new(Lines().Where(l => !l.IsEmpty).Select(l =>
        {
            var cs = l.Coordinates;
            var segments = new List<Segment>();
            for (int i = 0; i + 1 < cs.Length; i++) segments.Add(new Segment(Point(cs[i]), Point(cs[i + 1])));
            return new ReadOnlySegmentCollection(segments);
        }).ToList());

        public ReadOnlyPointCollection Points => new(Lines().SelectMany(l => l.Coordinates).Select(Point).ToList());
        public override int PointCount => Lines().Sum(l => l.NumPoints);
        public int PartCount => Lines().Count(l => !l.IsEmpty);
        public double Length => Nts.Length;
    }

    public sealed class Polyline : Multipart
    {
        internal Polyline(NG.Geometry g, SpatialReference? sr) : base(g, sr) { }
        public override GeometryType GeometryType => GeometryType.Polyline;
    }

    public sealed class Polygon : Multipart
    {
        internal Polygon(NG.Geometry g, SpatialReference? sr) : base(g, sr) { }
        public override GeometryType GeometryType => GeometryType.Polygon;
        public double Area => Nts.Area;

        /// <summary>Each outer ring as its own polygon (with its holes when asked).</summary>
        public IList<Polygon> GetExteriorRings(bool includeInteriorRings)
        {
            var result = new List<Polygon>();
            for (int i = 0; i < Nts.NumGeometries; i++)
            {
                if (Nts.GetGeometryN(i) is NG.Polygon p)
                {
                    var shell = Factory.CreateLinearRing(p.ExteriorRing.Coordinates);
                    result.Add(new Polygon(includeInteriorRings ? p : Factory.CreatePolygon(shell), SpatialReference));
                }
            }
            return result;
        }
    }

    public static class MapPointBuilder
    {
        public static MapPoint CreateMapPoint(double x, double y, SpatialReference? sr = null) =>
            new(Geometry.Factory.CreatePoint(new NG.Coordinate(x, y)), sr);
        public static MapPoint CreateMapPoint(double x, double y, double z, SpatialReference? sr = null) =>
            new(Geometry.Factory.CreatePoint(new NG.CoordinateZ(x, y, z)), sr);
    }

    public static class PolylineBuilder
    {
        private static NG.Coordinate C(MapPoint p) => new NG.CoordinateZ(p.X, p.Y, p.Z);

        public static Polyline CreatePolyline(IEnumerable<Coordinate2D> coordinates, SpatialReference? sr = null) =>
            new(Geometry.Factory.CreateLineString(coordinates.Select(c => new NG.Coordinate(c.X, c.Y)).ToArray()), sr);

        public static Polyline CreatePolyline(IEnumerable<MapPoint> points, SpatialReference? sr = null) =>
            new(Geometry.Factory.CreateLineString(points.Select(C).ToArray()), sr);

        public static Polyline CreatePolyline(IEnumerable<Segment> segments, SpatialReference? sr = null)
        {
            var list = segments.ToList();
            var coords = list.Select(s => C(s.StartPoint)).ToList();
            if (list.Count > 0) coords.Add(C(list[^1].EndPoint));
            return new Polyline(Geometry.Factory.CreateLineString(coords.ToArray()), sr);
        }

        /// <summary>One multipart polyline from the paths of the given polylines.</summary>
        public static Polyline CreatePolyline(IEnumerable<Polyline> polylines, SpatialReference? sr = null) =>
            new(Geometry.Factory.CreateMultiLineString(polylines.SelectMany(p => p.Lines()).Select(l => Geometry.Factory.CreateLineString(l.Coordinates)).ToArray()), sr);
    }

    public static class PolygonBuilder
    {
        private static NG.Coordinate[] Close(List<NG.Coordinate> coords)
        {
            if (coords.Count > 0 && !coords[0].Equals2D(coords[^1])) coords.Add(coords[0].Copy());
            return coords.ToArray();
        }

        public static Polygon CreatePolygon(IEnumerable<Coordinate2D> coordinates, SpatialReference? sr = null) =>
            new(Geometry.Factory.CreatePolygon(Close(coordinates.Select(c => new NG.Coordinate(c.X, c.Y)).ToList())), sr);

        public static Polygon CreatePolygon(IEnumerable<MapPoint> points, SpatialReference? sr = null) =>
            new(Geometry.Factory.CreatePolygon(Close(points.Select(p => (NG.Coordinate)new NG.CoordinateZ(p.X, p.Y, p.Z)).ToList())), sr);

        public static Polygon CreatePolygon(IEnumerable<Segment> segments, SpatialReference? sr = null)
        {
            var list = segments.ToList();
            var coords = list.Select(s => (NG.Coordinate)new NG.CoordinateZ(s.StartPoint.X, s.StartPoint.Y, s.StartPoint.Z)).ToList();
            return new Polygon(Geometry.Factory.CreatePolygon(Close(coords)), sr);
        }

        public static Polygon CreatePolygon(Envelope envelope, SpatialReference? sr = null) => new(envelope.Nts, sr ?? envelope.SpatialReference);

        /// <summary>One polygon from the rings of the given polygons.</summary>
        public static Polygon CreatePolygon(IEnumerable<Polygon> polygons, SpatialReference? sr = null) =>
            new(Geometry.Factory.CreateMultiPolygon(polygons.SelectMany(p => Enumerable.Range(0, p.Nts.NumGeometries).Select(p.Nts.GetGeometryN)).OfType<NG.Polygon>().ToArray()), sr);
    }

    public class GeometryEngine
    {
        public static GeometryEngine Instance { get; } = new();
        public bool Intersects(Geometry a, Geometry b) => a.Nts.Intersects(b.Nts);
        public bool Contains(Geometry a, Geometry b) => a.Nts.Contains(b.Nts);
        public bool Disjoint(Geometry a, Geometry b) => a.Nts.Disjoint(b.Nts);
        public Geometry Intersection(Geometry a, Geometry b) => Geometry.Wrap(a.Nts.Intersection(b.Nts), a.SpatialReference);
        /// <summary>
        /// forceSimplify is ignored, and only polygons change, through a zero buffer. Every other
        /// geometry comes back as given, while the SDK simplifies all geometry types.
        /// </summary>
        public Geometry SimplifyAsFeature(Geometry g, bool forceSimplify = false) =>
            g is Polygon ? Geometry.Wrap(g.Nts.Buffer(0), g.SpatialReference) : g;
        public Geometry ReverseOrientation(Multipart g) => Geometry.Wrap(g.Nts.Reverse(), g.SpatialReference);
    }
}
