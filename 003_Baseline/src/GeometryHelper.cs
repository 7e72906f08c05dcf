/*
 * Static ArcObjects helpers for sampling polylines and for finding features near a point. WrapLine
 * turns one segment into a polyline that QueryPoints can sample at a fixed spacing. Buffer
 * supplies the search area for ReturnFirstFoundGeometryAroundPoint, and
 * FindVertexClosestToGivenPoint snaps a point to the nearest vertex of a found shape. No state is
 * kept between calls.
 */
#region

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

#endregion

namespace Baseline
{
    public class GeometryHelper
    {
        public static IPolyline WrapLine(ILine theLine)
        {
            object missing = Type.Missing;
            PolylineClass theNewLine = new PolylineClass();
            ISegmentCollection copyLineSegments = (ISegmentCollection)theNewLine;
            // Passing Missing for both the before and after arguments appends the segment to the
            // empty collection.
            copyLineSegments.AddSegment((ISegment)theLine, ref missing, ref missing);
            ((IGeometry)copyLineSegments).SpatialReference = theLine.SpatialReference;
            return theNewLine;
        }

        public static List<IPoint> QueryPoints(IPolyline line, double interval)
        {
            double distance = 0;
            List<IPoint> result = new List<IPoint>();
            // Samples fall at 0, interval, 2·interval and so on while they stay within the length;
            // for length 10 and interval 4 they are 0, 4 and 8, and distance ends at 12.
            while (distance <= line.Length)
            {
                IPoint p = new PointClass();
                // asRatio is false, so distance is an absolute length along the line.
                line.QueryPoint(ESRI.ArcGIS.Geometry.esriSegmentExtension.esriNoExtension, distance, false, p);
                result.Add(p);
                distance += interval;
            }

            // The end point is added only if the last sample is at least half an interval short of
            // the end: 12 − 2 = 10 ≤ 10 adds 10, while length 9 with interval 3 ends on 9 and adds
            // nothing.
            distance -= interval / 2;
            if (distance <= line.Length)
            {
                IPoint pLast = new PointClass();
                line.QueryPoint(ESRI.ArcGIS.Geometry.esriSegmentExtension.esriNoExtension, line.Length, false, pLast);
                result.Add(pLast);
            }

            return result;
        }

        public static IGeometry ReturnFirstFoundGeometryAroundPoint(IFeatureClass featureClass, IPoint point, double distance)
        {
            // A point buffer is a circle of the given radius, despite the variable name.
            IPolygon pEnvelope = Buffer(distance, point);
            if (pEnvelope == null)
            {
                return null;
            }

            ISpatialFilter spatialFilter = new SpatialFilterClass();
            spatialFilter.Geometry = pEnvelope as IGeometry;
            spatialFilter.GeometryField = featureClass.ShapeFieldName;
            spatialFilter.SpatialRel = ESRI.ArcGIS.Geodatabase.esriSpatialRelEnum.esriSpatialRelIntersects;

            // Only the first matching feature is read, so with several hits the returned one is
            // whichever the cursor yields first.
            IFeatureCursor cursor = featureClass.Search(spatialFilter, false);
            IFeature pFeat = cursor.NextFeature();
            // The cursor is released right after the first row is read, and that row's Shape is
            // still returned.
            if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);

            if (pFeat == null)
            {
                return null;
            }

            return pFeat.Shape;
        }

        public static void AddGeometriesOverlappingGivenGeometry(IFeatureClass featureClass, IGeometry envelope, IGeometryCollection geometryCollectionLines)
        {
            if (envelope == null)
            {
                return;
            }

            ISpatialFilter spatialFilter = new SpatialFilterClass();
            spatialFilter.Geometry = envelope;
            spatialFilter.GeometryField = featureClass.ShapeFieldName;
            spatialFilter.SpatialRel = ESRI.ArcGIS.Geodatabase.esriSpatialRelEnum.esriSpatialRelIntersects;
            IFeatureCursor cursor = featureClass.Search(spatialFilter, false);
            IFeature pFeat = cursor.NextFeature();
            while (pFeat != null)
            {
                geometryCollectionLines.AddGeometry(pFeat.ShapeCopy);
                pFeat = cursor.NextFeature();
            }

            if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
        }

        public static IPolygon Buffer(double distance, IGeometry inputGeometry)
        {
            ITopologicalOperator topologicalOperator = (ITopologicalOperator)inputGeometry;
            // The cast throws if the geometry lacks ITopologicalOperator, and the `as` gives null
            // if the buffer is not a polygon.
            return topologicalOperator.Buffer(distance) as IPolygon;
        }

        public static IPoint FindVertexClosestToGivenPoint(IGeometry foundGeometry, IPoint clickCoordinate)
        {
            // Copying the vertices into a multipoint makes ReturnNearestPoint choose among
            // vertices only, not points along segments.
            IPointCollection4 pointCollection = (IPointCollection4)foundGeometry;
            IMultipoint multipoint = new MultipointClass();
            multipoint.SpatialReference = foundGeometry.SpatialReference;
            ((IPointCollection)multipoint).AddPointCollection((IPointCollection)pointCollection);
            return (multipoint as IProximityOperator).ReturnNearestPoint(clickCoordinate, ESRI.ArcGIS.Geometry.esriSegmentExtension.esriNoExtension);
        }
    }
}
