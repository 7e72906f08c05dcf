/*
 * Runs the add-in's clip, assimilate, check, merge and batch-validation code on variants made from
 * the test templates. Each job writes its log into the variant or the output folder, and the tests
 * check both the resulting geodatabase rows and the log text. NewVariant and ClipFeatureClass
 * build small polygon data through TestData. VariantWithMeasure adds a measure beside the variant
 * whose lists replace part of the variant's square. Several jobs write their data and then fail at
 * the terrain step, so the tests check the geometry already written and the licence message in the
 * log.
 */
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline;
using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Data.Batch;
using Baseline.Logic.Functions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Logic.BatchLogic;
using Baseline.Logic.Protocol;
using Xunit;

/// <summary>
/// The C# tools of the add-in (clip, assimilate, check, batch validation), each run as its pane's view model runs it:
/// its function or logic class with a log in the variant, on the file-backed Pro stand-in.
/// </summary>
public class ToolJobTests
{
    /// <summary>
    /// A 10 by 10 square at the origin, area 100.
    /// </summary>
    private const string Square = "POLYGON((0 0,10 0,10 10,0 10,0 0))";

    /// <summary>
    /// Each WKT string becomes one row of section_polygons in a fresh land variant.
    /// </summary>
    private static Variant NewVariant(params string[] sections)
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        TestData.AddRows(variant.GdbPath, "section_polygons", sections);
        return variant;
    }

    /// <summary>
    /// Builds its own geodatabase with a dataset clip and a polygon class clip_polygons that has a
    /// NAME field, fills it with the given polygons and returns the opened class; AddRows sets NAME
    /// to n followed by each row's object id.
    /// </summary>
    private static FeatureClass ClipFeatureClass(params string[] polygons)
    {
        var gdbPath = TestData.NewPath("clip.gdb");
        TestData.CreateTemplate(gdbPath, ("clip", "clip_polygons"));
        TestData.AddRows(gdbPath, "clip_polygons", polygons);
        using var gdb = new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(gdbPath)));
        return gdb.OpenDataset<FeatureClass>("clip_polygons");
    }

    [Fact]
    public async Task Clip_CutsTheVariantDataThenStopsAtTheTerrainFor3DAnalystIsUnlicensed()
    {
        // Two squares, at x 0 to 10 and at x 20 to 30.
        var variant = NewVariant(Square, "POLYGON((20 0,30 0,30 10,20 10,20 0))");
        var output = TestData.NewPath("out");
        // The log is created inside the variant, where TestData.Logs later reads it from
        // metainfo/logs.
        var log = LogLogic.CreateInVariant(variant.Path, "FunctionClip");

        // The clip polygon spans x 5 to 25 and y -5 to 5, so it overlaps each square in a 5 by 5
        // piece; that is why both clipped sections have area 25.
        var result = await new ClipFunction(log, variant.Path, ClipFeatureClass("POLYGON((5 -5,25 -5,25 5,5 5,5 -5))"), output, "clipped").Run();

        // The clipped variant is written to output/clipped, and GetPathToBaselineDatabase gives
        // its geodatabase path.
        var clipped = TestData.Shapes(GeodatabaseHelper.GetPathToBaselineDatabase(Path.Combine(output, "clipped")), "section_polygons");
        Assert.Equal(new[] { 25.0, 25.0 }, clipped.Select(g => g.Area));
        // The sections are clipped before the run fails at the terrain step, which the log reports
        // as missing the 3D Analyst licence.
        Assert.False(result.Succesful);
        Assert.Contains("3D Analyst extension license is not available", TestData.Logs(variant.Path));
    }

    [Fact]
    public async Task Clip_RefusesMissingInputAndOutputThatHoldsAVariant()
    {
        var variant = NewVariant(Square);
        var log = LogLogic.CreateInVariant(variant.Path, "FunctionClip");
        var output = TestData.NewPath("out");
        // Creating the output's baseline geodatabase folder in advance makes the third call meet
        // an existing variant.
        Directory.CreateDirectory(GeodatabaseHelper.GetPathToBaselineDatabase(Path.Combine(output, "clipped")));

        // The three calls have a null clip class, a null output folder, and an output that already
        // holds a geodatabase; each fails, and only the last one's log message is asserted.
        Assert.False((await new ClipFunction(log, variant.Path, null, output, "clipped").Run()).Succesful);
        Assert.False((await new ClipFunction(log, variant.Path, ClipFeatureClass(Square), null, "clipped").Run()).Succesful);
        Assert.False((await new ClipFunction(log, variant.Path, ClipFeatureClass(Square), output, "clipped").Run()).Succesful);
        Assert.Contains("already contains a baseline geodatabase", TestData.Logs(variant.Path));
    }

    [Fact]
    public async Task ClipMultiple_NeedsNamesToTellSeveralPolygonsApart()
    {
        var variant = NewVariant(Square);
        // Two clip polygons that differ only in place.
        var clip = ClipFeatureClass(Square, "POLYGON((20 0,30 0,30 10,20 10,20 0))");
        // The NAME column is removed from the stored fields and from every row, so the two clip
        // polygons have no name to tell them apart.
        var data = FileStore.Read(FileStore.FindDatasetFile(clip.GetPath().LocalPath)!);
        data.Fields.RemoveAll(f => f.Name == "NAME");
        data.Rows.ForEach(r => r.RemoveAt(1));
        FileStore.Write(FileStore.FindDatasetFile(clip.GetPath().LocalPath)!, data);

        // ClipMultiple returns null rather than writing unnamed outputs.
        Assert.Null(await ClipLogic.ClipMultiple(TestData.Log, variant, clip, TestData.NewPath("out"), "clipped"));
    }

    /// <summary>
    /// The measure goes in a sibling folder named measure, which the variant's measure list reaches
    /// by the relative path ../measure.
    /// </summary>
    private static (Variant Variant, string Lists) VariantWithMeasure()
    {
        var variant = NewVariant(Square);
        var measurePath = Path.Combine(Path.GetDirectoryName(variant.Path)!, "measure");
        var measure = DirectoryLogic.CreateEmptyMeasure(TestData.Log, measurePath, variant, SurfaceType.Land)!;
        // The replacement covers x 5 to 15: the right half of the variant's square and 5 beyond
        // it.
        var replacement = "POLYGON((5 0,15 0,15 10,5 10,5 0))";
        // The same polygon is both a section to append and an erase polygon, so assimilating cuts
        // x 5 to 10 out of the square and then adds the whole replacement.
        TestData.AddRows(measure.GdbPath, "section_polygons", replacement);
        TestData.AddRows(measure.GdbPath, "erase_section_polygons", replacement);
        var lists = Path.Combine(measure.Path, DataProtocol.Directories.MetaInfoLijsten);
        File.WriteAllText(Path.Combine(lists, "append_list.txt"), "section_polygons\n");
        File.WriteAllText(Path.Combine(lists, "erase_list.txt"), "erase_section_polygons\n");
        File.WriteAllText(Path.Combine(variant.Path, DataProtocol.Directories.MetaInfoLijsten, "measure_list.txt"), "../measure\n");
        return (variant, lists);
    }

    [Fact]
    public async Task Assimilate_ErasesAndAppendsTheMeasureIntoTheVariant()
    {
        var (variant, _) = VariantWithMeasure();
        var log = LogLogic.CreateInVariant(variant.Path, "FunctionAssimilateMeasures");

        var result = await new AssimilateFunction(log, variant.Path, true).Run();

        // The variant's square lost the half under the erase polygon and gained the measure's polygon.
        var shapes = TestData.Shapes(variant.GdbPath, "section_polygons");
        // Erasing leaves the square's left half, 5 by 10 = 50, and appending adds the 10 by 10
        // replacement, 100.
        Assert.Equal(new[] { 50.0, 100.0 }, shapes.Select(g => g.Area).OrderBy(a => a));
        // The union of the two pieces reaches x 15, the replacement's right edge.
        Assert.Equal(15, shapes.Aggregate((a, b) => a.Union(b)).EnvelopeInternal.MaxX);
        // The model boundary is the sections dissolved, put in before the terrain is built.
        Assert.Equal(150.0, Assert.Single(TestData.Shapes(variant.GdbPath, "model_area_polygon")).Area);
        // The terrain is rebuilt after the data: the test template has no terrain inputs.
        Assert.False(result.Succesful);
        // The log shows the run reached the terrain step, so erasing, appending and the model
        // boundary were done before the failure.
        Assert.Contains("Building terrain for assimilated variant", TestData.Logs(variant.Path));
    }

    [Fact]
    public async Task Assimilate_RefusesAVariantWithoutMeasuresAndMeasuresWithEmptyLists()
    {
        var bare = NewVariant(Square);
        // A variant without a measure list fails outright.
        Assert.False((await new AssimilateFunction(LogLogic.CreateInVariant(bare.Path, "FunctionAssimilateMeasures"), bare.Path, true).Run()).Succesful);

        var (variant, lists) = VariantWithMeasure();
        // With both lists emptied the measure has nothing to apply, and the run fails.
        File.WriteAllText(Path.Combine(lists, "append_list.txt"), "");
        File.WriteAllText(Path.Combine(lists, "erase_list.txt"), "");
        Assert.False((await new AssimilateFunction(LogLogic.CreateInVariant(variant.Path, "FunctionAssimilateMeasures"), variant.Path, true).Run()).Succesful);
        // The variant still has its single original section, so the refused run changed nothing.
        Assert.Single(TestData.Shapes(variant.GdbPath, "section_polygons"));
    }

    [Fact]
    public async Task Check_ContentCheckFollowsTheProtocolCheckOfTheSameRun()
    {
        // A variant with no section rows.
        var variant = NewVariant();
        // The stored protocol result is set to false first, so the passed result checked below can
        // only come from this run's own protocol check.
        MetainfoHelper.RefreshProtocolSatus(variant.Path, false);

        // With both options on, the protocol check runs first and passes, then the content check;
        // the message names both.
        var result = await new CheckFunction(variant.Path, true, true).Run();

        Assert.True(result.Succesful, result.Message);
        Assert.Contains("protocol and content", result.Message);
        Assert.True(MetainfoHelper.GetVariantStatus(variant.Path).LastProtocolResult);
    }

    [Fact]
    public async Task Check_ContentAloneNeedsAPassedProtocolAndOneOptionIsNeeded()
    {
        var variant = NewVariant();
        MetainfoHelper.RefreshProtocolSatus(variant.Path, false);

        // The content check alone is refused while the stored protocol result is false.
        var refused = await new CheckFunction(variant.Path, false, true).Run();
        // With neither check chosen the run fails too; its message is not asserted.
        var none = await new CheckFunction(variant.Path, false, false).Run();

        Assert.False(refused.Succesful);
        Assert.Contains("protocol check must succeed", refused.Message);
        Assert.False(none.Succesful);
    }

    [Fact]
    public void Batch_ValidationRefusesUnconfiguredToolsAndShortDFlowLists()
    {
        var variant = NewVariant();
        var unconfigured = new BatchList();
        // A bas2fm entry with no parameters counts as unconfigured.
        unconfigured.SetTool("bas2fm", new List<string>());
        MetainfoHelper.SaveBatchList(variant.Path, unconfigured);
        // ValidateBatch takes the variant paths and returns the batches it finds through the out
        // parameter; here it fails and its message names the tool.
        var result = BatchLogic.ValidateBatch(new List<string> { variant.Path }, out _);
        Assert.False(result.Success);
        Assert.Contains("bas2fm", result.Message);

        // A D-Flow list filled up to the required parameters: validated without reading past its end.
        var shortList = new BatchList();
        // Nine parameters, p0 to p8, are enough; the one variant then gives one batch.
        shortList.SetTool("bas2fm", Enumerable.Range(0, 9).Select(i => "p" + i).ToList());
        MetainfoHelper.SaveBatchList(variant.Path, shortList);
        Assert.True(BatchLogic.ValidateBatch(new List<string> { variant.Path }, out var batches).Success);
        Assert.Single(batches);
    }
}

/// <summary>Merge land and sea (PaneMergeLandSeaViewModel → MergeFunction), with its log in the output folder.</summary>
public class MergeJobTests
{
    [Fact]
    public async Task Merge_LandToSeaClipsTheSeaVariantAndStopsAtTheLandTerrainFor3DAnalystIsUnlicensed()
    {
        var land = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("land"), SurfaceType.Land);
        var sea = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("sea"), SurfaceType.Sea);
        // Two points in the sea's elevation_raster; only (5 5) lies inside the 0 to 10 clip
        // square.
        TestData.AddRows(sea.GdbPath, "elevation_raster", "POINT(5 5)", "POINT(15 5)");
        var gdbPath = TestData.NewPath("clip.gdb");
        TestData.CreateTemplate(gdbPath, ("clip", "clip_polygons"));
        TestData.AddRows(gdbPath, "clip_polygons", "POLYGON((0 0,10 0,10 10,0 10,0 0))");
        using var gdb = new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(gdbPath)));
        var output = TestData.NewPath("out");
        Directory.CreateDirectory(output);
        // LogLogic.Create writes FunctionMerge.log into the output folder, where the last assert
        // reads it.
        var log = LogLogic.Create(output, "FunctionMerge");

        // The sea raster is clipped into output/merged first; the land clip then stops at its
        // terrain.
        var result = await new MergeFunction(log, land.Path, sea.Path, true, gdb.OpenDataset<FeatureClass>("clip_polygons"), output, "merged", true).Run();

        // The sea variant's raster cells are clipped into the output first; the land clip then needs a terrain.
        var cells = TestData.Shapes(GeodatabaseHelper.GetPathToBaselineDatabase(Path.Combine(output, "merged")), "elevation_raster");
        // The point at (15 5), outside the clip square, is dropped.
        Assert.Equal("POINT (5 5)", Assert.Single(cells).AsText());
        Assert.False(result.Succesful);
        Assert.Contains("3D Analyst extension license is not available", File.ReadAllText(Path.Combine(output, "FunctionMerge.log")));
    }

    [Fact]
    public async Task Merge_RefusesMissingVariantsAndOutput()
    {
        var land = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("land"), SurfaceType.Land);

        // A null sea variant path fails, and so does a missing sea path combined with a null
        // output folder.
        Assert.False((await new MergeFunction(TestData.Log, land.Path, null, true, null, TestData.NewPath("out"), "merged", true).Run()).Succesful);
        Assert.False((await new MergeFunction(TestData.Log, land.Path, TestData.NewPath("missing"), true, null, null, "merged", true).Run()).Succesful);
    }
}
