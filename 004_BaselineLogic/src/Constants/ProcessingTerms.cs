using System.Globalization;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Logic.Enums;
using Baseline.Logic.Processing;
using Baseline.Logic.Protocol;

namespace Baseline.Logic.Constants
{
    public static class ProcessingTerms
    {
        /// <summary>Number format of the generate/asc files and of tool parameters.</summary>
        public static CultureInfo EnCultureInfo { get; } = CultureInfo.InvariantCulture;

        public static GPExecuteToolFlags DefaultFlags => GPExecuteToolFlags.None;

        /// <summary>RD New, the reference system of the shipped templates.</summary>
        public static SpatialReference DefaultTemplateReference { get; } = SpatialReferenceBuilder.CreateSpatialReference(28992);

        /// <summary>Window sizes of the terrain pyramid levels (TerrainWindowSizePyramidLevels).</summary>
        public static IEnumerable<int> TerrainPyramidLevels { get; } = new[] { 160, 80, 40, 20 };

        public static string TerrainPyramidLevelsParameter => DataProtocol.Elevationmodel.TerrainWindowSizePyramidLevels;

        /// <summary>
        /// The feature classes of the elevation dataset that make up the default terrain, each as
        /// one AddFeatureClassToTerrain entry relative to the feature dataset.
        /// </summary>
        public static IEnumerable<string> TerrainLayerSettings
        {
            get
            {
                int group = 1;
                int resolution = DataProtocol.Elevationmodel.MaxResolutionWindowSize;
                yield return new TerrainFeatureClassParameters(DataProtocol.Breaklines.DatasetName, "Shape", SfType.Hardline, group++, resolution, false).ToParameter();
                yield return new TerrainFeatureClassParameters(DataProtocol.TerrainJumpsRoutes.DatasetName, "Shape", SfType.Hardline, group++, resolution, false).ToParameter();
                yield return new TerrainFeatureClassParameters(DataProtocol.LandelevationPoints.DatasetName, "ELEVATION", SfType.Masspoints, group++, resolution, true).ToParameter();
                yield return new TerrainFeatureClassParameters(DataProtocol.ChannelPoints.DatasetName, "ELEVATION", SfType.Masspoints, group++, resolution, true).ToParameter();
                yield return new TerrainFeatureClassParameters(DataProtocol.WaterbodyPoints.DatasetName, "ELEVATION", SfType.Masspoints, group++, resolution, true).ToParameter();
                yield return new TerrainFeatureClassParameters(DataProtocol.BoundaryTerrain.DatasetName, null, SfType.Softclip, group, resolution, true).ToParameter();
            }
        }

        /// <summary>Datasets of the terrain feature dataset that a sea variant keeps when its terrain is deleted.</summary>
        public static IReadOnlyList<string> BaselineSeaTerrainSets { get; } = new List<string>
        {
            DataProtocol.Breaklines.DatasetName,
            DataProtocol.TerrainJumpsRoutes.DatasetName,
            DataProtocol.LandelevationPoints.DatasetName,
            DataProtocol.ChannelPoints.DatasetName,
            DataProtocol.WaterbodyPoints.DatasetName,
            DataProtocol.BoundaryTerrain.DatasetName
        };
    }
}
