using Baseline.Logic.Enums;

namespace Baseline.Logic.Processing
{
    /// <summary>
    /// One input of AddFeatureClassToTerrain: the feature class, where its heights come from, how
    /// it shapes the surface, its group, the largest resolution it appears in and whether it is
    /// used in the overview.
    /// </summary>
    public class TerrainFeatureClassParameters
    {
        public TerrainFeatureClassParameters(string featureClassPath, string? heightField, SfType sfType, int group, int maxResolution, bool overview)
        {
            FeatureClassPath = featureClassPath;
            HeightField = heightField;
            SfType = sfType;
            Group = group;
            MaxResolution = maxResolution;
            Overview = overview;
        }

        public string FeatureClassPath { get; }
        public string? HeightField { get; }
        public SfType SfType { get; }
        public int Group { get; }
        public int MaxResolution { get; }
        public bool Overview { get; }

        /// <summary>"path height_field group min_resolution max_resolution SF_type overview".</summary>
        public string ToParameter()
        {
            var path = FeatureClassPath.Contains(' ') ? $"'{FeatureClassPath}'" : FeatureClassPath;
            return string.Join(" ", path, HeightField ?? "<None>", Group, 1, MaxResolution, SfType, Overview ? "true" : "false");
        }
    }
}
