/*
 * Turns line features from the "lanen" feature class into point features in a new class created in
 * the scratch workspace with the same spatial reference. Each qualifying lane gets points at its
 * "AFSTAND" spacing along its polyline, and each point carries the lane's diameter, height and
 * label. One insert cursor and one reused feature buffer carry every point, and both cursors are
 * released in the finally block however the loop ends.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Linq;
using System.Runtime.InteropServices;

namespace Baseline
{
    public class TreesFromLanes
    {
        /// <summary>
        /// Generate TREES from LANES
        /// </summary>
        /// <param name="workspace"></param>
        /// <returns></returns>
        public static IFeatureClass Generate(IWorkspace workspace)
        {

            var b = BaselineSystem.GetInstance();
            IFeatureClass lanes = FeatureClassHelper.OpenFeatureClass(workspace, "lanen");

            var bomen = b.GeoProcessor.CreateFeatureClass(
                workspace, GeoDatabaseHelper.ReturnFileGdbDefaultScratchWorkspace().PathName, "bomenvanlanen", "bomen",
                ((IGeoDataset)lanes).SpatialReference
            );

            // Passing true makes inserts buffered, so rows can stay in memory until the Flush
            // after each lane.
            var insertCursor = bomen.Insert(true);
            var boomBuffer = bomen.CreateFeatureBuffer();

            // With a recycling cursor each NextFeature call may reuse the same feature object, so
            // a feature must not be kept past its loop pass.
            var lanesCursor = lanes.Search(null, true);
            try
            {
                IFeature feature = lanesCursor.NextFeature();
                while (feature != null)
                {
                    IPolyline polyline = feature.Shape as IPolyline;
                    // A value that is not a boxed double, such as DBNull, becomes null and then 0,
                    // so that lane fails the check below and is skipped.
                    double diameter = (feature.get_Value(lanes.FindField("DIAMETER")) as double?) ?? 0;
                    double height = (feature.get_Value(lanes.FindField("HOOGTE")) as double?) ?? 0;
                    double distance = (feature.get_Value(lanes.FindField("AFSTAND")) as double?) ?? 0;
                    string name = feature.get_Value(lanes.FindField("KENMERK")) as string;


                    // Lanes with an empty label or an empty, zero or negative diameter, height or
                    // spacing produce no trees; a zero spacing could not step along the line at all.
                    if (diameter > 0 && height > 0 && distance > 0 && name != null)
                    {
                        foreach (IPoint point in GeometryHelper.QueryPoints(polyline, distance))
                        {
                            // The one buffer is overwritten with this lane's values before each
                            // insert.
                            boomBuffer.set_Value(boomBuffer.Fields.FindField("DIAMETER"), diameter);
                            boomBuffer.set_Value(boomBuffer.Fields.FindField("HOOGTE"), height);
                            boomBuffer.set_Value(boomBuffer.Fields.FindField("KENMERK"), name);
                            boomBuffer.Shape = point as IGeometry;
                            insertCursor.InsertFeature(boomBuffer);

                        }
                        insertCursor.Flush();
                    }

                    feature = lanesCursor.NextFeature();
                }
            }
            finally
            {
                // A final release frees the COM cursor now instead of waiting for garbage
                // collection.
                if (lanesCursor != null && Marshal.IsComObject(lanesCursor))
                    Marshal.FinalReleaseComObject(lanesCursor);
                if (insertCursor != null && Marshal.IsComObject(insertCursor))
                    Marshal.FinalReleaseComObject(insertCursor);
            }

            return bomen;
        }
    }
}
