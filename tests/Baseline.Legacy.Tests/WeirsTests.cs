/*
 * Tests the weir function from its dialog's checked kinds, through validation, to the merged
 * overflow routes and events. Variant builds an older variant with its overflow datasets removed
 * and small route and event sets for quays and groynes, so each test sees only what
 * FunctionAddWeirs writes. Each test starts the system, sets that variant active, gets a
 * dictionary of kind to checked state, then calls Validate and Execute in that order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>Create weirs from its dialog: the groyne and quay routes and events merged into the overflow datasets.</summary>
    [Collection("Jobs")]
    public class WeirsTests
    {
        /// <summary>
        /// Route rows are OBJECTID, WKT shape and NUMMER. Event rows are OBJECTID, NUMMER (the
        /// route the event lies on), MEASURE, then the crest, left and right heights.
        /// </summary>
        private const string RouteHead = "#FEATURECLASS\tgeometry=Polyline\tsrid=28992\thasZ=0\tshape=Shape\nOBJECTID:OID\tShape:Geometry\tNUMMER:Integer\n";
        private const string EventHead = "#TABLE\nOBJECTID:OID\tNUMMER:Integer\tMEASURE:Double\tKRUINHOOGTE:Double\tLINKERHOOGTE:Double\tRECHTERHOOGTE:Double\n";

        /// <summary>An older variant with quays (routes 1, 2) and groynes (routes 1..3), without overflow datasets yet.</summary>
        private static string Variant()
        {
            var variant = ConversionWaquaTests.OlderVariant("v1");
            var gdb = Path.Combine(variant, "baseline.gdb");
            File.Delete(Path.Combine(gdb, "hoogte", "overlaten_routes.fc"));
            File.Delete(Path.Combine(gdb, "overlaten_events.tab"));
            // The quay routes run along y 0 and y 5 from x 0 to 10. Each has one event at measure
            // 5, with crests 3.5 and 3.6.
            File.WriteAllText(Path.Combine(gdb, "hoogte", "kades_routes.fc"), RouteHead
                + "1\tLINESTRING (0 0, 10 0)\t1\n2\tLINESTRING (0 5, 10 5)\t2\n");
            File.WriteAllText(Path.Combine(gdb, "kades_events.tab"), EventHead + "1\t1\t5\t3.5\t2\t2\n2\t2\t5\t3.6\t2\t2\n");
            // The groyne routes run from x 20 to 30 at y 0, 5 and 9. Route 2 has no event, so the
            // groyne events sit on routes 1 and 3 at measure 2.
            File.WriteAllText(Path.Combine(gdb, "hoogte", "kribben_routes.fc"), RouteHead
                + "1\tLINESTRING (20 0, 30 0)\t1\n2\tLINESTRING (20 5, 30 5)\t2\n3\tLINESTRING (20 9, 30 9)\t3\n");
            File.WriteAllText(Path.Combine(gdb, "kribben_events.tab"), EventHead + "1\t1\t2\t4\t1\t1\n2\t3\t2\t4.5\t1\t1\n");
            return variant;
        }

        [Fact]
        public void WeirsMergeTheChosenRoutesAndEventsWithNumbersOffsetPerSource()
        {
            var system = Stand.Start();
            var variant = Variant();
            system.Settings.ActiveVariant = variant;

            // the dialog offers the quays and groynes found in the variant, checked
            var input = (Dictionary<string, bool>)Dialog.Run(() => new FunctionAddWeirsUI().Execute(false), rows => { });
            Assert.True(input["Kades"] && input["Kribben"] && !input["Hoogteverschillijnen"]);

            var function = new FunctionAddWeirs(input);
            function.Validate();
            function.Execute();

            // quays first (as the dialog lists them) keep 1, 2; the groynes follow from 3
            var routes = Data.Rows(variant, "hoogte/overlaten_routes.fc").Select(r => r.Split('\t')).ToList();
            // Groyne route 3 becomes 5 by adding the two quay routes. The fourth column holds 2 on
            // the quay rows and 1 on the groyne rows.
            Assert.Equal(new[] { "1|2", "2|2", "3|1", "4|1", "5|1" }, routes.Select(r => r[2] + "|" + r[3]));
            Assert.Equal("LINESTRING (20 9, 30 9)", routes[4][1]);
            var events = Data.Rows(variant, "overlaten_events.tab").Select(r => r.Split('\t')).ToList();
            // Event route numbers take the same offset: the groyne events on routes 1 and 3 become
            // 3 and 5 and keep their crests, 4 and 4.5.
            Assert.Equal(new[] { "1|3.5", "2|3.6", "3|4", "5|4.5" }, events.Select(r => r[1] + "|" + r[3]));
            // the event layer places each event on its merged route at its measure
            var workspace = GeoDatabaseHelper.OpenBaselineGDB(variant);
            var located = FeatureClassHelper.OpenRoutePointEventFeatureClass(workspace, "overlaten_routes", workspace, "overlaten_events");
            var placed = new List<string>();
            var cursor = located.Search(null, true);
            for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
            {
                var p = (ESRI.ArcGIS.Geometry.IPoint)f.Shape;
                placed.Add(p.X + " " + p.Y + " " + f.get_Value(f.Fields.FindField("LOC_ERROR")));
            }
            // Measures count from each route's start. Measure 5 on the quay lines, which start at
            // x 0, gives x 5. Measure 2 on the groyne lines, which start at x 20, gives x 22. Each
            // point lies at its route's y.
            Assert.Equal(new[] { "5 0 NO ERROR", "5 5 NO ERROR", "22 0 NO ERROR", "22 9 NO ERROR" }, placed);
        }

        [Fact]
        public void WeirsWithNoKindChosenMakeNoOverflowDatasets()
        {
            var system = Stand.Start();
            var variant = Variant();
            system.Settings.ActiveVariant = variant;

            // the user unticks every kind the dialog offers
            var input = (Dictionary<string, bool>)Dialog.Run(() => new FunctionAddWeirsUI().Execute(false),
                rows => { foreach (var box in Dialog.All<CheckBox>(rows[1])) box.Checked = false; });
            // The dialog still returns every kind it offers, Hoogteverschillijnen included, each
            // as false.
            Assert.Equal(3, input.Count);
            Assert.DoesNotContain(true, input.Values);

            var function = new FunctionAddWeirs(input);
            function.Validate();
            function.Execute();

            // With nothing chosen, Execute writes neither of the overflow datasets that Variant
            // deleted, so Data.Rows is expected to return null for both.
            Assert.Null(Data.Rows(variant, "hoogte/overlaten_routes.fc"));
            Assert.Null(Data.Rows(variant, "overlaten_events.tab"));
        }

        [Fact]
        public void WeirsRefuseEventsWithoutElevation()
        {
            var system = Stand.Start();
            var variant = Variant();
            system.Settings.ActiveVariant = variant;
            // The added quay event is OBJECTID 3 on route 2 at measure 8 with crest -999, which
            // Validate refuses before any merge.
            Data.Add(variant, "kades_events.tab", "3|2|8|-999|2|2");

            // The input is built directly, without the dialog and without a Hoogteverschillijnen
            // key.
            var function = new FunctionAddWeirs(new Dictionary<string, bool> { { "Kades", true }, { "Kribben", false } });
            var e = Assert.Throws<BaselineException>(() => function.Validate());
            Assert.Contains("kades_events has -999 elevation heights in field kruinhoogte", e.Message);
        }
    }
}
