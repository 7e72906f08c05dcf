using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>Lines/points conversion from its dialog: renumbering (routes numbered 1..n, events re-keyed by the measure range of their route) and the conversion of routes and events.</summary>
    [Collection("Jobs")]
    public class LinesPointsTests
    {
        private const string RouteHead = "#FEATURECLASS\tgeometry=Polyline\tsrid=28992\thasZ=0\tshape=Shape\nOBJECTID:OID\tShape:Geometry\tNUMMER:Integer\n";
        private const string Heights = "KRUINHOOGTE:Double\tLINKERHOOGTE:Double\tRECHTERHOOGTE:Double\tKRUINBREEDTE:Double\tTALUDHELLINGLINKS:Double\tTALUDHELLINGRECHTS:Double\tRUWHEIDSCODE:Integer\tKENMERK:String";

        [Fact]
        public void RenumberingKeysEachEventToTheRouteWhoseMeasuresHoldIt()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var gdb = Path.Combine(variant, "baseline.gdb");
            File.WriteAllText(Path.Combine(gdb, "hoogte", "kades_routes.fc"), RouteHead
                + "1\tLINESTRING M (0 0 0, 10 0 10)\t7\n2\tLINESTRING M (0 5 0, 10 5 10)\t3\n");
            File.WriteAllText(Path.Combine(gdb, "kades_events.tab"), "#TABLE\nOBJECTID:OID\tNUMMER:Integer\tMEASURE:Double\tKRUINHOOGTE:Double\n"
                + "1\t7\t5\t3.5\n2\t3\t4\t3.6\n3\t3\t25\t3.7\n");

            var function = new FunctionConversionLinesPoints(new Dictionary<string, bool> { { "conversion", false }, { "renumber", true }, { "kade", true } });
            function.Execute();

            Assert.Equal(new[] { "1", "2" }, Data.Rows(variant, "hoogte/kades_routes.fc").Select(r => r.Split('\t')[2]));
            // the measures stay with the routes; an event beyond its route's measures matches none (0)
            Assert.Equal("LINESTRING M(0 0 0, 10 0 10)", Data.Rows(variant, "hoogte/kades_routes.fc")[0].Split('\t')[1]);
            Assert.Equal(new[] { "1|5", "2|4", "0|25" }, Data.Rows(variant, "kades_events.tab").Select(r => r.Split('\t')).Select(r => r[1] + "|" + r[2]));
        }

        [Fact]
        public void ConversionKeepsTheEventsOfSameNumberedRoutesThatDoNotTouch()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var gdb = Path.Combine(variant, "baseline.gdb");
            // routes 1 and 2 share NUMMER 5 but lie apart, so nothing merges
            File.WriteAllText(Path.Combine(gdb, "hoogte", "kades_routes.fc"), RouteHead
                + "1\tLINESTRING M (100 0 0, 110 0 10)\t5\n2\tLINESTRING M (200 0 20, 210 0 30)\t5\n");
            File.WriteAllText(Path.Combine(gdb, "kades_events.tab"), "#TABLE\nOBJECTID:OID\tNUMMER:Integer\tMEASURE:Double\t" + Heights + "\n"
                + "1\t5\t0\t3\t1\t1\t2\t3\t3\t0\tk\n2\t5\t10\t4\t1\t1\t2\t3\t3\t0\tk\n3\t5\t20\t5\t1\t1\t2\t3\t3\t0\tk\n4\t5\t30\t6\t1\t1\t2\t3\t3\t0\tk\n");

            new FunctionConversionLinesPoints(new Dictionary<string, bool> { { "conversion", true }, { "renumber", false }, { "kade", true } }).Execute();

            Assert.Equal(2, Data.Rows(variant, "hoogte/kades_routes.fc").Length);
            Assert.Equal(new[] { "0|3", "10|4", "20|5", "30|6" }, Data.Rows(variant, "kades_events.tab").Select(r => r.Split('\t')).OrderBy(r => double.Parse(r[2])).Select(r => r[2] + "|" + r[3]));
        }

        [Fact]
        public void AVertexOnAnotherRoutesEventTakesThatEventsHeights()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var gdb = Path.Combine(variant, "baseline.gdb");
            // route 1's vertex at (10 0) has no event; route 2 starts there with an event of crest 9
            File.WriteAllText(Path.Combine(gdb, "hoogte", "kades_routes.fc"), RouteHead
                + "1\tLINESTRING M (0 0 0, 10 0 10, 20 0 20)\t1\n2\tLINESTRING M (10 0 0, 10 10 10)\t2\n");
            File.WriteAllText(Path.Combine(gdb, "kades_events.tab"), "#TABLE\nOBJECTID:OID\tNUMMER:Integer\tMEASURE:Double\t" + Heights + "\n"
                + "1\t1\t0\t3\t1\t1\t2\t3\t3\t0\tk\n2\t1\t20\t5\t1\t1\t2\t3\t3\t0\tk\n3\t2\t0\t9\t1\t1\t2\t3\t3\t0\tk\n4\t2\t10\t9\t1\t1\t2\t3\t3\t0\tk\n");

            new FunctionConversionLinesPoints(new Dictionary<string, bool> { { "conversion", true }, { "renumber", false }, { "kade", true } }).Execute();

            Assert.Contains("1|10|9", Data.Rows(variant, "kades_events.tab").Select(r => r.Split('\t')).Select(r => r[1] + "|" + r[2] + "|" + r[3]));
        }

        [Fact]
        public void ConversionSplitsMergesAndMovesAsideWhatCannotBeConverted()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var gdb = Path.Combine(variant, "baseline.gdb");
            // route 1 has two parts, routes 2 and 3 share NUMMER 5 and touch at (110 0) (3 drawn the other way), route 4 carries a -999 height;
            // event 5 lies beyond its route, event 8 between vertices, event 9 on event 2's measure
            File.WriteAllText(Path.Combine(gdb, "hoogte", "kades_routes.fc"), RouteHead
                + "1\tMULTILINESTRING M ((0 0 0, 10 0 10), (20 0 20, 30 0 30))\t1\n"
                + "2\tLINESTRING M (100 0 0, 110 0 10)\t5\n3\tLINESTRING M (120 0 20, 110 0 30)\t5\n4\tLINESTRING M (0 50 0, 5 50 5, 10 50 10)\t9\n");
            File.WriteAllText(Path.Combine(gdb, "kades_events.tab"), "#TABLE\nOBJECTID:OID\tNUMMER:Integer\tMEASURE:Double\t" + Heights + "\n"
                + "1\t1\t0\t3\t1\t1\t2\t3\t3\t0\tk\n2\t1\t10\t4\t1\t1\t2\t3\t3\t0\tk\n3\t5\t0\t5\t1\t1\t2\t3\t3\t0\tk\n4\t5\t20\t6\t1\t2\t2\t3\t4\t0\tk\n"
                + "5\t5\t60\t7\t1\t1\t2\t3\t3\t0\tk\n6\t9\t0\t-999\t1\t1\t2\t3\t3\t0\tk\n7\t9\t10\t2\t1\t1\t2\t3\t3\t0\tk\n"
                + "8\t1\t5\t3.5\t1\t1\t2\t3\t3\t0\tk\n9\t1\t10\t4.2\t1\t1\t2\t3\t3\t0\tk\n");

            // the user ticks the quays (the list's first box); renumbering and conversion are offered ticked
            var input = (Dictionary<string, bool>)Dialog.Run(() => new FunctionConversionLinesPointsUI().Execute(), dialog => dialog.Check(0, true));
            Assert.True(input["kade"] && !input["krib"] && input["renumber"] && input["conversion"]);
            var function = new FunctionConversionLinesPoints(input);
            int reached = -1;
            function.ProgressUpdate = count => reached = count;
            function.Execute();
            // the progress bar's range is the steps the job reports
            Assert.Equal(function.ProgressSteps, reached);

            Func<string, string[]> rows = name => Data.Rows(variant, name).Select(r => string.Join("|", r.Split('\t').Skip(1).Take(7))).ToArray();
            Assert.Equal(4, Data.Rows(variant, "hoogte/kades_routes_orig.fc").Count());
            Assert.Equal(new[] { "5|60|7|1|1|2|3" }, rows("kades_events_Unlocated.tab"));
            // the multipart route exploded, a vertex at event 8; routes 2 and 3 merged with new measures
            Assert.Equal(new[] { "LINESTRING M(0 0 0, 5 0 5, 10 0 10)|1", "LINESTRING M(20 0 20, 30 0 30)|1", "LINESTRING M(100 0 31, 110 0 81, 120 0 131)|3" },
                Data.Rows(variant, "hoogte/kades_routes.fc").Select(r => string.Join("|", r.Split('\t').Skip(1).Take(2))));
            // event 9 merged into 2 (higher crest), events carried to the merged route's measures (route 3's with left and
            // right swapped), and one at each vertex with its heights interpolated or taken from the route's events
            Assert.Equal(new[] { "1|0|3|1|1|2|3", "1|10|4.2|1|4.2|2|3", "1|5|3.5|1|1|2|3", "3|31|5|1|1|2|3", "3|131|6|2|1|2|4",
                "1|20|4.2|1|4.2|2|3", "1|30|4.2|1|4.2|2|3", "3|81|5.5|1.5|1|2|3.5" }, rows("kades_events.tab"));
            Assert.Equal(new[] { "1|10|4.2|1|4.2|2|3" }, rows("kades_events_Duplicate.tab"));
            Assert.Equal(new[] { "LINESTRING M(0 50 0, 5 50 5, 10 50 10)|2" },
                Data.Rows(variant, "hoogte/kades_routes_IncorrectElevation.fc").Select(r => string.Join("|", r.Split('\t').Skip(1).Take(2))));
            Assert.Equal(new[] { "2|0|-999|1|1|2|3", "2|10|2|1|1|2|3", "2|5|-498.5|1|1|2|3" }, rows("kades_events_IncorrectElevation.tab"));
        }
    }
}
