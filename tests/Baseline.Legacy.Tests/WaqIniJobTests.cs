/*
 * Runs the WAQUA initial water level job end to end on a small hand-written data set. The data is
 * a lake polygon and a summer-bed polygon in the active variant's topografie dataset, and a grid
 * of two 10 by 10 cells. The dialog is filled with the grid folder, the rgf file and the simbox
 * file, and its result goes to FunctionWaqIni.Execute. The asserts read the plascel.asc and
 * zomcel.asc files in the grid's initieel folder as numbers and check that the waqini output
 * exists. They also check that the intersection class and the added cell-area field are gone
 * afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>The WAQUA initial water level job from its dialog: lakes and summer bed cut by the grid cells, then waqini.</summary>
    [Collection("Jobs")]
    public class WaqIniJobTests
    {
        /// <summary>
        /// Header of the text feature class files used here: polygon geometry, SRID 28992, no Z,
        /// geometry column Shape; each file appends its own column line as name:type pairs.
        /// </summary>
        private const string PolygonHead = "#FEATURECLASS\tgeometry=Polygon\tsrid=28992\thasZ=0\tshape=Shape\n";

        [Fact]
        public void WaqIniWritesTheCellShareOfLakesAndSummerBedAndRunsWaqini()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var topografie = Path.Combine(variant, "baseline.gdb", "topografie");
            Directory.CreateDirectory(topografie);
            // The dataset's spatial reference file holds only 28992, matching the header of its
            // feature classes.
            File.WriteAllText(Path.Combine(topografie, "_dataset.sr"), "28992");
            // The lake spans x 5 to 15 over the full cell height, so it covers 5 by 10 = 50 of
            // each cell's 100; its MAAIVELDHOOGTE of -2.5 is carried into each output row.
            File.WriteAllText(Path.Combine(topografie, "plassen.fc"), PolygonHead + "OBJECTID:OID\tShape:Geometry\tMAAIVELDHOOGTE:Double\n"
                + "1\tPOLYGON ((5 0, 15 0, 15 10, 5 10, 5 0))\t-2.5\n");
            // The summer bed spans x 0 to 20 and y 0 to 5, again half of each cell: 10 by 5 = 50.
            File.WriteAllText(Path.Combine(topografie, "zomerbed.fc"), PolygonHead + "OBJECTID:OID\tShape:Geometry\n"
                + "1\tPOLYGON ((0 0, 20 0, 20 5, 0 5, 0 0))\n");

            // the grid: two cells of 10 x 10, its rooster.gdb, and the rgf and simbox files
            var grid = Stand.NewFolder("grid");
            Directory.CreateDirectory(Path.Combine(grid, "rooster.gdb"));
            var initieel = Directory.CreateDirectory(Path.Combine(grid, "initieel")).FullName;
            var cells = Path.Combine(grid, "rooster.gdb", "rooster_ws_vlakken.fc");
            // Cell 1 covers x 0 to 10 with ID 1 and M_COORD 1; cell 2 covers x 10 to 20 with ID 2
            // and M_COORD 2; both have N_COORD 1.
            File.WriteAllText(cells, PolygonHead + "OBJECTID:OID\tShape:Geometry\tID:Integer\tM_COORD:Integer\tN_COORD:Integer\n"
                + "1\tPOLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))\t1\t1\t1\n2\tPOLYGON ((10 0, 20 0, 20 10, 10 10, 10 0))\t2\t2\t1\n");
            var rgf = Path.Combine(grid, "grid.rgf");
            var simbox = Path.Combine(initieel, "simbox");
            // The rgf and simbox files only have to exist, so they are written empty.
            File.WriteAllText(rgf, "");
            File.WriteAllText(simbox, "");

            // Dialog rows 1, 2 and 3 get the grid folder, the rgf path and the simbox path; the
            // result is cast to the object list that FunctionWaqIni.Execute takes.
            var input = (List<object>)Dialog.Run(() => new FunctionWaqIniUI().Execute(), rows => rows.Text(1, grid).Text(2, rgf).Text(3, simbox));
            new FunctionWaqIni().Execute(input);

            // each lake part and summer bed part with its cell, its own area and the cell's
            var plascel = File.ReadAllLines(Path.Combine(initieel, "plascel.asc"));
            // The lake's row for cell 1 begins 1, 1, then holds the height -2.5, the part area 50
            // and the cell area 100; the next assert is the same row for cell 2, which begins 2,
            // 1.
            Assert.Contains(plascel, l => Numbers(l).SequenceEqual(new[] { 1, 1, -2.5, 50, 100 }));
            Assert.Contains(plascel, l => Numbers(l).SequenceEqual(new[] { 2, 1, -2.5, 50, 100 }));
            var zomcel = File.ReadAllLines(Path.Combine(initieel, "zomcel.asc"));
            // Summer bed rows have no height, so they hold four numbers: 1, 1, the part area 50
            // and the cell area 100; only the first cell's row is asserted.
            Assert.Contains(zomcel, l => Numbers(l).SequenceEqual(new[] { 1, 1, 50, 100.0 }));
            Assert.True(File.Exists(Path.Combine(initieel, "initieel_waterstandsveld")));
            // the intersections and the copied cell area do not stay behind
            Assert.False(File.Exists(Path.Combine(variant, "baseline.gdb", "plassen_cel.fc")));
            // The second line of the cells file is its column list; a cell-area field added during
            // the run must not remain in it.
            Assert.DoesNotContain("Shape_Area_rooster_ws_vlakken", File.ReadAllLines(cells)[1]);
        }

        /// <summary>
        /// Splits a line on commas, spaces and tabs and parses each piece with the invariant
        /// culture; a piece that is not a number becomes NaN, so a row with text never matches the
        /// all-numeric expected sequences.
        /// </summary>
        private static IEnumerable<double> Numbers(string line)
        {
            // One variable for every call of the lambda; each TryParse writes it just before the
            // conditional reads it.
            double d;
            return line.Split(new[] { ',', ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : double.NaN);
        }
    }
}
