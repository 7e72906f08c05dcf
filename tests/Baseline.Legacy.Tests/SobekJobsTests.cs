using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Jobs.Tests;
using Baseline.Tools.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>
    /// The SOBEK menu's waq2prof steps, from the values their dialogs return through their functions and the
    /// waq2prof stand-in beside the assembly.
    /// </summary>
    [Collection("Jobs")]
    public class SobekJobsTests
    {
        /// <summary>A SOBEK folder with its input and output folders and an SDS file; the active variant set.</summary>
        private static string SobekFolder(out string sds)
        {
            var system = Stand.Start();
            system.Settings.ActiveVariant = Stand.NewFolder("variant");
            var sobek = Stand.NewFolder("sobek");
            Directory.CreateDirectory(Path.Combine(sobek, "invoer"));
            Directory.CreateDirectory(Path.Combine(sobek, "uitvoer"));
            sds = Path.Combine(sobek, "SDS-model");
            File.WriteAllText(sds, "");
            return sobek;
        }

        // criteria 0..7 as the options dialog gives them, then the summer and winter bed levels
        private static List<object> Options() { return new List<object> { 5, 0.75, 2, 2.5, 0.025, 1, 0, 1 }; }
        private static List<object> Levels() { return new List<object> { 5, 10 }; }

        private static Dictionary<string, string> Input(string sobek)
        {
            return File.ReadAllLines(Path.Combine(sobek, "invoer", "waq2prof.inv")).Skip(1)
                .Select(l => l.Split(new[] { ',' }, 2)).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
        }

        [Fact]
        public void ProfilesWriteTheInputFileAndRunWaq2Prof()
        {
            string sds;
            var sobek = SobekFolder(out sds);
            new FunctionConversionProfiles().Execute(new List<object> { sobek, sds, 1, 3, Options(), Levels() });

            var input = Input(sobek);
            Assert.Equal(new[] { "5", "10", "0", "1" }, new[] { input["zomerbed"], input["winterbed"], input["maakruwheid"], input["aantakplasnat"] });
            Assert.Contains("profiles made", File.ReadAllText(Path.Combine(sobek, "uitvoer", "waq2prof_profielen.log")));
        }

        [Fact]
        public void RoughnessStepsGiveWaq2ProfTheMatrixStateAndTheirOwnOptions()
        {
            string sds;
            var sobek = SobekFolder(out sds);
            // no matrix yet, made from SOBEK and replacing the roughness
            new FunctionConversionRoughnessElements().Execute(new List<object> { Waq2ProfAction.Sobek, true, sobek, sds, 1, 3, Options(), Levels() });
            var input = Input(sobek);
            Assert.Equal(new[] { "1", "0", "1" }, new[] { input["maakruwheid"], input["vmatrixaanwezig"], input["vervangruwheden"] });
            Assert.Equal("0", input["schrijfw1w2"]);
            Assert.Equal("1", input["aantakplasnat"]);
            Assert.Contains("roughness made", File.ReadAllText(Path.Combine(sobek, "uitvoer", "waq2prof_ruwheden.log")));

            // a matrix present and confirmed
            new FunctionConversionRoughnessElements().Execute(new List<object> { Waq2ProfAction.Overwrite, false, sobek, sds, 1, 3, Options(), Levels() });
            Assert.Equal("1", Input(sobek)["vmatrixaanwezig"]);

            // nothing to do: no input written, waq2prof not run
            File.Delete(Path.Combine(sobek, "invoer", "waq2prof.inv"));
            new FunctionConversionRoughnessElements().Execute(new List<object> { Waq2ProfAction.None, false, sobek, sds, 1, 3, Options(), Levels() });
            Assert.False(File.Exists(Path.Combine(sobek, "invoer", "waq2prof.inv")));
        }

        [Fact]
        public void RoughnessStepsRunFromTheirCommandsOnASobekFolderOfTheVariant()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            var sobek = Path.Combine(GeoDatabaseHelper.SobekPath(variant), "model1");
            var invoer = Path.Combine(sobek, "invoer");
            Directory.CreateDirectory(invoer);
            Directory.CreateDirectory(Path.Combine(sobek, "uitvoer"));
            // a SOBEK 3 model: its roughness file, no SOBEK-RE one
            foreach (var file in new[] { "SDS-model", GeoDatabaseHelper.DataProtocol.FileNames.SobekResultsCsvFile,
                GeoDatabaseHelper.DataProtocol.FileNames.SobekSchematizationCsvFile, GeoDatabaseHelper.DataProtocol.FileNames.Sobek3RoughnessFile })
                File.WriteAllText(Path.Combine(invoer, file), "");

            System.Func<ESRI.ArcGIS.ADF.BaseClasses.BaseCommand, List<string>> run = command =>
            {
                command.OnCreate(Stand.Application);
                // the log gate's question whether to abort (another job's log may end unfinished) is answered No
                return MessageBoxes.Answer(() => Dialog.Run(() => { command.OnClick(); return null; },
                    rows => rows.Text(1, sobek).Text(2, Path.Combine(invoer, "SDS-model")).Text(4, "3")))
                    .Where(b => b != Localization.Baseline_UI.DlgMessageAbortFunction).ToList();
            };
            Assert.Equal(new[] { "Conversion to SOBEK roughness elements finished." }, run(new CommandConversionRoughnessElementsStep1()));
            Assert.Equal("1", Input(sobek)["maakruwheid"]);
            Assert.Contains("roughness made", File.ReadAllText(Path.Combine(sobek, "uitvoer", "waq2prof_ruwheden.log")));

            // step 2 on the discharges SOBEK computed asks to use their file (the box's OK is no Yes: nothing to do)
            File.WriteAllText(Path.Combine(invoer, GeoDatabaseHelper.DataProtocol.FileNames.SobekAfvoerFile), "");
            var boxes = run(new CommandConversionRoughnessElementsStep2());
            Assert.Equal(2, boxes.Count);
            Assert.Contains(GeoDatabaseHelper.DataProtocol.FileNames.SobekAfvoerFile, boxes[0]);
            Assert.Equal("Conversion to SOBEK roughness elements finished.", boxes[1]);

            // a folder that is no SOBEK model of the variant is refused by name
            var refused = Assert.Throws<BaselineException>(() => Dialog.Run(() => new FunctionConversionRoughnessElementsUI().Execute(1), rows => rows.Text(1, invoer)));
            Assert.Contains("The SOBEK folder " + invoer + " is not valid.", refused.Message);
        }

        [Fact]
        public void Waq2ProfRefusingItsInputStopsTheStep()
        {
            string sds;
            var sobek = SobekFolder(out sds);
            var e = Assert.Throws<BaselineException>(() => new FunctionConversionProfiles().Execute(new List<object> { sobek, sds + "-missing", 1, 3, Options(), Levels() }));
            Assert.Contains("waq2prof", e.Message);
        }
    }
}
