using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        [Fact]
        public void SwanConversionWritesTheBaswaqModelInputAndRunsBaswaqOnIt()
        {
            var system = Stand.Start();
            var variant = Stand.NewVariant();
            system.Settings.ActiveVariantPath = variant;
            var swn = SwanFile(variant, Rectilinear);

            var input = (List<object>)Dialog.Run(() => new FunctionConversionModelUI().Execute(false), rows =>
            {
                Dialog.Type(rows[2], "run1");
                Dialog.Type(rows[3], swn);
            });
            Assert.Equal(new object[] { variant, "run1", Path.GetDirectoryName(swn), swn }, input.Take(4));
            Assert.Null(input[7]);

            var function = new FunctionConversionModel(ModelType.Swan, input);
            var reported = new List<int>();
            function.ProgressUpdate = reported.Add;
            function.Validate();
            function.Execute();

            Assert.Equal(function.ProgressSteps, reported.Count);
            var working = Path.Combine(Path.GetDirectoryName(swn), "run1");
            Assert.Equal(new[] { "1", "run1", "2", "4", "11", working, "26", "CGRID XPC=1000 YPC=2000 ALPC=0. XLENC=300 YLENC=200 MXC=3 MYC=2", "132", "2" },
                File.ReadAllLines(Path.Combine(working, system.Settings.BaswaqWaquaInputFile)));
            Assert.True(Directory.Exists(Path.Combine(working, system.Settings.BaswaqWaquaTemplateGdb)));
            var log = Assert.Single(Directory.GetFiles(VariantDataHelper.LogPath(variant), "baswaq_*.log"));
            Assert.EndsWith("klaar", File.ReadAllLines(log).Last());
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
