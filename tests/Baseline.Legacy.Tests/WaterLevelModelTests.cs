using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>The water-level model from its dialog's values (behind the dialog's 3D Analyst check): the water-free file loaded and joined to the grid cells, the dry cells dissolved, the wet points selected, and the terrain refused without 3D Analyst.</summary>
    [Collection("Jobs")]
    public class WaterLevelModelTests
    {
        private const string Head = "\tsrid=28992\thasZ=0\tshape=Shape\nOBJECTID:OID\tShape:Geometry\tID:Integer\tM_COORD:Integer\tN_COORD:Integer\n";

        [Fact]
        public void DryCellsAreDissolvedAndWetPointsSelectedThenTheTerrainIsRefused()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;

            // three cells in a row: the first two dry, the third wet; a point in each
            var grid = Stand.NewFolder("grid");
            var rooster = Directory.CreateDirectory(Path.Combine(grid, "rooster.gdb")).FullName;
            File.WriteAllText(Path.Combine(rooster, "rooster_ws_vlakken.fc"), "#FEATURECLASS\tgeometry=Polygon" + Head
                + "1\tPOLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))\t1\t1\t1\n"
                + "2\tPOLYGON ((10 0, 20 0, 20 10, 10 10, 10 0))\t2\t2\t1\n"
                + "3\tPOLYGON ((20 0, 30 0, 30 10, 20 10, 20 0))\t3\t3\t1\n");
            File.WriteAllText(Path.Combine(rooster, "rooster_ws_punten.fc"), "#FEATURECLASS\tgeometry=Point" + Head
                + "1\tPOINT (5 5)\t1\t1\t1\n2\tPOINT (15 5)\t2\t2\t1\n3\tPOINT (25 5)\t3\t3\t1\n");
            var waterFree = Path.Combine(grid, "watervrij.csv");
            File.WriteAllText(waterFree, "x,y,hoogte,m,n,id\n5,5,-999999,1,1,1\n15,5,-999999,2,1,2\n25,5,2.5,3,1,3\n");

            // what the dialog returns: the water-free file, the grid folder, the model name
            var function = new FunctionCreateWaterlevelModel(new List<string> { waterFree, grid, "hw" });
            var table = Path.Combine(variant, "baseline.gdb", "Watervrij_gebied.tab");
            string[] loaded = null;
            function.ProgressUpdate = step => { if (step == 2) loaded = File.ReadAllLines(table); };
            // the run goes through the dry cells and the wet points to the terrain, which needs 3D Analyst
            var refusal = Assert.Throws<BaselineException>(() => function.Execute());
            Assert.Contains("is not licensed", refusal.Message);

            // the water-free file loaded into the table, column for column; the grid cells indexed on id for the join
            Assert.Equal(new[] { "1|-999999|1", "2|-999999|2", "3|2.5|3" },
                loaded.Skip(2).Select(l => l.Split('\t')).Select(r => r[0] + "|" + r[3] + "|" + r[6]));
            Assert.Contains("INDEX_id=id", File.ReadAllLines(Path.Combine(rooster, "rooster_ws_vlakken.fc.idx")));
            // the dry cells (height -999999 from the joined table) dissolved into one polygon on the joined height field
            var memory = Path.Combine(Path.GetTempPath(), "in_memory.gdb");
            var dissolved = File.ReadAllLines(Path.Combine(memory, "Droge_vlakken_opgelost.fc"));
            Assert.Equal("OBJECTID:OID\tShape:Geometry\tWatervrij_gebied_hoogte:Single", dissolved[1]);
            Assert.Equal(new[] { "-999999" }, dissolved.Skip(2).Select(l => l.Split('\t')[2]));
            Assert.Equal(200, new NetTopologySuite.IO.WKTReader().Read(dissolved[2].Split('\t')[1]).Area, 6);
            // only the wet point kept, with its joined height
            var points = File.ReadAllLines(Path.Combine(memory, "Waterhoogte_punten_geselecteerd.fc"));
            int height = points[1].Split('\t').ToList().IndexOf("Watervrij_gebied_hoogte:Single");
            Assert.Equal(new[] { "POINT (25 5)|2.5" }, points.Skip(2).Select(l => l.Split('\t')).Select(r => r[1] + "|" + r[height]));
            // The table and the dry cells' layer file were only lent to the job.
            Assert.False(File.Exists(table));
            Assert.False(File.Exists(Path.Combine(grid, "Droge_vlakken.lyr")));
        }
    }
}
