/*
 * Checks how MeasureLogic reads a measure's append and erase lists and how a variant reads its
 * measure list. NewMeasure builds a fresh land variant and an empty measure against it, and
 * returns the measure's lists folder. Each test writes its list file into that folder. The readers
 * return null for a missing file or for a name they reject, and otherwise one action per listed
 * class.
 */
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Logic;
using Baseline.Logic.Protocol;
using Xunit;

public class MeasureListTests
{
    /// <summary>
    /// The null-forgiving operator assumes CreateEmptyMeasure returns a measure for a fresh path
    /// and the land templates.
    /// </summary>
    private static (Variant Variant, Measure Measure, string Lists) NewMeasure()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        var measure = DirectoryLogic.CreateEmptyMeasure(TestData.Log, TestData.NewPath("measure"), variant, SurfaceType.Land)!;
        return (variant, measure, Path.Combine(measure.Path, DataProtocol.Directories.MetaInfoLijsten));
    }

    [Fact]
    public void ReadAppendList_SkipsCommentsAndFindsRoutes()
    {
        var (variant, measure, lists) = NewMeasure();
        var file = Path.Combine(lists, "append_list.txt");
        // The # comment line and the blank line are skipped and CRLF line ends are read cleanly;
        // three actions remain.
        File.WriteAllText(file, "# comment\r\nsection_polygons\r\n\r\nelevated_line\r\nmeasure_contour_polygons\r\n");

        var list = MeasureLogic.ReadAppendList(TestData.Log, measure, file, variant);

        Assert.NotNull(list);
        // elevated_line comes back as elevated_line_routes and is the only one marked as a route
        // and as part of the terrain.
        Assert.Equal(new[] { "section_polygons", "elevated_line_routes", "measure_contour_polygons" }, list!.Select(a => a.MeasureFeatureClassName));
        Assert.Equal(new[] { false, true, false }, list.Select(a => a.IsRoute));
        Assert.Equal(new[] { false, true, false }, list.Select(a => a.PartOfTerrain));
    }

    [Fact]
    public void ReadAppendList_FailsOnUnknownOrMissingFile()
    {
        var (variant, measure, lists) = NewMeasure();
        var file = Path.Combine(lists, "append_list.txt");
        // One known class followed by an unknown one: the whole read returns null, not just the
        // valid action.
        File.WriteAllText(file, "section_polygons\nno_such_class\n");

        Assert.Null(MeasureLogic.ReadAppendList(TestData.Log, measure, file, variant));
        Assert.Null(MeasureLogic.ReadAppendList(TestData.Log, measure, Path.Combine(lists, "missing.txt"), variant));
    }

    [Fact]
    public void ReadEraseList_MapsEraseClassToVariantClass()
    {
        var (variant, measure, lists) = NewMeasure();
        var file = Path.Combine(lists, "erase_list.txt");
        // The erase class maps to the variant class without its erase_ prefix:
        // erase_section_polygons becomes section_polygons.
        File.WriteAllText(file, "erase_section_polygons\n");

        var list = MeasureLogic.ReadEraseList(TestData.Log, measure, file, variant);

        var action = Assert.Single(list!);
        Assert.Equal("erase_section_polygons", action.MeasureFeatureClassName);
        Assert.Equal("section_polygons", action.VariantFeatureClassName);
    }

    [Fact]
    public void ReadEraseList_RefusesNamesWithoutErasePrefixAndMissingFile()
    {
        var (variant, measure, lists) = NewMeasure();
        var file = Path.Combine(lists, "erase_list.txt");
        // A name without the erase_ prefix makes the whole erase list invalid.
        File.WriteAllText(file, "section_polygons\n");

        Assert.Null(MeasureLogic.ReadEraseList(TestData.Log, measure, file, variant));
        Assert.Null(MeasureLogic.ReadEraseList(TestData.Log, measure, Path.Combine(lists, "missing.txt"), variant));
    }

    [Fact]
    public void VariantSetLists_ReadsMeasuresOfMeasureList()
    {
        var (variant, measure, _) = NewMeasure();
        var measureList = Path.Combine(variant.Path, DataProtocol.Directories.MetaInfoLijsten, "measure_list.txt");
        // The measure list holds one measure path per line after a # comment line.
        File.WriteAllText(measureList, "# measures\n" + measure.Path + "\n");

        // SetLists reads the measure list and then each measure's lists; the new measure's list
        // files are empty, so both lists come back empty rather than null.
        variant.SetLists(TestData.Log);

        var read = Assert.Single(variant.MeasureList);
        Assert.Equal(measure.Path, read.Path);
        Assert.Empty(read.EraseList!);
        Assert.Empty(read.AppendList!);
    }
}
