/*
 * Checks DirectoryLogic and VariantDataHelper on real folders under the test root. A land variant
 * made from its template must get its folder structure, metainfo/status.json and the variant type.
 * Its geodatabase must hold section_polygons and seven named feature datasets. A measure made
 * against that variant gets empty erase and append lists, the measure type and no models folder.
 * CheckStateVariantDir is probed with an empty string, a missing path, a path with a space, an
 * empty folder and a real variant. DeleteDirectory must empty a variant's folder.
 */
using Baseline;
using Baseline.Logic;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Protocol;
using Xunit;

public class DirectoryTests
{
    [Fact]
    public void CreateVariantFromTemplate_BuildsTreeStatusAndGeodatabase()
    {
        // NewPath gives a path that does not exist yet, so creating the variant also creates its
        // folder.
        var path = TestData.NewPath("variant1");

        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, path, SurfaceType.Land);

        Assert.Equal(path, variant.Path);
        Assert.Equal(SurfaceType.Land, variant.Surface);
        Assert.True(VariantDataHelper.DataStructureExists(new DirectoryInfo(path)));
        Assert.True(File.Exists(Path.Combine(path, "metainfo", "status.json")));
        Assert.Equal(VariantType.Variant, VariantDataHelper.DetermineVariantType(path));
        using var gdb = variant.GetGdb();
        Assert.True(gdb.ContainsFeatureClass("section_polygons"));
        // Both sides are sorted before comparing, so only which seven dataset names appear
        // matters, not their order.
        Assert.Equal(new[] { "elevation", "erase_polygons", "locations", "metadata", "models", "morphology", "roughness" }, gdb.GetFeatureDatasetNames().OrderBy(n => n));
    }

    [Fact]
    public void CreateEmptyMeasure_HasEmptyListsAndIsAMeasure()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        var path = TestData.NewPath("measure1");

        var measure = DirectoryLogic.CreateEmptyMeasure(TestData.Log, path, variant, SurfaceType.Land);

        Assert.NotNull(measure);
        // Same reference: the measure keeps the very variant object it was created with.
        Assert.Same(variant, measure!.Variant);
        var lists = Path.Combine(path, DataProtocol.Directories.MetaInfoLijsten);
        // Both lists must exist as empty files; ReadAllText would throw if either were missing.
        Assert.Equal("", File.ReadAllText(Path.Combine(lists, "erase_list.txt")));
        Assert.Equal("", File.ReadAllText(Path.Combine(lists, "append_list.txt")));
        Assert.Equal(VariantType.Measure, VariantDataHelper.DetermineVariantType(path));
        // The measure's folder has no models subfolder.
        Assert.False(Directory.Exists(Path.Combine(path, "models")));
        using var gdb = measure.GetGdb();
        // The erase class comes from the measure template, which the TestData module initializer
        // extends with erase_section_polygons.
        Assert.True(gdb.ContainsFeatureClass("erase_section_polygons"));
    }

    [Fact]
    public void CheckStateVariantDir_TellsTheStates()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        var empty = TestData.NewPath("empty");
        Directory.CreateDirectory(empty);
        var spaced = TestData.NewPath("with space");
        Directory.CreateDirectory(spaced);

        // An empty string yields Empty, the same state as the existing empty folder below, not
        // NotExists.
        Assert.Equal(VariantDirState.Empty, VariantDataHelper.CheckStateVariantDir(""));
        Assert.Equal(VariantDirState.NotExists, VariantDataHelper.CheckStateVariantDir(TestData.NewPath("missing")));
        // This folder is empty but has a space in its path and still yields ContainsWhiteSpaces,
        // so the whitespace check wins over the emptiness check.
        Assert.Equal(VariantDirState.ContainsWhiteSpaces, VariantDataHelper.CheckStateVariantDir(spaced));
        Assert.Equal(VariantDirState.Empty, VariantDataHelper.CheckStateVariantDir(empty));
        Assert.Equal(VariantDirState.Exists, VariantDataHelper.CheckStateVariantDir(variant.Path));
    }

    [Fact]
    public void DeleteDirectory_RemovesGeodatabaseAndContents()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);

        // Returns true when the deletion succeeds.
        Assert.True(DirectoryLogic.DeleteDirectory(TestData.Log, variant.Path));

        // The variant folder itself remains; only its entries, the geodatabase included, are
        // removed.
        Assert.Empty(Directory.GetFileSystemEntries(variant.Path));
    }
}
