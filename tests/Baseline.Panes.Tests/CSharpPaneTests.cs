/*
 * Drives the add-in's tool panes by reflection. Pane finds a view model type by name in the add-in
 * assembly and sets the inputs on it. Helpers build what the panes read: sea variants with
 * elevation_raster cells, a separate clip geodatabase of polygons, and Logs, which joins a
 * variant's log files for assertion messages and checks. Each test then inspects what the run left
 * behind, such as new folders, geometry in geodatabases, geoprocessing history entries or log
 * text. The projection and merge runs are expected to fail at terrain creation, and the projection
 * test projects back to 28992 in a finally block so later tests find the templates as before.
 */
using ArcGIS.Core.Geometry;
using Baseline;
using Baseline.Controls.Common.Interfaces;
using Baseline.Logic;
using Baseline.Logic.Enums;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Util;
using Xunit;

/// <summary>
/// The panes whose jobs are C# in Baseline.Logic, run as their Run button runs them (IRunFunction: the log, then
/// the run) on the Pro stand-in, from the inputs their views bind.
/// </summary>
public class CSharpPaneTests
{
    /// <summary>The pane's view model, made as the framework makes it, with the given inputs set.</summary>
    private static IRunFunction Pane(string name, params (string Property, object? Value)[] inputs)
    {
        // The type is looked up with throwing on a missing name and created with nonpublic
        // constructors allowed, so a mistyped pane name fails the test at once.
        var pane = Activator.CreateInstance(TestHost.AddIn.GetType("Baseline.AddIn.Panels.ToolsDockpanes." + name, true)!, true)!;
        // Each input goes through the property's public setter; a misspelled property name makes
        // GetProperty return null and the dereference throw.
        foreach (var (property, value) in inputs)
            pane.GetType().GetProperty(property)!.SetValue(pane, value);
        return (IRunFunction)pane;
    }

    /// <summary>
    /// The log is fetched first and passed into RunAsync; the null-forgiving operator assumes
    /// GetLogAsync returns one.
    /// </summary>
    private static async Task<bool> RunAsync(IRunFunction pane) => await pane.RunAsync((await pane.GetLogAsync())!);

    /// <summary>
    /// Reads every file in the variant's metainfo/logs folder and joins them with newlines, for use
    /// both as a failure message and as text to search.
    /// </summary>
    private static string Logs(string variantPath) =>
        string.Join("\n", Directory.GetFiles(Path.Combine(variantPath, "metainfo", "logs")).Select(File.ReadAllText));

    /// <summary>A new geodatabase with clip_polygons holding the given polygons, named n1, n2, ...: its path.</summary>
    private static string ClipFeatureClass(params string[] polygons)
    {
        // Makes a new geodatabase with a clip dataset holding clip_polygons, adds the polygon
        // rows, and returns the feature class path inside that dataset, the form the panes take as
        // a clip feature.
        var gdbPath = TestHost.NewPath("clip.gdb");
        TestData.CreateTemplate(gdbPath, ("clip", "clip_polygons"));
        TestData.AddRows(gdbPath, "clip_polygons", polygons);
        return Path.Combine(gdbPath, "clip", "clip_polygons");
    }

    private static Baseline.Logic.Data.Variant NewSeaVariant(params string[] cells)
    {
        // The variant is made under the shared LogLogic.Instance log, and each given WKT point is
        // added as a row of its elevation_raster.
        var variant = DirectoryLogic.CreateVariantFromTemplate(LogLogic.Instance, TestHost.NewPath("sea"), SurfaceType.Sea);
        TestData.AddRows(variant.GdbPath, "elevation_raster", cells);
        return variant;
    }

    [Fact]
    public async Task AddVariantMeasure_CreatesTheChosenKindFromItsTemplate()
    {
        // The work folder exists beforehand, and the pane creates the measure as its subfolder m1.
        var directory = Directory.CreateDirectory(TestHost.NewPath("work")).FullName;

        Assert.True(await RunAsync(Pane("PaneAddVariantMeasureViewModel", ("Directory", directory), ("VariantName", "m1"),
            ("VariantType", VariantType.Measure), ("VariantSurface", SurfaceType.Sea))));

        // Type and surface are read back from the created folder, not from the pane.
        Assert.Equal(VariantType.Measure, VariantDataHelper.DetermineVariantType(Path.Combine(directory, "m1")));
        Assert.Equal(SurfaceType.Sea, new Baseline.Logic.Data.Variant(Path.Combine(directory, "m1")).Surface);
    }

    [Fact]
    public async Task AddSchematization_GivesTheVariantItsSwanGridAndNeedsAName()
    {
        var variant = TestHost.NewVariant();

        // Without GridName the run fails and logs the missing-name message checked below; the run
        // with grid1 then succeeds.
        Assert.False(await RunAsync(Pane("PaneAddSchematizationViewModel", ("FolderPath", variant.Path))));
        Assert.True(await RunAsync(Pane("PaneAddSchematizationViewModel", ("FolderPath", variant.Path), ("GridName", "grid1"))), Logs(variant.Path));

        Assert.True(Directory.Exists(Path.Combine(variant.Path, "models", "swan", "grid1", "geometry", "output_locations")));
        Assert.Contains("There is no Name Grid specified", Logs(variant.Path));

        // The variant's folders have no place for a SFINCS schematization: it is refused, no folder is made.
        Assert.False(await RunAsync(Pane("PaneAddSchematizationViewModel", ("FolderPath", variant.Path), ("GridName", "grid2"), ("IsSwan", false))));
        Assert.False(Directory.Exists(Path.Combine(variant.Path, "grid2")));
    }

    [Fact]
    public async Task SetProjection_ProjectsTheLandTemplateThenStopsAtItsTerrainFor3DAnalystIsUnlicensed()
    {
        // Both runs fail before anything is projected: a geographic reference and no reference at
        // all are refused.
        Assert.False(await RunAsync(Pane("PaneSetProjectionViewModel", ("SelectedSpatialReference", SpatialReferenceBuilder.CreateSpatialReference(4326)))));
        Assert.False(await RunAsync(Pane("PaneSetProjectionViewModel")));

        // A model boundary at RD New's origin in the shipped land template, projected to WGS 84 / UTM zone 31N.
        var shipped = GeodatabaseHelper.GetPathToBaselineDatabase(LocalSettings.Instance.GetDefaultTemplate(VariantType.Variant, SurfaceType.Land));
        // The ring is closed by repeating its first point; the row goes into the shipped default
        // template, which the run copies into the working template before projecting it.
        TestData.AddRows(shipped, "model_area_polygon", "POLYGON((155000 463000,155100 463000,155100 463100,155000 463000))");
        // The history length before the run, so Skip(runs) sees only the tools this run started.
        var runs = ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.History.Count;
        try
        {
            // The run returns false at terrain creation, but by then the template's polygon and
            // its elevation dataset are already projected.
            Assert.False(await RunAsync(Pane("PaneSetProjectionViewModel", ("SelectedSpatialReference", SpatialReferenceBuilder.CreateSpatialReference(32631)))));

            var template = GeodatabaseHelper.GetPathToBaselineDatabase(LocalSettings.Instance.GetTemplate(VariantType.Variant, SurfaceType.Land));
            var origin = Assert.Single(TestData.Shapes(template, "model_area_polygon")).Coordinates[0];
            // Ranges allow for rounding: RD point (155000, 463000) must land within a 1000 m box
            // around 663500 E, 5781000 N.
            Assert.InRange(origin.X, 663000, 664000);
            Assert.InRange(origin.Y, 5780500, 5781500);
            Assert.Equal(32631, ArcGIS.Core.Data.FileStore.ReadDatasetWkid(Path.Combine(template, "elevation")));
            // The last tool this run started is 3d.CreateTerrain, the step that stops it.
            Assert.Equal("3d.CreateTerrain", ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.History.Skip(runs).Last().Tool);
        }
        finally
        {
            // The shipped template as it was, and the working templates back in RD New.
            Baseline.Logic.Processing.GeoTools.DeleteRows(LogLogic.Instance, Path.Combine(shipped, "elevation", "model_area_polygon"));
            // This run is asserted to succeed, so a failed restore fails the test instead of
            // leaving projected templates behind.
            Assert.True(await RunAsync(Pane("PaneSetProjectionViewModel", ("SelectedSpatialReference", SpatialReferenceBuilder.CreateSpatialReference(28992)))));
        }
    }

    [Fact]
    public async Task Assimilate_MosaicsTheSeaMeasuresRasterIntoTheSeaVariants()
    {
        var variant = NewSeaVariant("POINT(5 5)", "POINT(15 5)");
        // The measure is made next to the variant, so the variant's measure list can name it by
        // the relative path ../measure.
        var measure = DirectoryLogic.CreateEmptyMeasure(LogLogic.Instance, Path.Combine(Path.GetDirectoryName(variant.Path)!, "measure"), variant, SurfaceType.Sea)!;
        // Variant cells lie at x 5 and 15 and measure cells at 15 and 25; after the mosaic the
        // variant holds 5, 15 and 25, with the shared 15 only once.
        TestData.AddRows(measure.GdbPath, "elevation_raster", "POINT(15 5)", "POINT(25 5)");
        File.WriteAllText(Path.Combine(measure.Path, "metainfo", "lists", "append_list.txt"), "elevation_raster\n");
        File.WriteAllText(Path.Combine(variant.Path, "metainfo", "lists", "measure_list.txt"), "../measure\n");

        Assert.True(await RunAsync(Pane("PaneAssimilateMeasureViewModel", ("InputVariant", variant.Path), ("SkipProtocol", true))), Logs(variant.Path));

        Assert.Equal(new[] { 5.0, 15.0, 25.0 }, TestData.Shapes(variant.GdbPath, "elevation_raster").Select(c => c.Coordinate.X).OrderBy(x => x));
    }

    [Fact]
    public async Task Clip_CutsASeaVariantsRasterIntoAnOutputForEachNamedPolygon()
    {
        // The cell at x 5 lies in the first clip square and the one at 25 in the second; the cell
        // at (50, 50) lies in neither, so it must appear in no output.
        var variant = NewSeaVariant("POINT(5 5)", "POINT(25 5)", "POINT(50 50)");
        var output = TestHost.NewPath("out");

        Assert.True(await RunAsync(Pane("PaneClipViewModel", ("InputVariant", variant.Path), ("OutputPath", output), ("OutputName", "clipped"),
            ("ClipFeature", ClipFeatureClass("POLYGON((0 0,10 0,10 10,0 10,0 0))", "POLYGON((20 0,30 0,30 10,20 10,20 0))")))), Logs(variant.Path));

        // Each polygon's output is a folder named after it under the output path, with its own
        // geodatabase holding exactly one cell.
        foreach (var (name, x) in new[] { ("n1", 5.0), ("n2", 25.0) })
            Assert.Equal(x, Assert.Single(TestData.Shapes(GeodatabaseHelper.GetPathToBaselineDatabase(Path.Combine(output, name)), "elevation_raster")).Coordinate.X);
    }

    [Fact]
    public async Task Check_RunsTheProtocolAndContentChecksOnTheInputVariant()
    {
        var variant = TestHost.NewVariant();
        // The geoprocessing history count before the run; ToolboxRuns(runs) reads from that point
        // on.
        var runs = ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.History.Count;

        Assert.True(await RunAsync(Pane("PaneCheckVariantMeasureViewModel", ("InputVariant", variant.Path))));

        // The two toolbox tools run in this order, protocolcheck then contentcheck, each given the
        // variant path as its first parameter.
        Assert.Equal(new[] { "protocolcheck", "contentcheck" }, TestHost.ToolboxRuns(runs).Select(r => Path.GetFileName(r.Tool)));
        Assert.All(TestHost.ToolboxRuns(runs), r => Assert.Equal(variant.Path, r.Values[0]));
    }

    [Fact]
    public async Task MergeLandSea_SeaToLandClipsTheLandVariantIntoTheOutputThenStopsAtItsTerrainFor3DAnalystIsUnlicensed()
    {
        var land = TestHost.NewVariant();
        // Each 10 by 10 section overlaps the clip polygon from (5,-5) to (25,5) in a 5 by 5
        // corner, so both clipped areas come out at 25.
        TestData.AddRows(land.GdbPath, "section_polygons", "POLYGON((0 0,10 0,10 10,0 10,0 0))", "POLYGON((20 0,30 0,30 10,20 10,20 0))");
        var output = Directory.CreateDirectory(TestHost.NewPath("out")).FullName;

        // The run fails at terrain creation, yet the clipped land sections are already in the
        // output geodatabase named merged.
        Assert.False(await RunAsync(Pane("PaneMergeLandSeaViewModel", ("LandVariant", land.Path), ("SeaVariant", NewSeaVariant().Path),
            ("LandToSea", "Sea To Land"), ("NetCdfFeatureclass", ClipFeatureClass("POLYGON((5 -5,25 -5,25 5,5 5,5 -5))")), ("OutputDirectory", output), ("OutputName", "merged"))));

        var clipped = TestData.Shapes(GeodatabaseHelper.GetPathToBaselineDatabase(Path.Combine(output, "merged")), "section_polygons");
        Assert.Equal(new[] { 25.0, 25.0 }, clipped.Select(g => g.Area));
        // The license message is looked for in the first FunctionMerge* file found anywhere under
        // the output folder.
        Assert.Contains("3D Analyst extension license is not available", File.ReadAllText(Directory.GetFiles(output, "FunctionMerge*", SearchOption.AllDirectories).First()));
    }

    [Fact]
    public async Task Batch_ConfiguredForAVariantIsReadBackAndRunsItsToolsOnIt()
    {
        var variant = TestHost.NewVariant();
        var models = Path.Combine(variant.Path, "models");
        // Grid, net geometry and output folder, in the order the bas2fm2 run must receive them.
        var parameters = new List<string> { Path.Combine(models, "grid_net.nc"), Path.Combine(models, "geom.nc"), models };

        // The configure pane, as the batch pane finds it, saves the checked tools for the variant.
        var configure = ArcGIS.Desktop.Framework.FrameworkApplication.DockPaneManager.Find("Baseline_AddIn_Panels_BatchDockpanes_PaneFunctionSelection")!;
        object? Get(string name) => configure.GetType().GetProperty(name)!.GetValue(configure);
        void Set(string name, object value) => configure.GetType().GetProperty(name)!.SetValue(configure, value);
        // VariantPath is a field, not a property, so it is set through GetField.
        configure.GetType().GetField("VariantPath")!.SetValue(configure, variant.Path);
        foreach (var (name, value) in new (string, object)[] { ("NetCdfChecked", true), ("SkipIfProtocol", true), ("InGrid", parameters[0]), ("InNetGeom", parameters[1]), ("Output", models) })
            Set(name, value);
        // After the configuration is saved, the protocol status is marked as passed for the
        // variant before the batch run.
        configure.GetType().GetMethod("OnSaveBatch")!.Invoke(configure, null);
        MetainfoHelper.RefreshProtocolSatus(variant.Path, true);

        // The batch pane lists the variant and shows its saved configuration again (paths relative to the variant).
        var batch = Activator.CreateInstance(TestHost.AddIn.GetType("Baseline.AddIn.Panels.ToolsDockpanes.BatchDockpanes.PaneBatchFunctionsViewModel", true)!, true)!;
        batch.GetType().GetMethod("AddVariant")!.Invoke(batch, new object[] { variant.Path });
        // NetCdfChecked is cleared first, so its return to true shows that
        // CustomizeSelectedVariant reloaded the saved configuration.
        Set("NetCdfChecked", false);
        batch.GetType().GetMethod("CustomizeSelectedVariant")!.Invoke(batch, new object[] { 0 });
        Assert.True((bool)Get("NetCdfChecked")!);
        // A saved path comes back relative to the variant with * for its folder, so models/geom.nc
        // reads as * followed by the separator, models, the separator and geom.nc.
        Assert.Equal("*" + Path.DirectorySeparatorChar + Path.Combine("models", "geom.nc"), Get("InNetGeom"));

        var runs = ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.History.Count;
        Assert.True(await RunAsync((IRunFunction)batch));
        // Exactly one geoprocessing run follows: bas2fm2, with the three parameters resolved back
        // to full paths.
        var run = Assert.Single(ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.History.Skip(runs));
        Assert.EndsWith("bas2fm2", run.Tool);
        Assert.Equal(parameters, run.Values);
    }
}
