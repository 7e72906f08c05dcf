/*
 * Runs the logic behind module start and variant management against the host map, framework state
 * and LocalSettings. The steps are installing user data from the shipped archives, activating a
 * variant, projecting the templates and adding a schematization. Each job test makes a fresh land
 * variant from the template under a new test path, calls the logic and then inspects what it
 * should have changed: files, geodatabase indexes, map layers, framework states and settings.
 * LocalSettings is one shared instance, so the projection test clears the active variant first and
 * ends with the projection at 28992.
 */
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Mapping;
using Baseline;
using Baseline.Logic;
using Baseline.Logic.Enums;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Util;
using Xunit;

/// <summary>
/// The module start's user data, and the variant management panes' jobs (set active variant, set projection,
/// add schematization), run through the logic their view models call.
/// </summary>
public class VariantJobTests
{
    [Fact]
    public void InstallUserData_UnpacksTheShippedTemplatesAndExecutablesAndRestoresMissingFiles()
    {
        // TestData's module initializer ran the install from the shipped templates.zip.
        var layer = LocalSettings.Instance.GetTemplateLayerPath(VariantType.Variant, SurfaceType.Land);
        // Each check covers a different part of the install: the land variant layer template, the
        // vertex layer file, a Waqua geodatabase, the sea measure default template's geodatabase
        // and the settings file.
        Assert.True(File.Exists(layer));
        Assert.True(File.Exists(Path.Combine(LocalSettings.TemplatesPath, "vertexCoordinates.lyrx")));
        Assert.True(Directory.Exists(LocalSettings.Instance.GetBaswaqGeodatabasePath(SurfaceType.Land, BaswaqType.Waqua)));
        Assert.True(Directory.Exists(GeodatabaseHelper.GetPathToBaselineDatabase(LocalSettings.Instance.GetDefaultTemplate(VariantType.Measure, SurfaceType.Sea))));
        Assert.True(File.Exists(Path.Combine(LocalSettings.UserDataPath, LocalSettings.SettingsFile)));
        // executables.zip: the baswaq launcher keeps its execute bit, so the batch file's shell can start it.
        Assert.True(File.GetUnixFileMode(LocalSettings.Instance.BaswaqExecutablePath).HasFlag(UnixFileMode.UserExecute));

        // Deleting one installed file and installing again shows that a second install puts a
        // missing file back.
        File.Delete(layer);
        UserDataHelper.InstallUserData();

        Assert.True(File.Exists(layer));
    }

    [Fact]
    public async Task SetActiveVariant_LoadsItsLayersIndexesItsRoutesAndSetsTheLandState()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        // Starting in the sea state lets the checks below show that activating a land variant
        // swaps it for the land state.
        FrameworkApplication.State.Activate("BaselineSeaVariantState");

        var active = await VariantLogic.SetActiveVariantAsync(variant.Path, true, true);
        // SetActiveVariantSettings is a separate call made after the async load, before the checks
        // on ProjectItems and LocalSettings.
        VariantLogic.SetActiveVariantSettings(active);

        Assert.NotNull(active);
        Assert.True(FrameworkApplication.State.Contains("BaselineLandVariantState"));
        Assert.False(FrameworkApplication.State.Contains("BaselineSeaVariantState"));
        // The group layer is found by the name MapHelper derives from the variant path and must
        // hold a connected section_polygons layer read from the variant's own geodatabase.
        var group = Assert.IsType<GroupLayer>(Assert.Single(MapView.Active!.Map.Layers, l => l.Name == MapHelper.GetVariantLayerName(variant.Path)));
        var sections = Assert.IsType<FeatureLayer>(Assert.Single(group.Layers, l => l.Name == "section_polygons"));
        Assert.Equal(ConnectionStatus.Connected, sections.ConnectionStatus);
        Assert.StartsWith(variant.GdbPath, sections.GetPath().OriginalString);
        Assert.True(File.Exists(Path.Combine(variant.Path, "data", "layers", "variant.lyrx")));
        using var gdb = variant.GetGdb();
        using var routes = gdb.OpenDataset<FeatureClass>("elevated_line_routes");
        // Activation leaves an attribute index on the NUMBER field of elevated_line_routes.
        Assert.Contains(routes.GetDefinition().GetIndexes(), i => i.GetFields().Any(f => f.Name == "NUMBER"));
        Assert.Equal(variant.Path, ProjectItems.ActiveItem);
        Assert.Equal(variant.Path, LocalSettings.Instance.ActiveVariant);

        // Setting it again replaces its group layer rather than adding a second one.
        await VariantLogic.SetActiveVariantAsync(variant.Path, true, false);
        Assert.Single(MapView.Active.Map.Layers, l => l.Name == MapHelper.GetVariantLayerName(variant.Path));
    }

    [Fact]
    public async Task SetActiveVariant_RefusesWhatIsNoVariant()
    {
        var empty = TestData.NewPath("empty");
        Directory.CreateDirectory(empty);
        // The layer count before the refused call; it must stay the same, so a refused folder adds
        // no layer.
        int layers = MapView.Active!.Map.Layers.Count;

        Assert.Null(await VariantLogic.SetActiveVariantAsync(empty));
        Assert.Equal(layers, MapView.Active.Map.Layers.Count);
    }

    [Fact]
    public void Project_ToTheDefaultReferenceCopiesTheDefaultTemplatesAndRefusesGeographicOnes()
    {
        // No active variant: the projection is not compared with one.
        VariantLogic.SetActiveVariantSettings(null!);
        var template = GeodatabaseHelper.GetPathToBaselineDatabase(LocalSettings.Instance.GetTemplate(VariantType.Variant, SurfaceType.Sea));
        // The sea variant template's geodatabase is deleted first, so its return shows that a
        // successful projection copies the default templates back.
        Directory.Delete(template, true);

        // WKID 4326 is geographic and is refused without recreating the template; 28992 is
        // accepted, recreates it and becomes the stored projection.
        Assert.False(ProjectLogic.Project(TestData.Log, SpatialReferenceBuilder.CreateSpatialReference(4326)));
        Assert.False(Directory.Exists(template));

        Assert.True(ProjectLogic.Project(TestData.Log, SpatialReferenceBuilder.CreateSpatialReference(28992)));
        Assert.True(Directory.Exists(template));
        Assert.Equal(28992, LocalSettings.Instance.Projection);
    }

    [Fact]
    public void CreateSchematization_GivesASwanGridTheOutputLocationsFolder()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);

        // The first SWAN schematization named grid1 succeeds and creates the output_locations
        // folder under models/swan/grid1/geometry; asking for the same name again returns false.
        Assert.True(VariantDataHelper.CreateSchematization(new DirectoryInfo(variant.Path), "grid1", ModelType.SWAN));

        Assert.True(Directory.Exists(Path.Combine(variant.Path, "models", "swan", "grid1", "geometry", "output_locations")));
        Assert.False(VariantDataHelper.CreateSchematization(new DirectoryInfo(variant.Path), "grid1", ModelType.SWAN));
    }
}
