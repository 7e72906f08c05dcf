/*
 * Builds the roughness element classes of an older variant from a list that names the variant and
 * then source classes. The tests check four cases: lines and points leave the roughness polygons
 * alone; polygons from later classes take over their overlap with earlier ones before the result
 * is dissolved on the code; lanes picked in the dialog yield trees spaced along them; and a
 * missing template refuses the lines while keeping the variant's rows. Each test builds its
 * classes as text files, runs Validate where shown and then Execute, and reads the output classes
 * back through Data.Rows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>
    /// Create roughness elements from the values of a batch's roughness list (the dialog always selects the ecotope
    /// roughness polygons, whose dissolve keeps the first KENMERK through a statistics field).
    /// </summary>
    [Collection("Jobs")]
    public class RoughnessElementsTests
    {
        [Fact]
        public void LinesAndPointsOnlyFillTheirRoughnessClassesAndLeaveThePolygons()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var ruwheid = Path.Combine(variant, "baseline.gdb", "ruwheid");
            File.WriteAllText(Path.Combine(ruwheid, "heggen.fc"), "#FEATURECLASS\tgeometry=Polyline\tsrid=28992\thasZ=0\tshape=Shape\n"
                + "OBJECTID:OID\tShape:Geometry\tRUWHEIDSCODE:Integer\tKENMERK:String:100\n1\tLINESTRING (0 0, 50 0)\t1201\thaag\n");
            File.WriteAllText(Path.Combine(ruwheid, "bomen.fc"), "#FEATURECLASS\tgeometry=Point\tsrid=28992\thasZ=0\tshape=Shape\n"
                + "OBJECTID:OID\tShape:Geometry\tKENMERK:String:100\tDIAMETER:Double\tHOOGTE:Double\n1\tPOINT (3 4)\teik\t0.5\t12\n2\tPOINT (8 4)\tbeuk\t0.4\t10\n");
            // Data.Add rows hold the OID, then the geometry, then the class's fields in order.
            Data.Add(variant, "ruwheid/ruwheid_vlakken.fc", "1|POLYGON ((0 0, 10 0, 10 10, 0 0))|102|gras");
            // This "old" row must be gone afterwards: the lines class ends up holding only the
            // heggen row.
            Data.Add(variant, "ruwheid/ruwheid_lijnen.fc", "1|LINESTRING (0 9, 9 9)|1|old");

            // The first value names the variant; each later value is a class name that the
            // function finds by name alone.
            var function = new FunctionCreateRoughnessElements(new List<string> { variant, "heggen", "bomen" });
            function.Validate();
            function.Execute();

            // no polygon class was chosen: the roughness polygons stay as they were
            Assert.Equal(new[] { "1\tPOLYGON ((0 0, 10 0, 10 10, 0 0))\t102\tgras" }, Data.Rows(variant, "ruwheid/ruwheid_vlakken.fc"));
            // Skip(2) drops the OID and geometry, leaving the code and KENMERK copied from heggen.
            Assert.Equal(new[] { "1201|haag" }, Data.Rows(variant, "ruwheid/ruwheid_lijnen.fc").Select(r => string.Join("|", r.Split('\t').Skip(2))));
            // Field 2 is KENMERK, and the points keep the order of the bomen rows.
            Assert.Equal(new[] { "eik", "beuk" }, Data.Rows(variant, "ruwheid/ruwheid_punten.fc").Select(r => r.Split('\t')[2]));
        }

        [Fact]
        public void PolygonsAreUnitedWithLaterClassesTakingTheirOverlapAndDissolvedOnTheCode()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var topografie = Path.Combine(variant, "baseline.gdb", "topografie");
            Directory.CreateDirectory(topografie);
            // plassen lives in the topografie dataset, whose _dataset.sr holds the srid, and it is
            // still found by name alone.
            File.WriteAllText(Path.Combine(topografie, "_dataset.sr"), "28992");
            File.WriteAllText(Path.Combine(topografie, "plassen.fc"), "#FEATURECLASS\tgeometry=Polygon\tsrid=28992\thasZ=0\tshape=Shape\n"
                + "OBJECTID:OID\tShape:Geometry\tRUWHEIDSCODE:Integer\tKENMERK:String:100\n1\tMULTIPOLYGON (((10 0, 30 0, 30 10, 10 10, 10 0)), ((40 0, 50 0, 50 10, 40 10, 40 0)))\t1\tplas\n");
            Data.Add(variant, "ruwheid/ecotopen_ruwheid.fc", "1|POLYGON ((0 0, 20 0, 20 10, 0 10, 0 0))|102|gras");

            // Worked areas: the ecotopes cover x 0 to 20 (area 200). The lake's first part covers
            // x 10 to 30 (200) and its second x 40 to 50 (100). The lake takes x 10 to 20, which
            // leaves the ecotopes an area of 100.
            var function = new FunctionCreateRoughnessElements(new List<string> { variant, "ecotopen_ruwheid", "plassen" });
            function.Validate();
            function.Execute();

            // the lake (two parts, written counter-clockwise as WKT has them) takes its overlap with the ecotopes; dissolved on
            // the code, each part one polygon with its KENMERK
            var rows = Data.Rows(variant, "ruwheid/ruwheid_vlakken.fc").Select(r => r.Split('\t')).ToList();
            // Areas are computed from the written WKT and formatted invariantly, and the strings
            // are sorted, so the assertion does not depend on the order of the output rows.
            var reader = new NetTopologySuite.IO.WKTReader();
            Assert.Equal(new[] { "1|plas|100", "1|plas|200", "102|gras|100" },
                rows.Select(r => r[2] + "|" + r[3] + "|" + reader.Read(r[1]).Area.ToString(System.Globalization.CultureInfo.InvariantCulture)).OrderBy(x => x));
        }

        [Fact]
        public void LanesChosenInTheDialogGiveTreesAlongThem()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var ruwheid = Path.Combine(variant, "baseline.gdb", "ruwheid");
            // a variant without roughness elements yet: the dialog asks nothing before handing its choice over
            foreach (var name in new[] { "ruwheid_vlakken", "ruwheid_lijnen", "ruwheid_punten" })
                File.Delete(Path.Combine(ruwheid, name + ".fc"));
            // The ecotope roughness polygons are present, so the dialog's fixed polygon choice has
            // a class to read.
            Data.Add(variant, "ruwheid/ecotopen_ruwheid.fc", "1|POLYGON ((0 0, 20 0, 20 10, 0 10, 0 0))|102|gras");
            File.WriteAllText(Path.Combine(ruwheid, "lanen.fc"), "#FEATURECLASS\tgeometry=Polyline\tsrid=28992\thasZ=0\tshape=Shape\n"
                + "OBJECTID:OID\tShape:Geometry\tKENMERK:String:100\tDIAMETER:Double\tHOOGTE:Double\tAFSTAND:Double\n"
                + "1\tLINESTRING (0 5, 20 5)\teiken\t0.5\t12\t10\n2\tLINESTRING (0 8, 10 8)\tpopulieren\t0.3\t20\t5\n");
            File.WriteAllText(Path.Combine(ruwheid, "bomen.fc"), "#FEATURECLASS\tgeometry=Point\tsrid=28992\thasZ=0\tshape=Shape\n"
                + "OBJECTID:OID\tShape:Geometry\tKENMERK:String:100\tDIAMETER:Double\tHOOGTE:Double\n1\tPOINT (3 4)\tbeuk\t0.4\t10\n");

            // the lanes are offered (and checked) among the lines
            var input = Dialog.Run(() => new FunctionCreateRoughnessElementsUI().Execute(false, false), rows => { });
            // The dialog returns a list whose third item maps each line class to its checked
            // state; lanen must be checked.
            Assert.True(((Dictionary<string, bool>)((List<object>)input)[2])["lanen"]);
            var function = new FunctionCreateRoughnessElements(input);
            function.Validate();
            function.Execute();

            // a tree every AFSTAND along each lane, with the lane's KENMERK, then the trees of bomen
            var trees = Data.Rows(variant, "ruwheid/ruwheid_punten.fc").Select(r => r.Split('\t')).Select(r => r.First(f => f.StartsWith("POINT")) + "|" + r[2]);
            // Lane 1 runs x 0 to 20 with AFSTAND 10, which gives trees at x 0, 10 and 20; lane 2
            // runs x 0 to 10 with AFSTAND 5, which gives trees at 0, 5 and 10. Both ends are
            // included, and the bomen tree follows the lane trees.
            Assert.Equal(new[] { "POINT (0 5)|eiken", "POINT (10 5)|eiken", "POINT (20 5)|eiken", "POINT (0 8)|populieren", "POINT (5 8)|populieren",
                "POINT (10 8)|populieren", "POINT (3 4)|beuk" }, trees);
        }

        [Fact]
        public void LinesRefusedForAMissingTemplateKeepTheVariantsLines()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            File.WriteAllText(Path.Combine(variant, "baseline.gdb", "ruwheid", "heggen.fc"), "#FEATURECLASS\tgeometry=Polyline\tsrid=28992\thasZ=0\tshape=Shape\n"
                + "OBJECTID:OID\tShape:Geometry\tRUWHEIDSCODE:Integer\tKENMERK:String:100\n");
            Data.Add(variant, "ruwheid/ruwheid_lijnen.fc", "1|LINESTRING (0 9, 9 9)|1|old");
            var template = Path.Combine(system.Settings.TemplateVariantGeoDatabasePath, "ruwheid", "ruwheid_lijnen.fc");
            // The template is moved aside and put back in finally, so other tests in the Jobs
            // collection find it again even if an assertion fails.
            File.Move(template, template + ".away");
            try
            {
                var function = new FunctionCreateRoughnessElements(new List<string> { variant, "heggen" });
                // heggen has no rows, yet the run still throws, and the message names the missing
                // ruwheid_lijnen template.
                var e = Assert.Throws<BaselineException>(() => function.Execute());
                Assert.Contains("ruwheid_lijnen", e.Message);
                // The refusal leaves the variant's existing line row in place.
                Assert.Single(Data.Rows(variant, "ruwheid/ruwheid_lijnen.fc"));
            }
            finally
            {
                File.Move(template + ".away", template);
            }
        }
    }
}
