/*
 * An immutable value that pairs a measure feature class name with a variant feature class name,
 * two flags and the line text it was built from. Equality compares only the two names, ignoring
 * case, plus IsRoute.
 */
namespace Baseline
{
    using System;

    public struct MeasureObject : IEquatable<MeasureObject>
    {
        public MeasureObject(string originalLineInFile, string measureFeatureClassName, string variantFeatureClassName, bool isRoute, bool partOfTerrain)
        {
            this.OriginalLineInFile = originalLineInFile;
            this.MeasureFeatureClassName = measureFeatureClassName;
            this.VariantFeatureClassName = variantFeatureClassName;
            this.IsRoute = isRoute;
            this.PartOfTerrain = partOfTerrain;
        }

        public string MeasureFeatureClassName { get; }

        public string VariantFeatureClassName { get; }

        public bool IsRoute { get; }

        public bool PartOfTerrain { get; }

        public string OriginalLineInFile { get; }

        public bool Equals(MeasureObject other)
        {
            // For example, "Dikes" and "DIKES" with the same variant name and the same IsRoute are
            // equal, even if PartOfTerrain or OriginalLineInFile differ.
            return string.Compare(VariantFeatureClassName, other.VariantFeatureClassName, StringComparison.OrdinalIgnoreCase) == 0 &&
               string.Compare(MeasureFeatureClassName, other.MeasureFeatureClassName, StringComparison.OrdinalIgnoreCase) == 0 &&
               IsRoute == other.IsRoute;
        }
    }
}
