/*
 * Runs the SOBEK-WAQUA relation through its dialog and checks the weirs.csv it writes, then checks
 * that compartments taken from a geodatabase other than basis.gdb are refused. Class writes every
 * input as a text feature class. The Picker answers each browse row of the dialog with its current
 * Dataset, and the dialog's dictionary goes straight to the function's Execute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>The SOBEK-WAQUA relation from its dialog: sections, SOBEK compartments, lakes and grid cells unioned into weirs.csv.</summary>
    [Collection("Jobs")]
    public class RelationSobekWaquaTests
    {
        private const string PolygonHead = "#FEATURECLASS\tgeometry=Polygon\tsrid=28992\thasZ=0\tshape=Shape\n";

        /// <summary>
        /// Creates the geodatabase folder, writes a polygon class from the given field line and
        /// from rows whose '|' separators become tabs, and returns the class path that the dialog
        /// and the function receive.
        /// </summary>
        private static string Class(string gdb, string name, string fields, params string[] rows)
        {
            Directory.CreateDirectory(gdb);
            var path = Path.Combine(gdb, name + ".fc");
            File.WriteAllText(path, PolygonHead + "OBJECTID:OID\tShape:Geometry\t" + fields + "\n" + string.Concat(Array.ConvertAll(rows, r => r.Replace("|", "\t") + "\n")));
            return path;
        }

        [Fact]
        public void RelationWritesEachCellPartInACompartmentAndSectionWithItsAreas()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var gdb = Path.Combine(variant, "baseline.gdb");
            // one section over both cells, a SOBEK compartment over the first, a lake over half of the first
            var sections = Class(gdb, "secties", "SECTIE:Integer\tKENMERK:String:50", "1|POLYGON ((0 0, 20 0, 20 10, 0 10, 0 0))|1|hoofdgeul");
            // The lake spans x 5 to 15, so it cuts the first cell (x 0 to 10, area 100) into two
            // halves of area 50 each and leaves the second cell out.
            var lakes = Class(gdb, "plassen", "PLAS:Integer", "1|POLYGON ((5 0, 15 0, 15 10, 5 10, 5 0))|3");
            var grid = Class(Path.Combine(GeoDatabaseHelper.WaquaPath(variant), "g1", "rooster.gdb"), "rooster_ws_vlakken", "ID:Integer\tM_COORD:Integer\tN_COORD:Integer",
                "1|POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))|1|1|1", "2|POLYGON ((10 0, 20 0, 20 10, 10 10, 10 0))|2|2|1");
            var schematization = Path.Combine(GeoDatabaseHelper.SobekPath(variant), "s1");
            // weirs.csv is written into this SOBEK_Database folder, and the compartments are
            // placed in basis.gdb, which the second test shows the function requires.
            Directory.CreateDirectory(Path.Combine(schematization, "SOBEK_Database"));
            var compartments = Class(Path.Combine(schematization, "basis.gdb"), "sobekvakken", "VAK:Integer", "1|POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))|7");

            var picker = new Picker();
            var input = (Dictionary<string, string>)picker.Run(() => new FunctionRelationSobekWaquaUI().Execute(), rows =>
            {
                // Each Click hands back whatever Dataset holds at that moment, so Dataset has to
                // be set before the click on its row.
                picker.Dataset = sections; rows.Click(1);
                picker.Dataset = lakes; rows.Click(2);
                picker.Dataset = grid; rows.Click(3);
                picker.Dataset = compartments; rows.Click(4);
                rows.Text(5, schematization);
            });
            new FunctionRelationSobekWaqua().Execute(input);

            // the first cell, split by the lake edge; the second cell lies in no compartment
            var lines = File.ReadAllLines(Path.Combine(schematization, "SOBEK_Database", "weirs.csv"));
            // Only the first cell overlaps compartment 7, so the two lines are its two halves.
            // Both carry the same values: 100 is the cell's area and 50 is the area of each half.
            Assert.Equal(2, lines.Length);
            foreach (var line in lines)
                Assert.Equal("7,1,-9999,1,1,100.000000,50.000000,0,0.000000,'hoofdgeul'", line);
        }

        [Fact]
        public void RelationRefusesCompartmentsOutsideTheSobekBaseGeodatabase()
        {
            Stand.Start();
            // This input bypasses the dialog and no files exist; the exception message must name
            // basis.gdb because the compartment path lies in other.gdb.
            var input = new Dictionary<string, string> { { "section", "a.gdb/secties" }, { "grid", "r.gdb/rooster_ws_vlakken" }, { "sobekvak", "other.gdb/sobekvakken" }, { "resultpath", "x" } };
            var e = Assert.Throws<BaselineException>(() => new FunctionRelationSobekWaqua().Execute(input));
            Assert.Contains("basis.gdb", e.Message);
        }
    }
}
