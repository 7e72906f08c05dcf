/*
 * Checks how SwanData reads a SWAN input file, both an equidistant CGRID line and a curvilinear
 * one whose grid file is named by READ COOR. It also checks how FunctionConvertRgf turns a
 * curvilinear GRD grid into an RGF file and, with onlyroosmnl set, into grid lines in the rooster
 * geodatabase.
 */
using System.Collections.Generic;
using System.IO;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Tools.Tests
{
    /// <summary>The rules the SWAN conversion rests on: reading the SWAN input, and the GRD grid turned into RGF by baswaq.</summary>
    [Collection("Tools")]
    public class SwanRulesTests
    {
        private static string Write(string folder, string name, string text)
        {
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, name);
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void SwanInputGivesItsGridTypeAndGridFiles()
        {
            var folder = Path.Combine(Stand.Root, "swan-rules");
            // Without the REGULAR keyword the seven numbers still map in order to XPC, YPC, ALPC,
            // XLENC, YLENC, MXC and MYC, and the mesh counts 4 and 5 give the description.
            var noRegKeyword = new SwanData(Write(folder, "a.swn", "CGRID 10 20 30 400 500 4 5 CIRCLE 36\n"));
            Assert.True(noRegKeyword.IsValid());
            Assert.Equal("CGRID XPC=10 YPC=20 ALPC=30 XLENC=400 YLENC=500 MXC=4 MYC=5", noRegKeyword.EquidistantGridDef);
            Assert.Equal("4, 5", noRegKeyword.GridsizeMnDescription);

            // For a curvilinear grid of 6 by 7 meshes the range reads 1 1 to 6 7; grid.grd does
            // not exist yet, so only the check that ignores the RGF name passes.
            var missing = new SwanData(Write(folder, "b.swn", "CGRID CURVILINEAR 6 7 CIRCLE 36\nREAD COOR 1. 'grid.grd' 4 0 1 FREE\n"));
            Assert.Equal("SwanGridTypeRGF", missing.GridType);
            Assert.Equal("1 1 6 7", missing.GridMinMax);
            Assert.Equal("grid.grd (missing)", missing.GridFilenameDescription);
            Assert.False(missing.IsValid());
            Assert.True(missing.IsValidIgnoreRgfFilename());

            // With both files beside the input, rereading b.swn resolves both grid names against
            // its folder and the input becomes valid.
            Write(folder, "grid.grd", "");
            Write(folder, "grid.rgf", "");
            var both = new SwanData(Path.Combine(folder, "b.swn"));
            Assert.Equal(Path.Combine(folder, "grid.grd"), both.GridFilenameGrd);
            Assert.Equal(Path.Combine(folder, "grid.rgf"), both.GridFilenameRgf);
            Assert.True(both.IsValid());

            // A CGRID line with too few values throws, while a missing input file only makes the
            // data invalid.
            Assert.Throws<BaselineException>(() => new SwanData(Write(folder, "c.swn", "CGRID 10 20 30\n")));
            Assert.False(new SwanData(Path.Combine(folder, "none.swn")).IsValid());
        }

        [Fact]
        public void CurvilinearGrdGridIsTurnedIntoAnRgfFileBesideIt()
        {
            var system = Stand.Start();
            var variant = Stand.NewVariant();
            var folder = Path.Combine(VariantDataHelper.SwanPath(variant), "curvi");
            // 2 x 1 meshes: 3 x 2 grid points, the x values then the y values.
            Write(folder, "grid.grd", "0 100 200\n0 100 200\n5000 5000 5000\n5100 5100 5100\n");
            var swn = Write(folder, "grid.swn", "CGRID CURVILINEAR 2 1 CIRCLE 36\nREAD COOR 1. 'grid.grd' 4 0 1 FREE\n");

            // With grd_to_rgf as the fifth element the job counts 2 progress steps.
            var convert = new FunctionConvertRgf(new List<object> { variant, swn, new Dictionary<string, bool> { { "onlyroosmnl", false } }, null, "grd_to_rgf" });
            Assert.Equal(2, convert.ProgressSteps);
            convert.Validate();
            convert.Execute();

            var rgf = Path.Combine(folder, "grid.rgf");
            Assert.Equal(rgf, new SwanData(swn).GridFilenameRgf);
            // The second ETA row holds the y values of the second row of grid points.
            Assert.Contains(" ETA=    2 5100 5100 5100", File.ReadAllLines(rgf));
            // baswaq's input file is gone after the run, and exactly one of its logs is kept in
            // the variant's log folder.
            Assert.False(File.Exists(Path.Combine(folder, "baswaq_grd_to_rgf.inv")));
            Assert.Single(Directory.GetFiles(VariantDataHelper.LogPath(variant), "baswaq_grd_to_rgf_*.log"));

            var rooster = new FunctionConvertRgf(new List<object> { variant, swn, new Dictionary<string, bool> { { "onlyroosmnl", true } }, null });
            rooster.Validate();
            rooster.Execute();
            var lines = File.ReadAllLines(Path.Combine(folder, system.Settings.BaswaqRgfTemplateGdb, "rooster_mn_lijnen.fc"));
            // Two header lines, then three lines and two lines for the columns and rows of the 3
            // by 2 grid points.
            Assert.Equal(2 + 3 + 2, lines.Length);
        }
    }
}
