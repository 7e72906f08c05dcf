namespace Baseline.Logic.Data;

/// <summary>
/// One line of a measure's erase or append list: the feature class of the measure and the one of
/// the variant it acts on. Equality ignores OriginalLineInFile and PartOfTerrain.
/// </summary>
public struct MeasureAction : IEquatable<MeasureAction>
{
    public MeasureAction(string originalLineInFile, string measureFeatureClassName, string variantFeatureClassName, bool isRoute, bool partOfTerrain)
    {
        OriginalLineInFile = originalLineInFile;
        MeasureFeatureClassName = measureFeatureClassName;
        VariantFeatureClassName = variantFeatureClassName;
        IsRoute = isRoute;
        PartOfTerrain = partOfTerrain;
    }

    public string MeasureFeatureClassName { get; }

    public string VariantFeatureClassName { get; }

    public bool IsRoute { get; }

    public bool PartOfTerrain { get; }

    public string OriginalLineInFile { get; }

    public bool Equals(MeasureAction other)
    {
        return string.Compare(VariantFeatureClassName, other.VariantFeatureClassName, StringComparison.OrdinalIgnoreCase) == 0 &&
               string.Compare(MeasureFeatureClassName, other.MeasureFeatureClassName, StringComparison.OrdinalIgnoreCase) == 0 &&
               IsRoute == other.IsRoute;
    }
}
