using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>Lines/points conversion, renumbering: routes numbered 1..n, events re-keyed by the measure range of their route.</summary>
    [Collection("Jobs")]
    public class LinesPointsTests
    {
        [Fact]
        public void RenumberingKeysEachEventToTheRouteWhoseMeasuresHoldIt()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var gdb = Path.Combine(variant, "baseline.gdb");
            File.WriteAllText(Path.Combine(gdb, "hoogte", "kades_routes.fc"), "#FEATURECLASS\tgeometry=Polyline\tsrid=28992\thasZ=0\tshape=Shape\n"
                + "OBJECTID:OID\tShape:Geometry\tNUMMER:Integer\n1\tLINESTRING M (0 0 0, 10 0 10)\t7\n2\tLINESTRING M (0 5 0, 10 5 10)\t3\n");
            File.WriteAllText(Path.Combine(gdb, "kades_events.tab"), "#TABLE\nOBJECTID:OID\tNUMMER:Integer\tMEASURE:Double\tKRUINHOOGTE:Double\n"
                + "1\t7\t5\t3.5\n2\t3\t4\t3.6\n3\t3\t25\t3.7\n");

            var function = new FunctionConversionLinesPoints(new Dictionary<string, bool> { { "conversion", false }, { "renumber", true }, { "kade", true } });
            function.Execute();

            Assert.Equal(new[] { "1", "2" }, Data.Rows(variant, "hoogte/kades_routes.fc").Select(r => r.Split('\t')[2]));
            // the measures stay with the routes; an event beyond its route's measures matches none (0)
            Assert.Equal("LINESTRING M(0 0 0, 10 0 10)", Data.Rows(variant, "hoogte/kades_routes.fc")[0].Split('\t')[1]);
            Assert.Equal(new[] { "1|5", "2|4", "0|25" }, Data.Rows(variant, "kades_events.tab").Select(r => r.Split('\t')).Select(r => r[1] + "|" + r[2]));
        }
    }
}
