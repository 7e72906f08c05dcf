using ArcGIS.Core.Geometry;
using Baseline;
using Baseline.Controls.Common.Interfaces;
using Baseline.Logic;
using Baseline.Logic.Enums;
using Baseline.Logic.Helpers;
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
        var pane = Activator.CreateInstance(TestHost.AddIn.GetType("Baseline.AddIn.Panels.ToolsDockpanes." + name, true)!, true)!;
        foreach (var (property, value) in inputs)
            pane.GetType().GetProperty(property)!.SetValue(pane, value);
        return (IRunFunction)pane;
    }

    private static async Task<bool> RunAsync(IRunFunction pane) => await pane.RunAsync((await pane.GetLogAsync())!);

    private static string Logs(string variantPath) =>
        string.Join("\n", Directory.GetFiles(Path.Combine(variantPath, "metainfo", "logs")).Select(File.ReadAllText));

    [Fact]
    public async Task AddVariantMeasure_CreatesTheChosenKindFromItsTemplate()
    {
        var directory = Directory.CreateDirectory(TestHost.NewPath("work")).FullName;

        Assert.True(await RunAsync(Pane("PaneAddVariantMeasureViewModel", ("Directory", directory), ("VariantName", "m1"),
            ("VariantType", VariantType.Measure), ("VariantSurface", SurfaceType.Sea))));

        Assert.Equal(VariantType.Measure, VariantDataHelper.DetermineVariantType(Path.Combine(directory, "m1")));
        Assert.Equal(SurfaceType.Sea, new Baseline.Logic.Data.Variant(Path.Combine(directory, "m1")).Surface);
    }

    [Fact]
    public async Task AddSchematization_GivesTheVariantItsSwanGridAndNeedsAName()
    {
        var variant = TestHost.NewVariant();

        Assert.False(await RunAsync(Pane("PaneAddSchematizationViewModel", ("FolderPath", variant.Path))));
        Assert.True(await RunAsync(Pane("PaneAddSchematizationViewModel", ("FolderPath", variant.Path), ("GridName", "grid1"))), Logs(variant.Path));

        Assert.True(Directory.Exists(Path.Combine(variant.Path, "models", "swan", "grid1", "geometry", "output_locations")));
        Assert.Contains("There is no Name Grid specified", Logs(variant.Path));
    }

    [Fact]
    public async Task SetProjection_RefusesAGeographicReference()
    {
        Assert.False(await RunAsync(Pane("PaneSetProjectionViewModel", ("SelectedSpatialReference", SpatialReferenceBuilder.CreateSpatialReference(4326)))));
        Assert.False(await RunAsync(Pane("PaneSetProjectionViewModel")));
    }

    [Fact]
    public async Task Assimilate_RunsOnTheInputVariantAndRefusesOneWithoutMeasures()
    {
        var variant = TestHost.NewVariant();

        Assert.False(await RunAsync(Pane("PaneAssimilateMeasureViewModel", ("InputVariant", variant.Path), ("SkipProtocol", true))));

        Assert.Contains("FunctionAssimilateMeasures", string.Join("\n", Directory.GetFiles(Path.Combine(variant.Path, "metainfo", "logs"))));
    }

    [Fact]
    public async Task Clip_CutsTheVariantByTheChosenFeatureClassIntoTheOutput()
    {
        var variant = TestHost.NewVariant();
        var output = TestHost.NewPath("out");

        Assert.False(await RunAsync(Pane("PaneClipViewModel", ("InputVariant", variant.Path), ("OutputPath", output), ("OutputName", "clipped"))));
        Assert.Contains("clip", Logs(variant.Path), StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public async Task Check_RunsTheProtocolAndContentChecksOnTheInputVariant()
    {
        var variant = TestHost.NewVariant();
        var runs = ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.History.Count;

        Assert.True(await RunAsync(Pane("PaneCheckVariantMeasureViewModel", ("InputVariant", variant.Path))));

        Assert.Equal(new[] { "protocolcheck", "contentcheck" }, TestHost.ToolboxRuns(runs).Select(r => Path.GetFileName(r.Tool)));
        Assert.All(TestHost.ToolboxRuns(runs), r => Assert.Equal(variant.Path, r.Values[0]));
    }

    [Fact]
    public async Task MergeLandSea_LogsInTheOutputFolderAndRefusesAMissingSeaVariant()
    {
        var land = TestHost.NewVariant();
        var output = Directory.CreateDirectory(TestHost.NewPath("out")).FullName;

        Assert.False(await RunAsync(Pane("PaneMergeLandSeaViewModel", ("LandVariant", land.Path), ("SeaVariant", TestHost.NewPath("sea")),
            ("LandToSea", "Land To Sea"), ("OutputDirectory", output), ("OutputName", "merged"))));

        Assert.NotEmpty(Directory.GetFiles(output, "FunctionMerge*", SearchOption.AllDirectories));
        Assert.False(Directory.Exists(Path.Combine(output, "merged")));
    }

    [Fact]
    public async Task Batch_ConfiguredForAVariantIsReadBackAndRunsItsToolsOnIt()
    {
        var variant = TestHost.NewVariant();
        var models = Path.Combine(variant.Path, "models");
        var parameters = new List<string> { Path.Combine(models, "grid_net.nc"), Path.Combine(models, "geom.nc"), models };

        // The configure pane, as the batch pane finds it, saves the checked tools for the variant.
        var configure = ArcGIS.Desktop.Framework.FrameworkApplication.DockPaneManager.Find("Baseline_AddIn_Panels_BatchDockpanes_PaneFunctionSelection")!;
        object? Get(string name) => configure.GetType().GetProperty(name)!.GetValue(configure);
        void Set(string name, object value) => configure.GetType().GetProperty(name)!.SetValue(configure, value);
        configure.GetType().GetField("VariantPath")!.SetValue(configure, variant.Path);
        foreach (var (name, value) in new (string, object)[] { ("NetCdfChecked", true), ("SkipIfProtocol", true), ("InGrid", parameters[0]), ("InNetGeom", parameters[1]), ("Output", models) })
            Set(name, value);
        configure.GetType().GetMethod("OnSaveBatch")!.Invoke(configure, null);
        MetainfoHelper.RefreshProtocolSatus(variant.Path, true);

        // The batch pane lists the variant and shows its saved configuration again (paths relative to the variant).
        var batch = Activator.CreateInstance(TestHost.AddIn.GetType("Baseline.AddIn.Panels.ToolsDockpanes.BatchDockpanes.PaneBatchFunctionsViewModel", true)!, true)!;
        batch.GetType().GetMethod("AddVariant")!.Invoke(batch, new object[] { variant.Path });
        Set("NetCdfChecked", false);
        batch.GetType().GetMethod("CustomizeSelectedVariant")!.Invoke(batch, new object[] { 0 });
        Assert.True((bool)Get("NetCdfChecked")!);
        Assert.Equal("*" + Path.DirectorySeparatorChar + Path.Combine("models", "geom.nc"), Get("InNetGeom"));

        var runs = ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.History.Count;
        Assert.True(await RunAsync((IRunFunction)batch));
        var run = Assert.Single(ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.History.Skip(runs));
        Assert.EndsWith("bas2fm2", run.Tool);
        Assert.Equal(parameters, run.Values);
    }
}
