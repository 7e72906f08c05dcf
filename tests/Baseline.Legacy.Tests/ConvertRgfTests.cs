/*
 * Runs the RGF conversion end to end on an older variant: an RGF file in a grid folder under the
 * variant's WAQUA path goes through the dialog, and the function built from the dialog's result is
 * validated, executed, and then writes its values to the variant's list file, which is read back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>The RGF conversion from its (older) dialog on an older variant's WAQUA grid folder.</summary>
    [Collection("Jobs")]
    public class ConvertRgfTests
    {
        [Fact]
        public void RgfInAnOlderVariantsWaquaGridFolderGivesItsGridFeatureClasses()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            GeoDatabaseHelper.CreateDataStructure(new DirectoryInfo(variant));
            var grid = Path.Combine(GeoDatabaseHelper.WaquaPath(variant), "grid1");
            Directory.CreateDirectory(grid);
            var rgf = Path.Combine(grid, "grid.rgf");
            File.WriteAllText(rgf, "Coordinate System = Cartesian\n3 3\n0 0 0\n"
                + " ETA= 1 1000 1100 1200\n ETA= 2 1000 1100 1200\n ETA= 3 1000 1100 1200\n"
                + " ETA= 1 2000 2000 2000\n ETA= 2 2100 2100 2100\n ETA= 3 2200 2200 2200\n");

            // The dialog's return value becomes the function's input; the callback fills row 1
            // with the RGF path.
            var input = Dialog.Run(() => new FunctionConvertRGFUI().Execute(false), rows => rows.Text(1, rgf));
            var function = new FunctionConvertRgf(input);
            function.Validate();
            function.Execute();

            // Skip(2) drops the class header and field lines, so the count covers only the cell
            // rows of the template geodatabase written inside the grid folder.
            var cells = File.ReadAllLines(Path.Combine(grid, system.Settings.BaswaqRgfTemplateGdb, "rooster_ws_vlakken.fc")).Skip(2);
            Assert.Equal(4, cells.Count(l => l.Length > 0));
            Assert.Empty(Directory.GetFiles(grid, "roos*"));

            // A batch keeps the values in the variant's list, where the dialog reads them at the batch's next run.
            function.WriteToListFile();
            string[] stored;
            Assert.True(GeoDatabaseHelper.ReadRgfListFile(variant, out stored));
            // The path comes back split over the first two stored values, so their concatenation
            // must equal it; the third value is stored as False.
            Assert.Equal(new[] { rgf, "False" }, new[] { stored[0] + stored[1], stored[2] });
        }
    }
}
