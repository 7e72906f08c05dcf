/*
 * Keeps the dataset names and attribute lists of the SWAN conversion as constants, so every reader
 * of those datasets uses the same names. The attribute lists are fixed string arrays exposed only
 * as enumerables.
 */
namespace Baseline.Logic.Constants
{
    /// <summary>Dataset and field names of the SWAN conversion.</summary>
    public static class ConversionTerms
    {
        public const string Secties = "section_polygons";
        public const string RivierAssen = "branch_1d_lines";
        public const string HoogwatervrijVlakken = "flow_blocking_polygons";
        public const string HoogwatervrijLijnen = "flow_blocking_lines";
        public const string OverlatenRoutes = "elevated_line_routes";
        public const string OverlatenEvents = "elevated_line_events";
        /// <summary>
        /// One string holding two field names separated by a comma, NUMBER first and MEASURE
        /// second, so a reader that splits it gets them in that order.
        /// </summary>
        public const string OverlatenEventsSortFields = "NUMBER,MEASURE";

        public static IEnumerable<string> SectiesAttributes { get; } = new[] { "ACTIEF" };
        public static IEnumerable<string> OverlatenRoutesAttributes { get; } = new[] { "NUMBER" };
        /// <summary>In the order of the baswaq overflow attributes (crest, left, right, type, slopes, width, roughness).</summary>
        public static IEnumerable<string> OverlatenEventsAttributes { get; } = new[]
        {
            "ELEVATION_CREST", "ELEVATION_LEFT", "ELEVATION_RIGHT", "TYPE", "SLOPE_LEFT", "SLOPE_RIGHT", "CREST_WIDTH", "ROUGHNESS_CODE"
        };
        public static IEnumerable<string> BodemhoogteAttributes { get; } = new[] { "bodemhoogte" };
    }
}
