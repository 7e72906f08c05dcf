/*
 * Runs each Python pane's view model through IRunFunction, as the Run button does, and checks
 * which toolbox tool and parameter values reach the host's geoprocessing history. RunAsync is the
 * shared path: it notes the history length, gets the log, runs the pane, and expects exactly one
 * toolbox run after that point. The theory sets each pane's inputs through TestHost.Set, then
 * compares the tool path and the '|'-split values. The facts cover pre-processing deletes and
 * logs, which variant a run marks edited, the refusal when the toolbox file is gone, and how batch
 * parameters become relative to a variant folder.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline;
using Baseline.Logic;
using Baseline.Logic.Data.Batch;
using Baseline.Logic.Helpers;
using Baseline.Logic.Util;
using Xunit;

/// <summary>
/// The Python panes run as their Run button runs them (IRunFunction: the log, then the run) on the Pro stand-in:
/// each pane's inputs become the tool and parameters that reach the host, between its pre- and post-processing.
/// </summary>
public class PaneRunTests
{
    /// <summary>
    /// Returns the single toolbox run a pane produced. Runs of other tools, such as system tools
    /// called in pre-processing, are left out by the ToolboxRuns prefix filter on the toolbox path.
    /// </summary>
    private static async Task<(string Tool, IReadOnlyList<string> Values)> RunAsync(PythonToolViewModel pane)
    {
        // Taken before the run so that only history entries added by this run are looked at.
        var runs = Geoprocessing.History.Count;
        var run = (IRunFunction)pane;
        // The log from GetLogAsync is passed into RunAsync, the same two-step order the Run button
        // uses; a false result fails the test before the history is read.
        Assert.True(await run.RunAsync(await run.GetLogAsync()));
        // Assert.Single fails when the pane ran no toolbox tool or ran more than one.
        return Assert.Single(TestHost.ToolboxRuns(runs));
    }

    /// <summary>
    /// One row a pane: its view model, the catalogue tool it runs, the parameters expected ('|' between them;
    /// {out} is a folder that exists) and its inputs.
    /// </summary>
    [Theory]
    [InlineData("InputModule.PaneRoutesToLinesViewModel", "routes2lines", "routes|true|false", "MainInputItem=layer:routes", "IsBatch=true")]
    [InlineData("InputModule.PanePointsOnLineViewModel", "pointsonline", "v.gdb/flow_blocking_lines|true|-9999|2.5", "MainInputPath=v.gdb/flow_blocking_lines", "OverridePoints=true", "Interval=2.5")]
    [InlineData("InputModule.PanePointsOnBridgeViewModel", "pointsonbridge", "bridges|false|3|1", "MainInputItem=layer:bridges", "DefaultDiameter=3")]
    [InlineData("InputModule.PaneSetCrestElevationViewModel", "getcrest", "weirs|ahn|true|-9999|true", "MainInputItem=layer:weirs", "SelectedElevationItem=layer:ahn", "ChangeElevation=true", "UseCrossSection=true")]
    [InlineData("InputModule.PaneSetToeElevationViewModel", "gettoe", "levees|dem.tif|10|true|0.5", "MainInputItem=layer:levees", "ElevationPath=dem.tif", "MaxDistance=10", "MaxElevation=true", "OnlyChangeElevation=0.5")]
    [InlineData("InputModule.PaneAddTerrainWithinOpenWaterViewModel", "breaklineInsidePolygon", "water|2|-1.5|25|false|true|false|0", "MainInputItem=layer:water", "DistanceWater=2", "Elevation=-1.5", "InPolygon=false")]
    [InlineData("InputModule.PaneLinesToRoutesViewModel", "lines2routes", "lines|0.5|true|false", "MainInputItem=layer:lines", "Tolerance=0.5", "IsBatch=true")]
    [InlineData("InputModule.PaneRenumberRoutesEventsViewModel", "numberroutes", "measures|true", "MainInputPath=measures", "IsBatch=true")]
    [InlineData("InputModule.PaneRepositionPointsViewModel", "restructurepoints", "points", "MainInputItem=layer:points")]
    [InlineData("InputModule.PaneCreateMeasureContourViewModel", "createbounds", "m1|dike|raise|7", "MainInputPath=m1", "CharValue=dike", "MeasureValue=raise", "BufferDistance=7")]
    [InlineData("InputModule.PaneUpdateCharacteristicsViewModel", "updatekenmerk", "m1|dike|raise", "MainInputPath=m1", "CharValue=dike", "MeasureValue=raise")]
    [InlineData("InputModule.PaneCleanDatabaseViewModel", "cleandatabase", "v1", "MainInputPath=v1")]
    [InlineData("InputModule.PaneCreateEraseAppendListViewModel", "createlists", "m1", "MainInputPath=m1")]
    [InlineData("InputModule.PaneCreateLandusePolygonsViewModel", "createlanduse", "v1|ecotopes|ECO|m1", "MainInputPath=v1", "SelectedEcotoopItem=layer:ecotopes", "Field=ECO", "MeasurePath=m1")]
    [InlineData("AdvancedModule.PaneCreateSmoothTransitionsViewModel", "calibrationsections", "v1|50|4|false|true", "MainInputPath=v1", "TransitionDistance=50", "Intervals=4", "BedPolygons=true")]
    [InlineData("AdvancedModule.PaneCreateSpecialElevationModelViewModel", "specialelevmodel", "v1|true|true|false|true|true|true", "MainInputPath=v1", "Items[2]=false")]
    [InlineData("AdvancedModule.PaneFetchToolViewModel", "Strijklengtetool", "180|270|10|v1", "MainInputPath=v1", "WindFrom=180", "WindTo=270", "Stepsize=10")]
    [InlineData("AdvancedModule.PaneRaster1ToPoints5ViewModel", "raster1x1points5x5", "ahn1|m|true||1||||2|out", "MainInputItem=layer:ahn1", "CheckCoverage=true", "GroyneBuffer=1", "TerrainEdgeBuffer=2", "OutputPath=out")]
    [InlineData("AdvancedModule.PaneCreateElevationRasterViewModel", "elevationraster", "v1|clip", "MainInputPath=v1", "SelectedClipItem=layer:clip")]
    [InlineData("AdvancedModule.PaneVariantToMeasureViewModel", "Variant2Measure", "v1|m1", "MainInputPath=v1", "OutputPath=m1")]
    [InlineData("Bas2FMModule.PaneDFlowToFMViewModel", "bas2fm", "v1|fm|v1.gdb|grid.nc|bound|False|True|True|False|Faces|True|True|True|True|True|True|True|True|True|True|True|True|True|True", "MainInputPath=v1", "Model=fm", "NetCdf=v1.gdb", "GridNetCdf=grid.nc", "ModelBoundary=bound", "CellElevation=Faces", "Convert[6]=true")]
    [InlineData("Bas2FMModule.PaneNetCdfToBas2FMViewModel", "bas2fm2", "grid.nc|geom.nc|{out}", "InGrid=grid.nc", "InNetGeom=geom.nc", "Output={out}")]
    [InlineData("Bas2FMModule.PaneApplyingSubgridMethodViewModel", "ApplyingSubgridMethod", "grid.nc|ahn|area|{out}|current.shp|updated.shp", "NetCdfFilePath=grid.nc", "TerrainInputLayer=layer:ahn", "SubgridAreaPath=area", "OutputPath={out}", "ExportCurrentMeshPoints=current.shp", "ExportUpdatedMeshPoints=updated.shp")]
    [InlineData("ValidationModule.PaneProtocolCheckViewModel", "protocolcheck", "v1|false", "MainInputPath=v1", "IsMeasure=false")]
    [InlineData("ValidationModule.PaneContentCheckViewModel", "contentcheck", "v1", "MainInputPath=v1")]
    [InlineData("ConverterModule.PaneBaseline5To7ViewModel", "Baseline5To7", "b5|{out}|true|false", "Baseline5Dir=b5", "Baseline7Dir={out}", "ConvertMeasure=false")]
    public async Task Pane_RunsItsCatalogueToolWithTheParametersOfItsInputs(string pane, string tool, string parameters, params string[] inputs)
    {
        // A fresh, existing folder for each case; {out} in the inputs and in the expected
        // parameters is replaced by its full path.
        var output = Directory.CreateDirectory(TestHost.NewPath("out")).FullName;
        var vm = TestHost.Pane(pane);
        foreach (var input in inputs)
            TestHost.Set(vm, input.Replace("{out}", output));

        var run = await RunAsync(vm);

        // The tool that is reached is the toolbox file path joined with the catalogue tool name,
        // for example ToolboxPath/routes2lines.
        Assert.Equal(Path.Join(LocalSettings.Instance.ToolboxPath, tool), run.Tool);
        // Split keeps empty entries, so 'ahn1|m|true||1||||2|out' expects ten values, with empty
        // strings where no input was set. A layer input such as layer:routes arrives as routes,
        // because Set strips the 'layer:' prefix.
        Assert.Equal(parameters.Replace("{out}", output).Split('|'), run.Values);
        // The pane's heading must equal its catalogue tool's display name.
        Assert.Equal(vm.PythonTool.Name, vm.Heading);
    }

    [Fact]
    public async Task InitialWaterLevel_RemovesTheOldTerrainFirstAndLogsTheToolsResultInTheVariant()
    {
        var variant = TestHost.NewVariant();
        var vm = TestHost.Pane("AdvancedModule.PaneCreateWaterLevelTerrainModelViewModel");
        vm.MainInputPath = variant.Path;
        // Counted before RunAsync so that the check below can see the history entries that came
        // before the toolbox run.
        var runs = Geoprocessing.History.Count;

        var run = await RunAsync(vm);

        Assert.Equal(Path.Join(LocalSettings.Instance.ToolboxPath, "initialwaterlevel"), run.Tool);
        Assert.Equal(new[] { variant.Path }, run.Values);
        // Pre-processing: the old terrain is deleted through the host's system tools before the tool runs.
        Assert.Contains(Geoprocessing.History.Skip(runs).TakeWhile(r => r.Tool != run.Tool), r => r.Tool.Contains("Delete"));
        // Joins every file in the variant's log folder, so the check does not depend on which log
        // file holds the entry.
        var logs = string.Join("\n", Directory.GetFiles(VariantDataHelper.GetLogPath(variant.Path)).Select(File.ReadAllText));
        Assert.Contains("initialwaterlevel", logs);
    }

    [Fact]
    public async Task Run_MarksTheInputVariantOrTheActiveOneEditedUnlessThePaneSaysNot()
    {
        var variant = TestHost.NewVariant();
        var active = TestHost.NewVariant();
        // LastEdit is read before each run and compared after it; a later value means the run
        // marked that variant as edited.
        var before = MetainfoHelper.GetVariantStatus(variant.Path).LastEdit;
        var clean = TestHost.Pane("InputModule.PaneCleanDatabaseViewModel");
        clean.MainInputPath = variant.Path;
        await RunAsync(clean);
        // A path input marks the variant it names.
        Assert.True(MetainfoHelper.GetVariantStatus(variant.Path).LastEdit > before);

        // A layer input belongs to the active variant; this pane also loads the active variant again.
        ProjectItems.ActiveItem = active.Path;
        try
        {
            before = MetainfoHelper.GetVariantStatus(active.Path).LastEdit;
            var points = TestHost.Pane("InputModule.PanePointsOnLineViewModel");
            TestHost.Set(points, "MainInputItem=layer:flow_blocking_lines");
            await RunAsync(points);
            Assert.True(MetainfoHelper.GetVariantStatus(active.Path).LastEdit > before);

            before = MetainfoHelper.GetVariantStatus(active.Path).LastEdit;
            var converter = TestHost.Pane("ConverterModule.PaneBaseline5To7ViewModel");
            // The converter gets the active variant as its input, yet that variant's LastEdit must
            // stay unchanged, because this pane is one that does not mark it.
            converter.MainInputPath = active.Path;
            TestHost.Set(converter, "Baseline7Dir=" + Directory.CreateDirectory(TestHost.NewPath("b7")).FullName);
            await RunAsync(converter);
            Assert.Equal(before, MetainfoHelper.GetVariantStatus(active.Path).LastEdit);
        }
        finally
        {
            // Cleared in finally so that later tests, which this assembly runs one at a time, do
            // not start with this variant active.
            ProjectItems.ActiveItem = string.Empty;
        }
    }

    [Fact]
    public async Task MissingToolbox_IsReportedInTheLogAndNoToolRuns()
    {
        // With the toolbox file removed, the run has to refuse before any tool is called.
        File.Delete(LocalSettings.Instance.ToolboxPath);
        try
        {
            var variant = TestHost.NewVariant();
            var vm = TestHost.Pane("InputModule.PaneCleanDatabaseViewModel");
            vm.MainInputPath = variant.Path;
            var before = MetainfoHelper.GetVariantStatus(variant.Path).LastEdit;
            var runs = Geoprocessing.History.Count;

            // RunAsync returns false here rather than throwing; no toolbox run reaches the host,
            // and the variant's LastEdit stays unchanged.
            Assert.False(await vm.RunAsync(await vm.GetLogAsync()));

            Assert.Empty(TestHost.ToolboxRuns(runs));
            Assert.Equal(before, MetainfoHelper.GetVariantStatus(variant.Path).LastEdit);
            var logs = string.Join("\n", Directory.GetFiles(VariantDataHelper.GetLogPath(variant.Path)).Select(File.ReadAllText));
            // The log entry names the full toolbox path that was looked for.
            Assert.Contains("failed to find toolbox at " + LocalSettings.Instance.ToolboxPath, logs);
        }
        finally
        {
            // Writes the empty toolbox file again so that later tests find it where LocalSettings
            // points.
            TestHost.InstallToolbox();
        }
    }

    [Fact]
    public void BatchParameters_OnlyPathsInTheVariantFolderBecomeRelative()
    {
        var variant = Path.Combine(TestHost.Root, "v1");
        var list = new BatchList();
        // With the variant at Root/v1, the inputs are: a file inside it; the folder itself without
        // a trailing separator; a sibling Root/v10 that shares the text prefix; a file in that
        // sibling; and a value that is not a path.
        list.SetTool("bas2fm2", new List<string> { Path.Combine(variant, "models", "grid.nc"), variant, variant + "0", Path.Combine(TestHost.Root, "v10", "a.nc"), "true" });

        // The prefix passed in ends with a directory separator.
        list.SetRelative(variant + Path.DirectorySeparatorChar);

        // Only the first two values become relative. Root/v1/models/grid.nc turns into '*' plus a
        // separator plus models/grid.nc, and Root/v1 itself turns into '*'. Root/v10 and
        // Root/v10/a.nc stay whole because v10 is not inside v1, and true is left as it is.
        Assert.Equal(new[] { "*" + Path.DirectorySeparatorChar + Path.Combine("models", "grid.nc"), "*", variant + "0", Path.Combine(TestHost.Root, "v10", "a.nc"), "true" }, list.Batch[0].Parameters);
    }
}
