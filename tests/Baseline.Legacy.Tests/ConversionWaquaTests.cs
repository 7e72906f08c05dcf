using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Baseline.Jobs.Tests;
using Baseline.Tools.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>The WAQUA conversion from its dialog (the older copy's code) on a variant of the older protocol through FunctionConversionModel.</summary>
    [Collection("Jobs")]
    public class ConversionWaquaTests
    {
        /// <summary>A variant holding a copy of the older template geodatabase.</summary>
        internal static string OlderVariant(string name)
        {
            var variant = Path.Combine(Stand.NewArea(), name);
            var template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "legacy", "variant", "baseline.gdb");
            foreach (var file in Directory.GetFiles(template, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(variant, "baseline.gdb", file.Substring(template.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return variant;
        }

        /// <summary>An older variant with a section over the grid of 2 x 2 cells of 100 m in its WAQUA folder, whose RGF file it returns.</summary>
        private static string VariantWithSectionAndGrid(BaselineSystem system)
        {
            var variant = OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var topografie = Path.Combine(variant, "baseline.gdb", "topografie");
            Directory.CreateDirectory(topografie);
            File.Copy(Path.Combine(variant, "baseline.gdb", "hoogte", "_dataset.sr"), Path.Combine(topografie, "_dataset.sr"));
            File.WriteAllText(Path.Combine(topografie, "secties.fc"), "#FEATURECLASS\tgeometry=Polygon\tsrid=28992\thasZ=0\tshape=Shape\nOBJECTID:OID\tShape:Geometry\n"
                + "1\tPOLYGON ((1000 2000, 1200 2000, 1200 2200, 1000 2200, 1000 2000))\n");
            Directory.CreateDirectory(GeoDatabaseHelper.WaquaPath(variant));
            var rgf = Path.Combine(GeoDatabaseHelper.WaquaPath(variant), "grid.rgf");
            File.WriteAllText(rgf, "Coordinate System = Cartesian\n3 3\n0 0 0\n"
                + " ETA= 1 1000 1100 1200\n ETA= 2 1000 1100 1200\n ETA= 3 1000 1100 1200\n"
                + " ETA= 1 2000 2000 2000\n ETA= 2 2100 2100 2100\n ETA= 3 2200 2200 2200\n");
            return rgf;
        }

        [Fact]
        public void WaquaConversionHandsTheDialogsChosenSectionsToBaswaqAndExportsTheTickedRoughnessOnTheGrid()
        {
            var system = Stand.Start();
            var rgf = VariantWithSectionAndGrid(system);
            var variant = system.Settings.ActiveVariant;
            // roughness over the west half of the grid; the RGF conversion made the grid's rooster geodatabase beside it
            Data.Add(variant, "ruwheid/ruwheid_vlakken.fc", "1|POLYGON ((1000 2000, 1100 2000, 1100 2200, 1000 2200, 1000 2000))|102|gras");
            Data.Add(variant, "ruwheid/ruwheid_lijnen.fc", "1|LINESTRING (1010 2010, 1090 2010)|1201|haag");
            Data.Add(variant, "ruwheid/ruwheid_punten.fc", "1|POINT (1050 2150)|eik|0.5|12");
            new FunctionConvertRgf(new List<object> { variant, rgf, new Dictionary<string, bool> { { "onlyroosmnl", false } }, null }).Execute();

            // sections and roughness are offered ticked
            var input = (List<object>)Dialog.Run(() => new FunctionConversionModelUI(ModelType.Waqua).Execute(false, false, false, false, false),
                rows => rows.Text(2, "run1").Text(4, rgf));
            Assert.Equal(new object[] { variant, "run1", GeoDatabaseHelper.WaquaPath(variant), rgf }, input.GetRange(0, 4));
            var chosen = (Dictionary<string, bool>)input[4];
            Assert.True(chosen["secties"] && chosen["ruwheid_vlakken"] && chosen["ruwheid_lijnen"] && chosen["ruwheid_punten"]);
            Assert.Equal("none", input[5]);

            var function = new FunctionConversionModel(ModelType.Waqua, input);
            Assert.Equal("Conversion Waqua", function.Name);
            function.Validate();
            function.Execute();

            // The sections went to baswaq from the model's invoer folder, on the RGF grid; its model files came back.
            var invoer = Path.Combine(GeoDatabaseHelper.WaquaPath(variant), "invoer");
            Assert.Equal(8, File.ReadAllLines(Path.Combine(invoer, "in_sectie_v.gen")).Length);
            Assert.Equal(2 + 4, File.ReadAllLines(Path.Combine(invoer, "invoer.gdb", "rekenroosterbegrenzing_vlakken.fc")).Length);
            // The roughness polygons cut with the u cells (m 2, n 1 and 2: half each) and the v cells (m 1, n 2: whole).
            Assert.Equal(new[] { "2,1,102,0.500000", "2,2,102,0.500000" }, File.ReadAllLines(Path.Combine(invoer, "in_ruwheid_u.asc")).OrderBy(l => l));
            Assert.Equal(new[] { "1,2,102,1.000000" }, File.ReadAllLines(Path.Combine(invoer, "in_ruwheid_v.asc")));
            Assert.True(File.Exists(Path.Combine(invoer, "in_ruwheid_l.gen")) && File.Exists(Path.Combine(invoer, "in_ruwheid_p.gen")));
        }

        [Fact]
        public void WeirsOnAVariantWithoutRiverAxesAreRefusedForTheAxesTheDialogTicksWithThem()
        {
            var system = Stand.Start();
            var rgf = VariantWithSectionAndGrid(system);
            var variant = system.Settings.ActiveVariant;
            Data.Add(variant, "hoogte/overlaten_routes.fc", "1|LINESTRING (1000 2100, 1200 2100)|1|1");
            Data.Add(variant, "overlaten_events.tab", "1|1|50|3.5|2|2|1");

            // the weirs are offered ticked; the river axes, which the variant lacks, come with them
            var input = (List<object>)Dialog.Run(() => new FunctionConversionModelUI(ModelType.Waqua).Execute(false, false, false, false, false),
                rows => rows.Text(4, rgf));
            Assert.True(((Dictionary<string, bool>)input[4])["overlaten"] && ((Dictionary<string, bool>)input[4])["rivierassen"]);

            var function = new FunctionConversionModel(ModelType.Waqua, input);
            function.Validate();
            var refusal = Assert.Throws<BaselineException>(() => function.Execute());
            Assert.Contains("in_rivieras_l", refusal.Message);
        }

        [Fact]
        public void BatchDialogSavesTheConversionsValuesAsItsListAndTheConversionOpensWithThemInTheBatch()
        {
            var system = Stand.Start();
            var rgf = VariantWithSectionAndGrid(system);
            var variant = system.Settings.ActiveVariant;
            Data.Add(variant, "ruwheid/ruwheid_vlakken.fc", "1|POLYGON ((1000 2000, 1100 2000, 1100 2200, 1000 2200, 1000 2000))|102|gras");
            var lijsten = Directory.CreateDirectory(GeoDatabaseHelper.VariantSubDirectory(variant, "lijsten").FullName).FullName;

            // The batch's WAQUA button opens the conversion for the batch: the weirs and the terrain, which earlier steps
            // of the batch make, are offered ticked; the terrain needs 3D Analyst, which this machine lacks.
            var boxes = MessageBoxes.Answer(() => Dialog.Run(() => new FunctionBatchVariantUI().Execute(),
                rows => Dialog.Run(() => { rows.Click(7); return null; }, conversion => conversion.Text(2, "run1").Text(4, rgf))));
            Assert.Contains(Localization.Baseline_UI.Message3DAnalystNotActivated, boxes);
            Assert.False(File.Exists(Path.Combine(lijsten, "waqua_list.txt")));
            Dialog.Run(() => new FunctionBatchVariantUI().Execute(),
                rows => Dialog.Run(() => { rows.Click(7); return null; }, conversion => conversion.Text(2, "run1").Text(4, rgf).Choose(6, 0)));
            var list = File.ReadAllLines(Path.Combine(lijsten, "waqua_list.txt"));
            Assert.Equal(new[] { "run1", GeoDatabaseHelper.WaquaPath(variant), rgf, "secties", "overlaten", "rivierassen", "ruwheid_vlakken" }, list);

            // Opened in a batch that makes neither, the conversion takes the list's values for what the variant holds.
            var input = (List<object>)Dialog.Run(() => new FunctionConversionModelUI(ModelType.Waqua).Execute(true, false, false, false, false), rows => { });
            Assert.Equal(new object[] { variant, "run1", GeoDatabaseHelper.WaquaPath(variant), rgf }, input.GetRange(0, 4));
            Assert.Equal(new[] { "secties", "ruwheid_vlakken" }, ((Dictionary<string, bool>)input[4]).Where(d => d.Value).Select(d => d.Key));
            Assert.Equal("none", input[5]);
        }
    }
}
