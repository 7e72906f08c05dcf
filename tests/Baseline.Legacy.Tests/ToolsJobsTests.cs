/*
 * Tests three legacy tool jobs on a started test system, in the shared Jobs collection so that
 * xUnit runs them one at a time with the other job tests. The language test makes a choice in the
 * language dialog and checks that it is stored and applied. It then resets the culture and builds
 * the toolbar through a new host to show the choice is applied again. Its finally block restores
 * English for later tests. The other two tests expect the elevation model to be refused without 3D
 * Analyst, and drive the ASCII export dialog over a one-polygon class.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>The language choice (applied at once and at the next start) and the ASCII export from their dialogs, and the elevation model behind its 3D check.</summary>
    [Collection("Jobs")]
    public class ToolsJobsTests
    {
        [Fact]
        public void LanguageIsStoredAndAppliedToTheUiCulture()
        {
            var system = Stand.Start();
            // Kept so the finally block can restore the thread's UI culture, which both the dialog
            // and the host start below change.
            var before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // After the dialog callback makes its choice, nl-NL is expected in three places:
                // the stored setting, the current thread's UI culture and the system's culture.
                Dialog.Run(() => { new CommandLanguage().OnClick(); return null; }, rows => rows.Choose(0, 1));
                Assert.Equal("nl-NL", system.Settings.Language);
                Assert.Equal("nl-NL", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("nl-NL", system.CultureInfo.Name);

                // the next start: the host makes the toolbar before any caption is read
                Thread.CurrentThread.CurrentUICulture = before;
                // Resetting both cultures to English means the asserts after the host start can
                // only pass if the stored language is read back and applied again.
                system.CultureInfo = new CultureInfo("en-US");
                using (var window = new ArcMap.MainWindow())
                {
                    var host = new ArcMap.ArcMapHost(window);
                    // Registering the toolbar's assembly and creating the toolbars must yield
                    // exactly one ArcMapToolbar, and this start is expected to reapply the stored
                    // language.
                    host.RegisterComponents(typeof(ArcMapToolbar).Assembly);
                    Assert.IsType<ArcMapToolbar>(Assert.Single(host.CreateToolbars()));
                }
                Assert.Equal("nl-NL", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("nl-NL", system.CultureInfo.Name);
            }
            finally
            {
                // Runs even when an assert fails, so later tests start with English stored and the
                // original UI culture.
                system.Settings.Language = "en-US";
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }

        [Fact]
        public void ElevationModelIsRefusedWithoutThe3DAnalystLicence()
        {
            Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            var none = new Dictionary<string, bool>();
            // The arguments go in by position: the variant, an empty dictionary, one with kades
            // set to true, the string kruinhoogte and another empty dictionary.
            var function = new FunctionComputeElevationModel(new List<object> { variant, none, new Dictionary<string, bool> { { "kades", true } }, "kruinhoogte", none });

            // Validate is expected to refuse with a BaselineException whose message names the
            // missing 3D Analyst license.
            var refused = Assert.Throws<BaselineException>(() => function.Validate());
            Assert.Contains("3D Analyst license is required", refused.Message);
        }

        [Fact]
        public void ExportToAsciiWritesTheGeometryAndAttributesOfTheChosenClass()
        {
            Stand.Start();
            var output = Stand.NewFolder("export");
            // One 10 by 10 polygon in SRID 28992 with the value west after the bar; the export
            // test looks for that value in the .asc file.
            var polygons = Data.PolygonClass(28992, "POLYGON((0 0, 10 0, 10 10, 0 10, 0 0))|west");

            // The callback clicks the first row to pick the class and types the output folder into
            // the second row; the dialog's result becomes the job's input.
            var input = new Picker { Dataset = polygons }.Run(() => new FunctionExportToAsciiUI().Execute(), rows => rows.Click(0).Text(1, output));
            new FunctionExportToAscii().Execute(input);

            // Geometry is expected in a file ending _v.gen, and attributes in exactly one .asc
            // file.
            var files = Directory.GetFiles(output);
            Assert.Contains(files, f => f.EndsWith("_v.gen"));
            Assert.Contains("west", File.ReadAllText(Assert.Single(files, f => f.EndsWith(".asc"))));
        }
    }
}
