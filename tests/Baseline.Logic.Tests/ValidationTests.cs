/*
 * Checks through ValidationLogic which folders count as variants and measures. A variant freshly
 * made from the land template passes with a warning until its protocol status is recorded as
 * successful. Any folder that is not a variant of the asked type fails. A measure passes only once
 * its append list names content, and a Measure built on the variant's own folder fails.
 */
using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Protocol;
using Xunit;

public class ValidationTests
{
    [Fact]
    public void ValidateDirectory_NewVariantPassesWithProtocolWarning()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);

        // The second argument is the type the folder must have; the wrong-type case further down
        // shows that a mismatch fails with a message naming the expected type.
        var result = ValidationLogic.ValidateDirectory(variant.Path, VariantType.Variant);

        Assert.True(result.Success);
        Assert.Equal(ValidationResultType.Warning, result.Result);
        Assert.Contains("protocol check", result.Message);
    }

    [Fact]
    public void ValidateDirectory_PassesAfterSuccessfulProtocolCheck()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        // Records a passed protocol check for the variant, after which the result is Success
        // rather than the Warning a fresh variant gets.
        MetainfoHelper.RefreshProtocolSatus(variant.Path, true);

        var result = ValidationLogic.ValidateDirectory(variant.Path, VariantType.Variant);

        Assert.Equal(ValidationResultType.Success, result.Result);
    }

    [Fact]
    public void ValidateDirectory_RefusesWhatIsNoVariant()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        var empty = TestData.NewPath("empty");
        Directory.CreateDirectory(empty);
        var noGdb = TestData.NewPath("nogdb");
        // A folder that has a data subfolder but no geodatabase in it, one step beyond the empty
        // folder.
        Directory.CreateDirectory(Path.Combine(noGdb, "data"));

        Assert.False(ValidationLogic.ValidateDirectory(null!).Success);
        Assert.False(ValidationLogic.ValidateDirectory(TestData.NewPath("missing")).Success);
        Assert.False(ValidationLogic.ValidateDirectory(empty).Success);
        Assert.False(ValidationLogic.ValidateDirectory(noGdb).Success);
        // The variant's own geodatabase folder exists inside a variant but is not itself one.
        Assert.False(ValidationLogic.ValidateDirectory(GeodatabaseHelper.GetPathToBaselineDatabase(variant.Path)).Success);
        var wrongType = ValidationLogic.ValidateDirectory(variant.Path, VariantType.Measure);
        Assert.False(wrongType.Success);
        Assert.Contains("not of type Measure", wrongType.Message);
    }

    [Fact]
    public void ValidateMeasure_NeedsListsWithContentAndAVariant()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        var measure = DirectoryLogic.CreateEmptyMeasure(TestData.Log, TestData.NewPath("measure"), variant, SurfaceType.Land)!;
        // SetLists is called again after the append list is written, and only the validation after
        // that second call passes.
        measure.SetLists(TestData.Log);

        var empty = ValidationLogic.ValidateMeasure(TestData.Log, measure);
        Assert.False(empty.Success);
        // Validation also records its outcome on the measure: IsValid follows Success here and
        // after the list is filled.
        Assert.False(measure.IsValid);

        // Two feature class names, one per line, give the measure's append list the content
        // validation needs.
        File.WriteAllText(Path.Combine(measure.Path, DataProtocol.Directories.MetaInfoLijsten, "append_list.txt"), "section_polygons\nmeasure_contour_polygons\n");
        measure.SetLists(TestData.Log);
        var filled = ValidationLogic.ValidateMeasure(TestData.Log, measure);
        Assert.True(filled.Success, filled.Message);
        Assert.True(measure.IsValid);

        var onVariant = new Measure(variant.Path, variant);
        onVariant.SetLists(TestData.Log);
        Assert.False(ValidationLogic.ValidateMeasure(TestData.Log, onVariant).Success);
    }
}
