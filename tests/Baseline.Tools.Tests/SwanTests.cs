using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Tools.Tests
{
    /// <summary>
    /// SWAN conversion, from the values its dialog returns (behind the command's ArcInfo, 3D and Spatial Analyst
    /// checks): the SWAN input read, the baswaq input written and run through the batch file, the grid files read back
    /// into the rooster geodatabase; and the rules they rest on.
    /// </summary>
    [Collection("Tools")]
    public class SwanTests
    {
        private const string Rectilinear = "PROJECT 'rhine' '01'\n\nCGRID REGULAR xpc=1000 ypc=2000 alpc=0. &\n 300 200 3 2 CIRCLE 36 0.05 1.0\nINPGRID BOTTOM REG 1000 2000 0 3 2 100 100\n";

        /// <summary>A variant with a SWAN grid folder holding the given input file.</summary>
        private static string SwanFile(string variant, string text, string name = "grid.swn")
        {
            var folder = Path.Combine(VariantDataHelper.SwanPath(variant), "grid1");
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, name);
            File.WriteAllText(file, text);
            return file;
        }

        private static int Rows(string gdb, string featureClass)
        {
            return File.ReadAllLines(Path.Combine(gdb, featureClass + ".fc")).Skip(2).Count(l => l.Length > 0);
        }

        /// <summary>Appends rows ("oid|wkt|fields") to a feature class or table of the variant's geodatabase.</summary>
        private static void Add(string variant, string dataset, params string[] rows)
        {
            var path = Path.Combine(variant, "baseline.gdb", dataset);
            Assert.True(File.Exists(path), path);
            File.AppendAllText(path, string.Concat(rows.Select(r => r.Replace("|", "\t") + "\n")));
        }

        /// <summary>The dialog filled with a model name and the SWAN file, the given options checked, the others not.</summary>
        private static List<object> DialogValues(string swn, params string[] options)
        {
            var offered = new[] { "Depth from terr/raster", "Obstacles", "Output locs", "elevation interpolation" };
            return (List<object>)Dialog.Run(() => new FunctionConversionModelUI().Execute(false), rows =>
            {
                rows.Text(2, "run1").Text(3, swn);
                foreach (var box in Enumerable.Range(0, rows.Count).SelectMany(i => Dialog.All<CheckBox>(rows[i])).Where(c => offered.Contains(c.Text)))
                    box.Checked = options.Contains(box.Text);
            });
        }

        [Fact]
        public void SwanConversionExportsTheChosenDatasetsAndReadsBaswaqsModelFilesIntoTheInputGeodatabase()
        {
            var system = Stand.Start();
            var variant = Stand.NewVariant();
            system.Settings.ActiveVariantPath = variant;
            var swn = SwanFile(variant, Rectilinear);
            Add(variant, "models/section_polygons.fc", "1|POLYGON ((1000 2000, 1200 2000, 1200 2200, 1000 2200, 1000 2000))|main");
            Add(variant, "locations/output_location_points.fc", "1|POINT (1150 2150)|buoy");

            var input = DialogValues(swn, "Output locs");
            Assert.Equal(new object[] { variant, "run1", Path.GetDirectoryName(swn), swn }, input.Take(4));
            Assert.Equal(new[] { DataProtocol.RiverBedZones.DatasetName, DataProtocol.OutputLocationsPoints.DatasetName },
                ((Dictionary<string, bool>)input[4]).Keys);
            Assert.Null(input[7]);

            var function = new FunctionConversionModel(ModelType.Swan, input);
            var reported = new List<int>();
            function.ProgressUpdate = reported.Add;
            function.Validate();
            function.Execute();

            Assert.Equal(function.ProgressSteps, reported.Count);
            var folder = Path.GetDirectoryName(swn);
            var geometry = Path.Combine(folder, "geometry");
            // baswaq read the exported datasets under their codes; its input and batch files are gone, its log stays.
            var log = File.ReadAllLines(Path.Combine(folder, system.Settings.BaswaqLogFile));
            Assert.Equal(new[] { "41", "42", "61", "62" }, log.Where(l => l.StartsWith("Model input ")).Select(l => l.Split(' ', ':')[2]));
            Assert.Contains("Model input 41: " + Path.Combine(geometry, "in_sectie_v.gen"), log);
            Assert.EndsWith("klaar", log.Last());
            Assert.Empty(Directory.GetFiles(folder, "*.inv").Concat(Directory.GetFiles(folder, "*.bat")));
            Assert.Single(Directory.GetFiles(VariantDataHelper.LogPath(variant), "baswaq_*.log"));

            // The model files on the grid, read back: the four cells of the sections and their eight outer edges.
            var invoer = Path.Combine(geometry, system.Settings.BaswaqWaquaTemplateGdb);
            Assert.Equal(4, Rows(invoer, "rekenroosterbegrenzing_vlakken"));
            Assert.Contains(File.ReadAllLines(Path.Combine(invoer, "rekenroosterbegrenzing_vlakken.fc")), l => l.EndsWith("\tPOLYGON ((1100 2100, 1100 2200, 1200 2200, 1200 2100, 1100 2100))\t5"));
            Assert.Equal(8, Rows(invoer, "schotjes_rekenrooster_lijnen"));
            Assert.Equal(0, Rows(invoer, "overlaten_lijnen"));
        }

        [Fact]
        public void SwanConversionWithDepthExportsItsDatasetsAndStopsAtTheBedLevelsWithoutTheAnalystLicences()
        {
            var system = Stand.Start();
            var variant = Stand.NewVariant("sea1", true);
            system.Settings.ActiveVariantPath = variant;
            var swn = SwanFile(variant, Rectilinear);
            Add(variant, "models/section_polygons.fc", "1|POLYGON ((1000 2000, 1300 2000, 1300 2200, 1000 2200, 1000 2000))|main");
            Add(variant, "models/flow_blocking_lines.fc", "1|LINESTRING (1200 2000, 1200 2200)|dam");
            Add(variant, "models/flow_blocking_polygons.fc", "1|POLYGON ((1010 2010, 1090 2010, 1090 2090, 1010 2090, 1010 2010))|hwatvrij",
                "2|POLYGON ((1110 2010, 1190 2010, 1190 2090, 1110 2090, 1110 2010))|other");

            var input = DialogValues(swn, "Depth from terr/raster");
            Assert.Equal(DataProtocol.Elevationmodel.TerrainElevationmodelName + DataProtocol.Elevationmodel.Terrain, input[5]);
            // The command makes the rooster geodatabase of the grid first when the depth comes from the terrain.
            var rgf = new FunctionConvertRgf(new List<object> { variant, swn, new Dictionary<string, bool> { { "onlyroosmnl", false } }, null });
            rgf.Validate();
            rgf.Execute();

            var function = new FunctionConversionModel(ModelType.Swan, input);
            function.Validate();
            var refusal = Assert.Throws<BaselineException>(() => function.Execute());
            Assert.Contains("InterpolateShape is not licensed", refusal.Message);

            // Before the bed levels: the sections and one high-water-free line file of the flow-blocking line and the
            // outline of the 'hwatvrij' polygon; baswaq has not run.
            var geometry = Path.Combine(Path.GetDirectoryName(swn), "geometry");
            Assert.True(File.Exists(Path.Combine(geometry, "in_sectie_v.gen")));
            Assert.Equal(2, File.ReadAllLines(Path.Combine(geometry, "in_schot_l.gen")).Count(l => l.Length == 10));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(swn), system.Settings.BaswaqLogFile)));
            Assert.Empty(Directory.GetFiles(geometry, "rrbbw_v.gen"));
        }

        [Fact]
        public void RgfConversionOfASwanGridLoadsTheGridIntoTheRoosterGeodatabase()
        {
            var system = Stand.Start();
            var variant = Stand.NewVariant();
            var swn = SwanFile(variant, Rectilinear);

            var convert = new FunctionConvertRgf(new List<object> { variant, swn, new Dictionary<string, bool> { { "onlyroosmnl", false } }, null });
            convert.Validate();
            convert.Execute();

            var rooster = Path.Combine(Path.GetDirectoryName(swn), system.Settings.BaswaqRgfTemplateGdb);
            Assert.Equal(12, Rows(rooster, "rooster_bp_punten"));
            Assert.Equal(6, Rows(rooster, "rooster_ws_vlakken"));
            Assert.Equal(6, Rows(rooster, "rooster_ws_punten"));
            Assert.Equal(4 + 3, Rows(rooster, "rooster_mn_lijnen"));
            Assert.Equal(2, Rows(rooster, "rooster_bp_vlakken"));
            Assert.Equal(4, Rows(rooster, "rooster_u_vlakken"));
            Assert.Equal(3, Rows(rooster, "rooster_v_vlakken"));
            Assert.Contains(File.ReadAllLines(Path.Combine(rooster, "rooster_ws_punten.fc")), l => l.EndsWith("\tPOINT (1050 2050)\t1\t1\t1"));
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(swn), "roos*"));
        }
    }
}
