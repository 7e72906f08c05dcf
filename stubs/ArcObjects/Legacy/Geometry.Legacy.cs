// Stand-in for ArcObjects namespaces ESRI.ArcGIS.Geometry and ESRI.ArcGIS.esriSystem: the members the older functions
// of Baseline.Core call (Z/M awareness, measures along a line, vertex hit test, split at a point, area, clone).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESRI.ArcGIS.esriSystem
{
    public partial interface IClone
    {
        IClone Clone();
    }
}

namespace ESRI.ArcGIS.Geometry
{
    using ESRI.ArcGIS.esriSystem;

    public enum esriGeometryHitPartType { esriGeometryPartNone = 0, esriGeometryPartVertex = 1 }

    public partial interface IZAware { bool ZAware { get; set; } }

    public partial interface IMAware
    {
        bool MAware { get; set; }
        void DropMs();
    }

    public partial interface IPoint { void PutCoords(double x, double y); }

    public partial interface ITopologicalOperator { void Simplify(); }

    public partial interface IMSegmentation { void SetAndInterpolateMsBetween(double fromM, double toM); }

    public partial interface IArea { double Area { get; } }

    public partial interface IHitTest
    {
        bool HitTest(IPoint queryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint,
            ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide);
    }

    public partial interface IPolycurve
    {
        void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened, out int newPartIndex, out int newSegmentIndex);
    }

    public partial class SpatialReferenceEnvironment : SpatialReferenceEnvironmentClass { }

    public abstract partial class GeometryBase : IZAware, IMAware
    {
        public bool ZAware { get; set; }
        public bool MAware { get; set; }

        public void DropMs()
        {
            var points = this as IPointCollection;
            if (points != null)
                for (int i = 0; i < points.PointCount; i++) points.get_Point(i).M = double.NaN;
            var point = this as IPoint;
            if (point != null) point.M = double.NaN;
        }
    }

    public partial class PointClass
    {
        public void PutCoords(double x, double y) { X = x; Y = y; }
    }

    public partial class PolygonClass : IArea
    {
        public double Area { get { return ToNts().Area; } }
    }

    public partial class PolylineClass : IHitTest, IPolycurve
    {
        /// <summary>Measures from fromM at the start to toM at the end, in proportion to the distance along the line.</summary>
        public void SetAndInterpolateMsBetween(double fromM, double toM)
        {
            var points = Parts.SelectMany(p => p.Points).ToList();
            double total = Length, along = 0;
            for (int i = 0; i < points.Count; i++)
            {
                if (i > 0) along += Distance(points[i - 1], points[i]);
                points[i].M = total > 0 ? fromM + (toM - fromM) * along / total : fromM;
            }
        }

        /// <summary>Finds the vertex nearest the query point within the search radius.</summary>
        public bool HitTest(IPoint queryPoint, double searchRadius, esriGeometryHitPartType geometryPart, IPoint hitPoint,
            ref double hitDistance, ref int hitPartIndex, ref int hitSegmentIndex, ref bool bRightSide)
        {
            // The geometryPart argument is not read and only vertices are tested, whereas
            // ArcObjects also hits boundaries, midpoints or centroids when asked for them;
            // bRightSide is left as it was passed in.
            bool found = false;
            for (int part = 0; part < Parts.Count; part++)
                for (int i = 0; i < Parts[part].Points.Count; i++)
                {
                    var p = Parts[part].Points[i];
                    double d = Distance(p, queryPoint);
                    if (d <= searchRadius && (!found || d < hitDistance))
                    {
                        found = true;
                        hitDistance = d;
                        hitPartIndex = part;
                        hitSegmentIndex = i;
                        hitPoint.X = p.X;
                        hitPoint.Y = p.Y;
                        hitPoint.Z = p.Z;
                        hitPoint.M = p.M;
                    }
                }
            return found;
        }

        /// <summary>Adds a vertex where the point projects onto the line, with Z and M interpolated; no new part is made.</summary>
        public void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened, out int newPartIndex, out int newSegmentIndex)
        {
            // projectOnto and createPart are not read: the point is always projected onto the
            // nearest segment and the new vertex goes into that segment's existing part, whereas
            // ArcObjects starts a new part when createPart is true.
            splitHappened = false;
            newPartIndex = -1;
            newSegmentIndex = -1;
            double best = double.MaxValue;
            int bestPart = -1, bestIndex = -1;
            double bestT = 0;
            for (int part = 0; part < Parts.Count; part++)
            {
                var pts = Parts[part].Points;
                for (int i = 1; i < pts.Count; i++)
                {
                    double dx = pts[i].X - pts[i - 1].X, dy = pts[i].Y - pts[i - 1].Y, len2 = dx * dx + dy * dy;
                    double t = len2 > 0 ? Math.Max(0, Math.Min(1, ((splitPoint.X - pts[i - 1].X) * dx + (splitPoint.Y - pts[i - 1].Y) * dy) / len2)) : 0;
                    double px = pts[i - 1].X + t * dx, py = pts[i - 1].Y + t * dy;
                    double d = Math.Sqrt((px - splitPoint.X) * (px - splitPoint.X) + (py - splitPoint.Y) * (py - splitPoint.Y));
                    if (d < best) { best = d; bestPart = part; bestIndex = i; bestT = t; }
                }
            }
            if (bestPart < 0 || bestT <= 0 || bestT >= 1) return;
            var list = Parts[bestPart].Points;
            IPoint a = list[bestIndex - 1], b = list[bestIndex];
            var inserted = new PointClass
            {
                X = a.X + bestT * (b.X - a.X),
                Y = a.Y + bestT * (b.Y - a.Y),
                Z = a.Z + bestT * (b.Z - a.Z),
                M = a.M + bestT * (b.M - a.M),
                SpatialReference = SpatialReference
            };
            list.Insert(bestIndex, inserted);
            splitHappened = true;
            newPartIndex = bestPart;
            newSegmentIndex = bestIndex;
        }

        private static double Distance(IPoint a, IPoint b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    using ESRI.ArcGIS.esriSystem;

    public partial class FieldClass : IClone
    {
        public IClone Clone() { return (IClone)MemberwiseClone(); }
    }
}
