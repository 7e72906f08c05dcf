// Stand-in for ArcObjects namespace ESRI.ArcGIS.Geometry: only the types and members the project's code calls.
// Geometry is kept as points and parts; topology goes through NetTopologySuite. Spatial references are made by factory code.
using System;
using System.Collections.Generic;
using System.Linq;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryNull = 0, esriGeometryPoint = 1, esriGeometryMultipoint = 2, esriGeometryPolyline = 3,
        esriGeometryPolygon = 4, esriGeometryEnvelope = 5, esriGeometryPath = 6, esriGeometryAny = 7,
        esriGeometryLine = 13, esriGeometryRing = 11
    }

    public enum esriMMonotonicEnum { esriValueIncreases = 1, esriValueDecreases = 2, esriValueLevel = 4, esriValuesEmpty = 8 }

    public enum esriSegmentExtension { esriNoExtension = 0 }

    // ---- spatial references -------------------------------------------------------------

    public partial interface ISpatialReference
    {
        int FactoryCode { get; }
        string Name { get; }
    }

    public partial class ProjectedCoordinateSystem : ISpatialReference
    {
        public ProjectedCoordinateSystem(int code) { FactoryCode = code; }
        public int FactoryCode { get; private set; }
        /// <summary>
        /// Here and in GeographicCoordinateSystem the name is "EPSG:" plus the code, unlike
        /// ArcObjects, whose coordinate systems give their own names such as GCS_WGS_1984.
        /// </summary>
        public string Name { get { return "EPSG:" + FactoryCode; } }
    }

    public partial class GeographicCoordinateSystem : ISpatialReference
    {
        public GeographicCoordinateSystem(int code) { FactoryCode = code; }
        public int FactoryCode { get; private set; }
        public string Name { get { return "EPSG:" + FactoryCode; } }
    }

    public partial interface ISpatialReferenceFactory2
    {
        ISpatialReference CreateSpatialReference(int factoryCode);
    }

    public partial class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory2
    {
        /// <summary>Codes 4000-4999 are geographic systems (such as 4326, WGS 84); all others are projected.</summary>
        public ISpatialReference CreateSpatialReference(int factoryCode)
        {
            // This stub accepts any code and sorts it only by range, with no check that the code
            // names a real system, unlike ArcObjects, which throws for a code it does not know.
            if (factoryCode >= 4000 && factoryCode < 5000) return new GeographicCoordinateSystem(factoryCode);
            return new ProjectedCoordinateSystem(factoryCode);
        }
    }

    // ---- interfaces ---------------------------------------------------------------------

    public partial interface IGeometry
    {
        ISpatialReference SpatialReference { get; set; }
        bool IsEmpty { get; }
        esriGeometryType GeometryType { get; }
        IEnvelope Envelope { get; }
    }

    public partial interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        double M { get; set; }
    }

    public partial interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double Width { get; }
        double Height { get; }
    }

    public partial interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int i);
        void AddPoint(IPoint inPoint, ref object before, ref object after);
        void AddPointCollection(IPointCollection newPoints);
    }

    public partial interface IPointCollection4 : IPointCollection { }

    public partial interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int index);
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
        void AddGeometry(IGeometry inGeometry);
    }

    public partial interface ISegment : IGeometry
    {
        IPoint FromPoint { get; set; }
        IPoint ToPoint { get; set; }
    }

    public partial interface ILine : ISegment { }

    public partial interface ISegmentCollection
    {
        void AddSegment(ISegment inSegment, ref object before, ref object after);
    }

    public partial interface IPath : IGeometry { }

    public partial interface IRing : IPath
    {
        void ReverseOrientation();
    }

    public partial interface IPolyline : IGeometry
    {
        double Length { get; }
        void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint);
    }

    public partial interface IPolygon : IGeometry { }

    public partial interface IPolygon4 : IPolygon
    {
        IGeometry ExteriorRingBag { get; }
        IGeometry get_InteriorRingBag(IRing exteriorRing);
    }

    public partial interface IMultipoint : IGeometry { }

    public partial interface ITopologicalOperator
    {
        IGeometry Buffer(double distance);
        IGeometry Difference(IGeometry other);
    }

    public partial interface ITopologicalOperator4 : ITopologicalOperator
    {
        void Simplify();
    }

    public partial interface IRelationalOperator
    {
        bool Disjoint(IGeometry other);
        bool Contains(IGeometry other);
    }

    public partial interface IProximityOperator
    {
        IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension);
    }

    public partial interface IMCollection
    {
        double MMin { get; }
        double MMax { get; }
    }

    public partial interface IMSegmentation
    {
        esriMMonotonicEnum MMonotonic { get; }
    }

    // ---- implementation -----------------------------------------------------------------

    /// <summary>Shared part of the geometry coclasses: spatial reference and the NetTopologySuite round trip.</summary>
    public abstract partial class GeometryBase : IGeometry, ITopologicalOperator4, IRelationalOperator, IProximityOperator
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        public ISpatialReference SpatialReference { get; set; }
        public abstract bool IsEmpty { get; }
        public abstract esriGeometryType GeometryType { get; }
        public abstract Nts.Geometry ToNts();

        public IEnvelope Envelope
        {
            get
            {
                var e = ToNts().EnvelopeInternal;
                return new EnvelopeClass { XMin = e.MinX, YMin = e.MinY, XMax = e.MaxX, YMax = e.MaxY, SpatialReference = SpatialReference };
            }
        }

        public IGeometry Buffer(double distance) { return FromNts(ToNts().Buffer(distance), SpatialReference); }

        public IGeometry Difference(IGeometry other) { return FromNts(ToNts().Difference(((GeometryBase)other).ToNts()), SpatialReference); }

        /// <summary>
        /// Simplify does nothing in this stub for every type except PolygonClass, unlike
        /// ArcObjects, where it also changes other geometries, for instance removing duplicate
        /// points from a multipoint.
        /// </summary>
        public virtual void Simplify() { }

        public bool Disjoint(IGeometry other) { return ToNts().Disjoint(((GeometryBase)other).ToNts()); }

        public bool Contains(IGeometry other) { return ToNts().Contains(((GeometryBase)other).ToNts()); }

        public IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension)
        {
            var pts = NetTopologySuite.Operation.Distance.DistanceOp.NearestPoints(ToNts(), ((GeometryBase)p).ToNts());
            return new PointClass { X = pts[0].X, Y = pts[0].Y, SpatialReference = SpatialReference };
        }

        /// <summary>Turns a NetTopologySuite geometry into the matching coclass.</summary>
        public static IGeometry FromNts(Nts.Geometry g, ISpatialReference sr)
        {
            GeometryBase result;
            if (g is Nts.Point)
            {
                var c = ((Nts.Point)g).Coordinate;
                result = g.IsEmpty ? new PointClass() : PointClass.From(c);
            }
            else if (g is Nts.MultiPoint)
            {
                var mp = new MultipointClass();
                foreach (var c in g.Coordinates) mp.Points.Add(PointClass.From(c));
                result = mp;
            }
            else if (g is Nts.LineString || g is Nts.MultiLineString)
            {
                var pl = new PolylineClass();
                for (int i = 0; i < g.NumGeometries; i++)
                {
                    var path = new PathClass();
                    foreach (var c in g.GetGeometryN(i).Coordinates) path.Points.Add(PointClass.From(c));
                    if (path.Points.Count > 0) pl.Parts.Add(path);
                }
                result = pl;
            }
            else if (g is Nts.Polygon || g is Nts.MultiPolygon)
            {
                var pg = new PolygonClass();
                for (int i = 0; i < g.NumGeometries; i++)
                {
                    var poly = (Nts.Polygon)g.GetGeometryN(i);
                    if (poly.IsEmpty) continue;
                    pg.Parts.Add(RingClass.From(poly.ExteriorRing, false));
                    foreach (var hole in poly.InteriorRings) pg.Parts.Add(RingClass.From(hole, true));
                }
                result = pg;
            }
            else if (g is Nts.GeometryCollection && g.NumGeometries > 0)
            {
                return FromNts(g.GetGeometryN(0), sr);
            }
            else
            {
                result = new PolygonClass();
            }
            result.SpatialReference = sr;
            return result;
        }

        internal static Nts.Coordinate[] Coords(IEnumerable<IPoint> points)
        {
            var list = points.ToList();
            bool hasM = list.Any(p => !double.IsNaN(p.M) && p.M != 0);
            return list.Select(p => hasM ? new Nts.CoordinateZM(p.X, p.Y, p.Z, p.M) : (Nts.Coordinate)new Nts.CoordinateZ(p.X, p.Y, p.Z)).ToArray();
        }
    }

    public partial class PointClass : GeometryBase, IPoint
    {
        private bool _set;
        private double _x, _y;
        public double X { get { return _x; } set { _x = value; _set = true; } }
        public double Y { get { return _y; } set { _y = value; _set = true; } }
        public double Z { get; set; }
        public double M { get; set; }
        public override bool IsEmpty { get { return !_set; } }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public override Nts.Geometry ToNts() { return IsEmpty ? Factory.CreatePoint() : (Nts.Geometry)Factory.CreatePoint(Coords(new[] { this })[0]); }
        internal static PointClass From(Nts.Coordinate c)
        {
            return new PointClass { X = c.X, Y = c.Y, Z = double.IsNaN(c.Z) ? 0 : c.Z, M = double.IsNaN(c.M) ? 0 : c.M };
        }
    }

    public partial class EnvelopeClass : GeometryBase, IEnvelope
    {
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
        public double Width { get { return XMax - XMin; } }
        public double Height { get { return YMax - YMin; } }
        /// <summary>
        /// A new EnvelopeClass holds zeros and so counts as not empty in this stub, unlike
        /// ArcObjects, where a new envelope is empty until its bounds are set.
        /// </summary>
        public override bool IsEmpty { get { return XMax < XMin || YMax < YMin; } }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
        public override Nts.Geometry ToNts() { return Factory.ToGeometry(new Nts.Envelope(XMin, XMax, YMin, YMax)); }
    }

    /// <summary>A sequence of points (path, ring, multipoint).</summary>
    public abstract partial class PointSequence : GeometryBase, IPointCollection4
    {
        internal readonly List<IPoint> Points = new List<IPoint>();
        public int PointCount { get { return Points.Count; } }
        public IPoint get_Point(int i) { return Points[i]; }
        /// <summary>
        /// The before and after arguments are ignored and the point always goes to the end. The
        /// same holds for AddGeometry and AddSegment in this stub. ArcObjects instead inserts
        /// before or after the given index.
        /// </summary>
        public void AddPoint(IPoint inPoint, ref object before, ref object after) { Points.Add(inPoint); }
        public void AddPointCollection(IPointCollection newPoints)
        {
            for (int i = 0; i < newPoints.PointCount; i++) Points.Add(newPoints.get_Point(i));
        }
        public override bool IsEmpty { get { return Points.Count == 0; } }
    }

    public partial class PathClass : PointSequence, IPath, ISegmentCollection
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPath; } }
        public override Nts.Geometry ToNts() { return Points.Count < 2 ? Factory.CreateLineString() : Factory.CreateLineString(Coords(Points)); }
        public void AddSegment(ISegment inSegment, ref object before, ref object after)
        {
            if (Points.Count == 0) Points.Add(inSegment.FromPoint);
            Points.Add(inSegment.ToPoint);
        }
    }

    public partial class RingClass : PathClass, IRing
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryRing; } }
        public void ReverseOrientation() { Points.Reverse(); }
        internal Nts.LinearRing ToRing()
        {
            var c = Coords(Points).ToList();
            if (c.Count > 0 && !c[0].Equals2D(c[c.Count - 1])) c.Add(c[0].Copy());
            return c.Count < 4 ? Factory.CreateLinearRing() : Factory.CreateLinearRing(c.ToArray());
        }
        public override Nts.Geometry ToNts() { return Factory.CreatePolygon(ToRing()); }
        internal static RingClass From(Nts.LineString ls)
        {
            var r = new RingClass();
            foreach (var c in ls.Coordinates) r.Points.Add(PointClass.From(c));
            return r;
        }

        /// <summary>A polygon's ring turned as ArcObjects keeps it (and ToNts reads it): exterior clockwise, interior counter-clockwise.</summary>
        internal static RingClass From(Nts.LineString ls, bool interior)
        {
            var r = From(ls);
            if (NetTopologySuite.Algorithm.Orientation.IsCCW(ls.CoordinateSequence) != interior) r.ReverseOrientation();
            return r;
        }
    }

    public partial class MultipointClass : PointSequence, IMultipoint
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryMultipoint; } }
        public override Nts.Geometry ToNts() { return Factory.CreateMultiPointFromCoords(Coords(Points)); }
    }

    public partial class LineClass : GeometryBase, ILine
    {
        public IPoint FromPoint { get; set; }
        public IPoint ToPoint { get; set; }
        public override bool IsEmpty { get { return FromPoint == null || ToPoint == null; } }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryLine; } }
        public override Nts.Geometry ToNts() { return IsEmpty ? Factory.CreateLineString() : Factory.CreateLineString(Coords(new[] { FromPoint, ToPoint })); }
    }

    /// <summary>A geometry made of parts (polyline: paths, polygon: rings).</summary>
    public abstract partial class MultipartGeometry : GeometryBase, IGeometryCollection, IPointCollection4, IMCollection
    {
        internal readonly List<PathClass> Parts = new List<PathClass>();
        public int GeometryCount { get { return Parts.Count; } }
        public IGeometry get_Geometry(int index) { return Parts[index]; }
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { Parts.Add((PathClass)inGeometry); }
        public void AddGeometry(IGeometry inGeometry) { Parts.Add((PathClass)inGeometry); }
        private IEnumerable<IPoint> AllPoints { get { return Parts.SelectMany(p => p.Points); } }
        public int PointCount { get { return AllPoints.Count(); } }
        public IPoint get_Point(int i) { return AllPoints.ElementAt(i); }
        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            if (Parts.Count == 0) Parts.Add(NewPart());
            Parts[Parts.Count - 1].Points.Add(inPoint);
        }
        public void AddPointCollection(IPointCollection newPoints)
        {
            object missing = Type.Missing;
            for (int i = 0; i < newPoints.PointCount; i++) AddPoint(newPoints.get_Point(i), ref missing, ref missing);
        }
        public override bool IsEmpty { get { return PointCount == 0; } }
        public double MMin { get { return AllPoints.Select(p => p.M).DefaultIfEmpty(double.NaN).Min(); } }
        public double MMax { get { return AllPoints.Select(p => p.M).DefaultIfEmpty(double.NaN).Max(); } }
        protected abstract PathClass NewPart();
    }

    public partial class PolylineClass : MultipartGeometry, IPolyline, ISegmentCollection, IMSegmentation
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }
        protected override PathClass NewPart() { return new PathClass(); }
        public override Nts.Geometry ToNts()
        {
            var lines = Parts.Where(p => p.Points.Count >= 2).Select(p => (Nts.LineString)p.ToNts()).ToArray();
            return lines.Length == 1 ? (Nts.Geometry)lines[0] : Factory.CreateMultiLineString(lines);
        }
        public double Length { get { return ToNts().Length; } }
        public esriMMonotonicEnum MMonotonic
        {
            get
            {
                var m = Parts.SelectMany(p => p.Points).Select(p => p.M).ToList();
                if (m.Count < 2) return esriMMonotonicEnum.esriValuesEmpty;
                if (m.Zip(m.Skip(1), (a, b) => b > a).All(x => x)) return esriMMonotonicEnum.esriValueIncreases;
                if (m.Zip(m.Skip(1), (a, b) => b < a).All(x => x)) return esriMMonotonicEnum.esriValueDecreases;
                return esriMMonotonicEnum.esriValueLevel;
            }
        }
        /// <summary>
        /// This stub sets only X, Y and the spatial reference of outPoint, unlike ArcObjects, which
        /// also interpolates Z and M when the polyline is Z- or M-aware.
        /// </summary>
        public void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint)
        {
            var g = ToNts();
            double d = asRatio ? distanceAlongCurve * g.Length : distanceAlongCurve;
            var c = new NetTopologySuite.LinearReferencing.LengthIndexedLine(g).ExtractPoint(d);
            outPoint.X = c.X;
            outPoint.Y = c.Y;
            outPoint.SpatialReference = SpatialReference;
        }
        public void AddSegment(ISegment inSegment, ref object before, ref object after)
        {
            if (Parts.Count == 0) Parts.Add(new PathClass());
            object missing = Type.Missing;
            Parts[Parts.Count - 1].AddSegment(inSegment, ref missing, ref missing);
        }
    }

    public partial class PolygonClass : MultipartGeometry, IPolygon4
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
        protected override PathClass NewPart() { return new RingClass(); }

        /// <summary>Rings are grouped as exterior (clockwise) with the interior rings inside them.</summary>
        public override Nts.Geometry ToNts()
        {
            var shells = new List<Nts.LinearRing>();
            var holes = new List<Nts.LinearRing>();
            foreach (var part in Parts)
            {
                var ring = part is RingClass ? ((RingClass)part).ToRing() : new RingClass().ToRing();
                if (ring.IsEmpty) continue;
                if (NetTopologySuite.Algorithm.Orientation.IsCCW(ring.CoordinateSequence) && shells.Count > 0) holes.Add(ring);
                else shells.Add(ring);
            }
            var polys = shells.Select(s =>
            {
                var sp = Factory.CreatePolygon(s);
                return Factory.CreatePolygon(s, holes.Where(h => sp.Contains(Factory.CreatePolygon(h).InteriorPoint)).ToArray());
            }).ToArray();
            var result = polys.Length == 1 ? (Nts.Geometry)polys[0] : Factory.CreateMultiPolygon(polys);
            return result.IsValid ? result : result.Buffer(0);
        }

        public override void Simplify()
        {
            var simple = (PolygonClass)FromNts(ToNts(), SpatialReference);
            Parts.Clear();
            Parts.AddRange(simple.Parts);
        }

        public IGeometry ExteriorRingBag
        {
            get
            {
                var bag = new GeometryBagClass();
                var g = ToNts();
                for (int i = 0; i < g.NumGeometries; i++)
                    bag.Items.Add(RingClass.From(((Nts.Polygon)g.GetGeometryN(i)).ExteriorRing));
                return bag;
            }
        }

        public IGeometry get_InteriorRingBag(IRing exteriorRing)
        {
            var bag = new GeometryBagClass();
            var shell = Factory.CreatePolygon(((RingClass)exteriorRing).ToRing());
            var g = ToNts();
            for (int i = 0; i < g.NumGeometries; i++)
            {
                var poly = (Nts.Polygon)g.GetGeometryN(i);
                if (!poly.Shell.EqualsTopologically(shell.Shell)) continue;
                foreach (var hole in poly.InteriorRings) bag.Items.Add(RingClass.From(hole));
            }
            return bag;
        }
    }

    public partial class GeometryBagClass : GeometryBase, IGeometryCollection
    {
        internal readonly List<IGeometry> Items = new List<IGeometry>();
        public int GeometryCount { get { return Items.Count; } }
        public IGeometry get_Geometry(int index) { return Items[index]; }
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { Items.Add(inGeometry); }
        public void AddGeometry(IGeometry inGeometry) { Items.Add(inGeometry); }
        public override bool IsEmpty { get { return Items.Count == 0; } }
        /// <summary>
        /// A bag reports esriGeometryAny in this stub, unlike ArcObjects, where a geometry bag
        /// reports esriGeometryBag, a value this stub's enum does not have.
        /// </summary>
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryAny; } }
        public override Nts.Geometry ToNts() { return Factory.CreateGeometryCollection(Items.Select(i => ((GeometryBase)i).ToNts()).ToArray()); }
    }
}
