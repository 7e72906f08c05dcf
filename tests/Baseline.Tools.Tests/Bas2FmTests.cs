/*
 * Checks the D-Flow FM conversion path in three tests. The first opens the bas2fm tool dialog on
 * the active variant. The second reads the model name typed into the parameters dialog. The third
 * runs three batch functions and asserts their validation, progress reports and log lines. Logged
 * gathers the text of every .log file under Stand.Root, so assertions can search all loggers'
 * output at once.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Functions;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Tools.Tests
{
    /// <summary>
    /// D-Flow FM: the conversion command (behind its 3D Analyst check) opens the bas2fm tool on the active variant, and
    /// the batch steps hand their parameters to their toolbox tools, which the host runs from the toolbox where the code
    /// looks for it.
    /// </summary>
    [Collection("Tools")]
    public class Bas2FmTests
    {
        private static string Logged()
        {
            // Each file is opened with FileShare.ReadWrite so that a log still held open for
            // writing can be read; the contents are concatenated in the order GetFiles returns
            // them.
            return string.Concat(Directory.GetFiles(Stand.Root, "*.log", SearchOption.AllDirectories).Select(f =>
            {
                using (var reader = new StreamReader(new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return reader.ReadToEnd();
            }));
        }

        [Fact]
        public void ConversionToDFlowFmOpensTheBas2FmToolOnTheActiveVariant()
        {
            var system = Stand.Start();
            var variant = Stand.NewVariant();
            system.Settings.ActiveVariantPath = variant;
            using (var dialogs = new ToolDialogs())
            {
                // The active variant path is read back from settings, checked, then passed as the
                // tool's only input.
                string inputDirectory = system.Settings.ActiveVariantPath;
                VariantDataHelper.CheckActiveVariant(inputDirectory);
                GeoProcessor.OpenBas2FmTool("bas2fm", Stand.Application.hWnd, inputDirectory);

                // Exactly one dialog must open; its tuple holds the toolbox file, the tool name
                // and the input values, here only the variant path.
                var opened = Assert.Single(dialogs.Opened);
                Assert.Equal("BaselineTools.tbx", Path.GetFileName(opened.Item1));
                Assert.Equal("bas2fm", opened.Item2);
                Assert.Equal(new object[] { variant }, opened.Item3);
            }
        }

        [Fact]
        public void TheDFlowFmParametersDialogTakesTheModelNameTyped()
        {
            var system = Stand.Start();
            system.Settings.ActiveVariantPath = Stand.NewVariant();
            // Row 1 of the dialog is filled with rhine, and the returned parameter list must carry
            // it at index 1.
            var parameters = (List<string>)Dialog.Run(() => new FunctionBas2FmUi().Execute(true), rows => rows.Text(1, "rhine"));
            Assert.Equal("rhine", parameters[1]);
        }

        [Fact]
        public void BatchStepsHandTheirParametersToTheirToolboxTools()
        {
            var system = Stand.Start();
            var variant = Stand.NewVariant();
            system.Settings.ActiveVariantPath = variant;
            var grid = Path.Combine(variant, "models", "grid_net.nc");
            var netgeom = Path.Combine(variant, "models", "netgeom.nc");
            // Empty files are written so that the grid and geometry paths exist.
            File.WriteAllText(grid, "");
            File.WriteAllText(netgeom, "");
            // A grid path that does not exist makes BatchValidate return false.
            Assert.False(new FunctionBas2FmInput(new List<string> { grid + ".missing", netgeom, Path.Combine(variant, "models") }).BatchValidate());
            var steps = new List<KeyValuePair<BatchFunction, string>>
            {
                new KeyValuePair<BatchFunction, string>(new FunctionInitialWaterLevel(new List<string> { variant }), "initialwaterlevel \"" + variant + "\""),
                new KeyValuePair<BatchFunction, string>(new FunctionBas2FmInput(new List<string> { grid, netgeom, Path.Combine(variant, "models") }), "bas2fm2 \"" + grid + "\" \"" + netgeom + "\""),
                new KeyValuePair<BatchFunction, string>(new FunctionBas2Fm(new List<string> { variant, "out", "true" }), "bas2fm \"" + variant + "\" \"out\" \"true\""),
            };
            // Each step must validate, report progress 0 then 1, and log an 'Executing:' line with
            // its tool name and quoted arguments. For bas2fm2 the expected text stops after the
            // two .nc paths, which Contains still matches.
            foreach (var step in steps)
            {
                var reported = new List<int>();
                step.Key.ProgressUpdate = reported.Add;
                Assert.True(step.Key.BatchValidate());
                step.Key.Execute();
                Assert.Equal(new[] { 0, 1 }, reported);
                Assert.Contains("Executing: " + step.Value, Logged());
            }
            // The finished lines are checked only after all three steps have run, one for each
            // tool.
            Assert.Contains("Finished executing bas2fm for variant/measure " + variant, Logged());
            Assert.Contains("Finished executing netCDF for variant/measure " + variant, Logged());
            Assert.Contains("Finished executing InitialWaterLevel for variant/measure " + variant, Logged());
        }
    }
}
