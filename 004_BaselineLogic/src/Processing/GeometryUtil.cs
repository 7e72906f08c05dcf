using System.IO;
using ArcGIS.Core.Geometry;
using Baseline.Logic.Constants;

namespace Baseline.Logic.Processing
{
    public static class GeometryUtil
    {
        //Returns true if the point intersects the start or end point of the given segment
        public static bool OverlapSegment(MapPoint point, Segment segment)
        {
            // A missing segment counts as no overlap instead of throwing.
            if (segment is null)
            {
                return false;
            }

            return GeometryEngine.Instance.Intersects(point, segment.StartPoint)
                || GeometryEngine.Instance.Intersects(point, segment.EndPoint);
        }

        /// <summary>
        /// Points are written using the dxf scientific notation
        /// </summary>
        public static void WritePoint(ref StreamWriter writer, MapPoint point)
        {
            // "E14" gives 15 significant digits with a three-digit exponent; the fixed culture
            // keeps the decimal point a period on any machine locale.
            var x = point.X.ToString("E14", ProcessingTerms.EnCultureInfo);
            var y = point.Y.ToString("E14", ProcessingTerms.EnCultureInfo);

            // Each value is right-aligned in a 28-character field, so columns line up.
            writer.WriteLine($"{x,28}{y,28}");
        }
    }
}
