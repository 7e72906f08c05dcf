using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Baseline.Jobs.Tests
{
    /// <summary>
    /// The Tools menu's jobs, each from the values its dialog returns through its function on the stand-in, as the
    /// command does once the extension's and its own licence checks have let it through.
    /// </summary>
    [Collection("Jobs")]
    public class ToolsJobsTests
    {
        /// <summary>
        /// West spans x -10 to 150 and East spans 150 to 310, meeting along x = 150; West holds
        /// route 1 (x 0 to 100) and the point at 50, East holds route 2 (200 to 300) and the point
        /// at 250, and the land-use polygon (x 0 to 300) is split by their shared edge.
        /// </summary>
        private const string West = "POLYGON((-10 -100, 150 -100, 150 100, -10 100, -10 -100))";
        private const string East = "POLYGON((150 -100, 310 -100, 310 100, 150 100, 150 -100))";

        /// <summary>A land variant with two bridge routes and their events, a polygon across both and a bed-level point near each.</summary>
        internal static string LandVariant(string area, string name)
        {
            // Rows are given to Data.Add with '|' between fields and read back by the tests split
            // on tabs; an event's field 1 holds the id that its route keeps in field 2.
            var variant = DataManagementJobsTests.AddVariant(area, name);
            Data.Add(variant, "locations/bridge_routes.fc", "1|LINESTRING (0 0, 100 0)|1", "2|LINESTRING (200 0, 300 0)|2");
            Data.Add(variant, "bridge_events.tab", "1|1|10|1.5|1.5", "2|2|20|2.5|2.5");
            Data.Add(variant, "roughness/land_use_polygons.fc", "1|POLYGON ((0 -50, 300 -50, 300 50, 0 50, 0 -50))|grass");
            Data.Add(variant, "elevation/bedlevel_points.fc", "1|POINT (50 0)|a", "2|POINT (250 0)|b");
            return variant;
        }

        /// <summary>The job ends by building the variant's terrain, a 3D Analyst tool that this machine refuses.</summary>
        private static void RefusedAtTheTerrain(Action job)
        {
            // Assert.Throws needs exactly BaselineException, not a subclass, and the message must
            // name the terrain tool, so a failure earlier in the job does not pass as this
            // refusal.
            Assert.Contains("BuildTerrain is not licensed", Assert.Throws<BaselineException>(job).Message);
        }

        private static object ClipDialog(Func<object> execute, string variant, string clipClass, string output)
        {
            // Row 0 takes the source variant and row 2 the output name; clicking row 1 opens the
            // picker, which answers with the clip class set on it.
            return new Picker { Dataset = clipClass }.Run(execute, rows => rows.Text(0, variant).Click(1).Text(2, output));
        }

        /// <summary>
        /// Route 1 lies inside West and route 2 outside, so one route survives, its event (route id
        /// 1) follows it, and the land-use polygon is cut at x = 150, which gives the "150 50"
        /// corner.
        /// </summary>
        [Fact]
        public void ClipCutsANewVariantToThePolygonWithRouteEventsFollowingTheirRoutes()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = LandVariant(area, "v1");

            var input = ClipDialog(() => new FunctionClipUI().Execute(), variant, Data.PolygonClass(28992, West + "|west"), "v1west");
            RefusedAtTheTerrain(() => new FunctionClip().Execute(input));

            var clipped = Path.Combine(area, "v1west");
            Assert.Single(Data.Rows(clipped, "locations/bridge_routes.fc"));
            Assert.Equal(new[] { "1" }, Data.Rows(clipped, "bridge_events.tab").Select(r => r.Split('\t')[1]));
            Assert.Contains("150 50", Assert.Single(Data.Rows(clipped, "roughness/land_use_polygons.fc")));
            Assert.Contains("POINT (50 0)", Assert.Single(Data.Rows(clipped, "elevation/bedlevel_points.fc")));
            Assert.Equal(2, Data.Rows(variant, "locations/bridge_routes.fc").Length);
            // The clipped geodatabase keeps no intermediate entries named *_Clip*, in any
            // subfolder.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(clipped, "baseline.gdb"), "*_Clip*", SearchOption.AllDirectories));
        }
    
        /// <summary>
        /// With several named polygons, each output variant takes its polygon's name, and the
        /// output name typed into the dialog is not used.
        /// </summary>
        [Fact]
        public void ClipMakesOneVariantPerNameWhenTheClipClassHoldsSeveral()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = LandVariant(area, "v1");
            var clipClass = Data.PolygonClass(28992, West + "|west", East + "|east");

            var input = ClipDialog(() => new FunctionClipUI().Execute(), variant, clipClass, "ignored");
            // The first name's variant is made; its terrain refused, the job ends before the next name.
            RefusedAtTheTerrain(() => new FunctionClip().Execute(input));

            Assert.False(Directory.Exists(Path.Combine(area, "ignored")));
            Assert.Contains("LINESTRING (0 0, 100 0)", Assert.Single(Data.Rows(Path.Combine(area, "west"), "locations/bridge_routes.fc")));
            Assert.Equal(new[] { "1" }, Data.Rows(Path.Combine(area, "west"), "bridge_events.tab").Select(r => r.Split('\t')[1]));
        }

        /// <summary>
        /// The polygon named v1 matches the source variant, so it is skipped; east is therefore the
        /// first output made before the terrain refusal, and the source keeps both of its routes.
        /// </summary>
        [Fact]
        public void ClipSkipsAPolygonNamedLikeTheSourceVariantAndKeepsTheSource()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = LandVariant(area, "v1");

            var input = ClipDialog(() => new FunctionClipUI().Execute(), variant, Data.PolygonClass(28992, West + "|v1", East + "|east"), "ignored");
            RefusedAtTheTerrain(() => new FunctionClip().Execute(input));

            Assert.Equal(2, Data.Rows(variant, "locations/bridge_routes.fc").Length);
            Assert.Contains("LINESTRING (200 0, 300 0)", Assert.Single(Data.Rows(Path.Combine(area, "east"), "locations/bridge_routes.fc")));
        }

        /// <summary>
        /// Two refusals: a class in 4326 for the land variant, and the same West polygon in 28992
        /// for the sea variant, whose data is therefore in another projection than the land
        /// variant's.
        /// </summary>
        [Fact]
        public void ClipRefusesAPolygonInAnotherProjectionThanTheVariants()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var land = LandVariant(area, "land");
            var sea = DataManagementJobsTests.AddVariant(area, "sea", sea: true);

            var wgs = ClipDialog(() => new FunctionClipUI().Execute(), land, Data.PolygonClass(4326, West + "|w"), "out1");
            Assert.Throws<BaselineException>(() => new FunctionClip().Execute(wgs));
            var rd = ClipDialog(() => new FunctionClipUI().Execute(), sea, Data.PolygonClass(28992, West + "|w"), "out2");
            Assert.Throws<BaselineException>(() => new FunctionClip().Execute(rd));
        }

        /// <summary>
        /// Erase keeps what lies outside West: route 2 with event 2, the point at 250, and the
        /// land-use polygon from x = 150 to 300.
        /// </summary>
        [Fact]
        public void EraseMakesANewMeasureWithThePolygonsAreaRemoved()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = LandVariant(area, "v1");

            var input = ClipDialog(() => new FunctionEraseUI().Execute(), variant, Data.PolygonClass(28992, West + "|west"), "m1");
            RefusedAtTheTerrain(() => new FunctionErase().Execute(input));

            var erased = Path.Combine(area, "m1");
            Assert.Contains("LINESTRING (200 0, 300 0)", Assert.Single(Data.Rows(erased, "locations/bridge_routes.fc")));
            Assert.Equal(new[] { "2" }, Data.Rows(erased, "bridge_events.tab").Select(r => r.Split('\t')[1]));
            Assert.Contains("POINT (250 0)", Assert.Single(Data.Rows(erased, "elevation/bedlevel_points.fc")));
            var polygon = Assert.Single(Data.Rows(erased, "roughness/land_use_polygons.fc"));
            Assert.Contains("150 -50", polygon);
            // The removed corner 0 -50 may appear in WKT right after "(" or after ", ", so both
            // forms are ruled out.
            Assert.DoesNotContain("(0 -50", polygon);
            Assert.DoesNotContain(", 0 -50", polygon);
        }
    
        /// <summary>
        /// Execute is called bare here, so on a measure both jobs must finish without throwing;
        /// this measure holds only the two routes.
        /// </summary>
        [Fact]
        public void ClipAndEraseOfAMeasureByTwoNamedPolygonsMakeEachOutput()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var measure = Measure(area, "m1", new string[0], new[] { "bridge_routes" },
                "locations/bridge_routes.fc=1|LINESTRING (0 0, 100 0)|1", "locations/bridge_routes.fc=2|LINESTRING (200 0, 300 0)|2");
            var clipClass = Data.PolygonClass(28992, West + "|west", East + "|east");

            new FunctionClip().Execute(ClipDialog(() => new FunctionClipUI().Execute(), measure, clipClass, "ignored"));
            Assert.Contains("LINESTRING (0 0, 100 0)", Assert.Single(Data.Rows(Path.Combine(area, "west"), "locations/bridge_routes.fc")));
            Assert.Contains("LINESTRING (200 0, 300 0)", Assert.Single(Data.Rows(Path.Combine(area, "east"), "locations/bridge_routes.fc")));
            // The clip leaves no temp_clip_* files beside the clip class.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(clipClass), "temp_clip_*"));

            // The "far" polygon at x 400 to 500 touches nothing, so only the West cut removes
            // anything, and route 2 remains.
            var eraseClass = Data.PolygonClass(28992, West + "|west", "POLYGON((400 -10, 500 -10, 500 10, 400 10, 400 -10))|far");
            new FunctionErase().Execute(ClipDialog(() => new FunctionEraseUI().Execute(), measure, eraseClass, "m2"));
            var erased = Path.Combine(area, "m2");
            Assert.Contains("LINESTRING (200 0, 300 0)", Assert.Single(Data.Rows(erased, "locations/bridge_routes.fc")));
            // Data.Rows gives null because the output has no bed-level class, since the measure
            // had none to copy.
            Assert.Null(Data.Rows(erased, "elevation/bedlevel_points.fc"));
        }

        /// <summary>A measure of the area with its lists, its classes' rows and a successful protocol check behind it.</summary>
        internal static string Measure(string area, string name, string[] eraseList, string[] appendList, params string[] classRows)
        {
            // AddVariant creates the measure in the area; the lists are then written into its
            // Lijsten subfolder.
            var measure = DataManagementJobsTests.AddVariant(area, name, measure: true);
            var lists = VariantDataHelper.VariantSubDirectory(measure, DataProtocol.Directories.Lijsten).FullName;
            File.WriteAllLines(Path.Combine(lists, DataProtocol.Files.EraseList), eraseList);
            File.WriteAllLines(Path.Combine(lists, DataProtocol.Files.AddList), appendList);
            foreach (var entry in classRows)
            {
                // Each entry is "class path=row", split at the first '=' only, so any later '='
                // stays in the row.
                var parts = entry.Split(new[] { '=' }, 2);
                var file = Path.Combine(measure, "baseline.gdb", parts[0]);
                // A class file gets this polygon header only when the measure lacks it; several
                // entries for one class therefore share one header and add one row each.
                if (!File.Exists(file))
                    File.WriteAllLines(file, new[] { "#FEATURECLASS\tgeometry=Polygon\tsrid=28992\thasZ=0\tshape=Shape", "OBJECTID:OID\tShape:Geometry\tTYPE:Integer" });
                Data.Add(measure, parts[0], parts[1]);
            }
            // Without a passed protocol check in its log, the measure would not be taken as
            // checked by assimilation.
            ProtocolChecked(measure);
            return measure;
        }

        internal static void ProtocolChecked(string variant)
        {
            // The log ends in the success line, which is the line the checks read their verdict
            // from.
            File.WriteAllText(Path.Combine(VariantDataHelper.LogPath(variant), DataProtocol.Files.ProtocolCheckLogFile), "checked\nProtocolCheck succeeded\n");
        }

        internal static void MeasureList(string variant, params string[] lines)
        {
            var lists = VariantDataHelper.VariantSubDirectory(variant, DataProtocol.Directories.Lijsten).FullName;
            // Each line names a measure folder relative to the variant, such as "..\\m1"; text
            // after '#' rides along on the line.
            File.WriteAllLines(Path.Combine(lists, DataProtocol.Files.MeasureList), lines);
        }

        /// <summary>The command's steps after its dialog: validate the measures, skip or run the protocol check, execute.</summary>
        internal static FunctionAssimilateMeasures Assimilate(object input)
        {
            var function = new FunctionAssimilateMeasures(input, false);
            // The measures must be valid before any check runs; an invalid list fails the test
            // here rather than in Execute.
            Assert.True(function.MeasuresValid);
            // Its answer is not used; the protocol check runs either way and must pass.
            function.CanProtocolCheckBeSkipped();
            Assert.True(function.ProtocolCheck());
            function.Execute();
            // When Execute throws, as at the terrain refusal, this line is never reached, so no
            // finished line is logged for that run.
            function.WriteFinishedToLog(string.Empty);
            return function;
        }

        [Fact]
        public void AssimilateMeasuresAppliesTheEraseAndAppendListsOfTheMeasuresMergedFirst()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = LandVariant(area, "v1");
            // Two section polygons, both named main, cover West and East; after assimilation they
            // leave a single model-area row.
            Data.Add(variant, "models/section_polygons.fc", "1|" + West + "|main", "2|" + East + "|main");
            ProtocolChecked(variant);
            Measure(area, "m1", new[] { "# erase", "erase_polygons\\erase_land_use_polygons" }, new[] { "land_use_polygons" },
                "erase_polygons/erase_land_use_polygons.fc=1|" + West + "|1",
                "roughness/land_use_polygons.fc=1|POLYGON ((0 -50, 150 -50, 150 50, 0 50, 0 -50))|forest");
            Measure(area, "m2", new string[0], new[] { "bridge_routes", "bridge_events" },
                "locations/bridge_routes.fc=1|LINESTRING (400 0, 500 0)|3", "bridge_events.tab=1|3|30|3.5|3.5");
            // m1 comes first, so its erase list removes the land use inside West before its forest
            // polygon from 0 to 150 is appended; m2 adds route 3 with its event.
            MeasureList(variant, "..\\m1  # roughness", "..\\m2");
            DataManagementJobsTests.SetActiveVariant(variant);

            var input = Dialog.Run(() => new FunctionAssimilateMeasuresUI().Execute(false), rows => rows.Check(3, true));
            RefusedAtTheTerrain(() => Assimilate(input));

            var polygons = Data.Rows(variant, "roughness/land_use_polygons.fc");
            // Field 2 holds the land-use name: forest from m1, and grass cut back to x 150 to 300.
            Assert.Equal(new[] { "forest", "grass" }, polygons.Select(r => r.Split('\t')[2]).OrderBy(n => n));
            Assert.Contains("150 -50", polygons.Single(r => r.EndsWith("grass")));
            Assert.Equal(new[] { "1", "2", "3" }, Data.Rows(variant, "locations/bridge_routes.fc").Select(r => r.Split('\t')[2]));
            Assert.Equal(new[] { "1", "2", "3" }, Data.Rows(variant, "bridge_events.tab").Select(r => r.Split('\t')[1]));
            Assert.Single(Data.Rows(variant, "elevation/model_area_polygon.fc"));
            // The measures were merged first into the area's MergedMeasure folder.
            Assert.True(Directory.Exists(Path.Combine(area, DataProtocol.Directories.MergedMeasure)));
        }

        [Fact]
        public void AssimilateMeasuresRefusesListsNamingWhatIsNotThere()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = LandVariant(area, "v1");
            ProtocolChecked(variant);
            Measure(area, "m1", new[] { "land_use_polygons" }, new string[0]);
            Measure(area, "m2", new[] { "erase_land_use_polygons" }, new[] { "structure_lines" });
            Measure(area, "m3", new string[0], new[] { "no_such_lines" });
            // m1's erase list, m2's erase and append lists and m3's append list each name a class
            // that is not there; the measure's name is the assert message, so a failure shows
            // which one passed.
            foreach (var measure in new[] { "m1", "m2", "m3" })
            {
                MeasureList(variant, "..\\" + measure);
                Assert.False(new FunctionAssimilateMeasures(new object[] { variant, true }, false).MeasuresValid, measure);
            }
            // A measure folder that does not exist is refused as well.
            MeasureList(variant, "..\\gone");
            Assert.False(new FunctionAssimilateMeasures(new object[] { variant, true }, false).MeasuresValid);
        }
    
        [Fact]
        public void CheckVariantRunsTheChecksAndGivesTheVerdictTheirLogsEndIn()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var variant = LandVariant(Stand.NewArea(), "v1");
            ProtocolChecked(variant);
            DataManagementJobsTests.SetActiveVariant(variant);
            var contentLog = Path.Combine(VariantDataHelper.LogPath(variant), DataProtocol.Files.ContentCheckLogFile);

            var input = Dialog.Run(() => new FunctionCheckVariantUI().Execute(), rows => { });
            // With no changes, the dialog returns the active variant and both checks chosen.
            Assert.Equal(new List<string> { variant, "True", "True" }, input);
            File.WriteAllText(contentLog, "checked\nContentCheck succeeded\n");
            var good = new FunctionCheckVariant();
            good.Execute(input);
            Assert.False(good.ScriptProducedErrors);

            // The same content log, now ending in an error count, makes the second run report
            // errors.
            File.WriteAllText(contentLog, "ContentCheck succeeded\n2 errors found\n");
            var check = new FunctionCheckVariant();
            check.Execute(input);
            Assert.True(check.ScriptProducedErrors);

            // Each run in this session writes its own lines into the function log, the second as well.
            var functionLog = File.ReadAllText(Path.Combine(VariantDataHelper.LogPath(variant), "FunctionCheckVariant.log"));
            Assert.Equal(2, Regex.Matches(functionLog, "Function activated at").Count);
            Assert.Contains("Function finished with errors at", functionLog);
        }
    
        /// <summary>
        /// The per-variant batch dialog with only "assimilate measures" chosen, its parameters saved as its parameter
        /// button saves them, and the batch list written as the batch dialog does for each configured variant.
        /// </summary>
        private static void ConfigureAssimilationBatch(string variant)
        {
            // The batch dialog takes no variant, so it works on the active one; each variant must
            // be set active before its batch is configured.
            DataManagementJobsTests.SetActiveVariant(variant);
            // The assimilation's parameters are saved to its list file before the batch dialog
            // records the step.
            new FunctionAssimilateMeasures(new object[] { variant, true }, false).WriteToListFile();
            var input = Dialog.Run(() => new FunctionBatchVariantUi().Execute(),
                rows => rows.Check(1, true).Check(2, false).Check(3, false).Check(4, false).Check(5, false));
            new FunctionBatchVariant(input).WriteToBatchFile();
        }

        private static FunctionBatch RunBatch(string area, params string[] variants)
        {
            // The variants run in the order given, and that order is written to the batch file.
            var batch = new FunctionBatch(new List<object> { area, Path.GetFileName(area), variants.ToList(), false });
            batch.WriteToBatchFile();
            // Execute runs only when validation finds no errors; the closing line is logged either
            // way, unless Execute throws.
            if (batch.Validate() == 0) batch.Execute();
            batch.WriteFinishedToLog();
            return batch;
        }

        /// <summary>
        /// The sea variant runs first and completes; the land variant then assimilates its forest
        /// polygon and is stopped at its terrain.
        /// </summary>
        [Fact]
        public void BatchRunsTheStoredStepsOfEachVariantAndMosaicsASeaVariantsMeasureRasters()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var land = LandVariant(area, "land");
            ProtocolChecked(land);
            Measure(area, "m1", new string[0], new[] { "land_use_polygons" }, "roughness/land_use_polygons.fc=1|" + West + "|forest");
            MeasureList(land, "..\\m1");
            var sea = DataManagementJobsTests.AddVariant(area, "sea", sea: true);
            ProtocolChecked(sea);
            var seaMeasure = DataManagementJobsTests.AddVariant(area, "ms", measure: true, sea: true);
            File.WriteAllLines(Path.Combine(VariantDataHelper.VariantSubDirectory(seaMeasure, DataProtocol.Directories.Lijsten).FullName, DataProtocol.Files.AddList), new[] { "elevation_raster" });
            ProtocolChecked(seaMeasure);
            MeasureList(sea, "..\\ms");
            ConfigureAssimilationBatch(land);
            ConfigureAssimilationBatch(sea);

            // Validated, the sea variant runs to its end; the land variant's run ends at its terrain.
            RefusedAtTheTerrain(() => RunBatch(area, "sea", "land"));

            Assert.Contains(Data.Rows(land, "roughness/land_use_polygons.fc"), r => r.EndsWith("forest"));
            Assert.Contains("sources=" + Path.Combine(seaMeasure, "baseline.gdb") + "\\elevation_raster",
                File.ReadAllText(Path.Combine(sea, "baseline.gdb", "elevation_raster.raster")));
            // Comment lines in the batch file are skipped, leaving the variants in run order.
            Assert.Equal(new[] { "sea", "land" }, File.ReadAllLines(Path.Combine(area, DataProtocol.Files.VariantBatchFile)).Where(l => !l.StartsWith("#")));
        }

        [Fact]
        public void BatchStopsAtAStepThatFailsValidationAndPointsToTheBatchLog()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = LandVariant(area, "v1");
            ProtocolChecked(variant);
            // The measure list names a missing measure, so validation fails and nothing is
            // executed, and the run does not throw.
            MeasureList(variant, "..\\gone");
            ConfigureAssimilationBatch(variant);

            RunBatch(area, "v1");
            var batch = RunBatch(area, "v1");

            // The batch after an earlier batch writes its own closing line into the batch log too.
            Assert.Equal(2, Regex.Matches(File.ReadAllText(Path.Combine(VariantDataHelper.LogPath(variant), "FunctionBatch.log")), "1 validation error").Count);
            var message = batch.GetValidationErrorResultForLogfile();
            // The message must point to the batch log; slashes are turned into backslashes on both
            // sides before the paths are compared.
            Assert.Contains(Path.Combine(VariantDataHelper.LogPath(variant), "FunctionBatch.log").Replace('/', '\\'), message.Replace('/', '\\'));
            Assert.True(File.Exists(Path.Combine(VariantDataHelper.LogPath(variant), "FunctionBatch.log")));
            // With execution skipped, no forest polygon reaches the variant.
            Assert.DoesNotContain(Data.Rows(variant, "roughness/land_use_polygons.fc"), r => r.EndsWith("forest"));
        }
    }
}
