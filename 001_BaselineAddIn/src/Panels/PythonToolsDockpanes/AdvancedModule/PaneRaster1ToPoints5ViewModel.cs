/*
 * Configures a pane for the "raster1x1points5x5" tool. It collects a raster unit, a coverage flag,
 * a variant path, five buffer distances and an output path, and passes them after the input layer
 * or path as positional parameters. When a variant path is set, logging goes to a log built from
 * the path VariantDataHelper derives for that variant; otherwise the shared log is used.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;
using Baseline.Logic.Util;
using log4net;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    internal class PaneRaster1ToPoints5ViewModel : PythonToolViewModel
    {
        private string outputPath;
        /// <summary>
        /// Defaults are coverage check off and raster unit "m". The buffers and paths start null,
        /// so any value left unset is passed as null.
        /// </summary>
        private bool? checkCoverage = false;
        private string rasterUnit = "m";
        private double? groyneBuffer;
        private double? localEmbankmentBuffer;
        private double? primaryEmbankmentBuffer;
        private double? terrainJumpBuffer;
        private double? terrainEdgeBuffer;
        private string variantPath;

        public PaneRaster1ToPoints5ViewModel()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineAddin, "raster1x1points5x5");
        }


        public bool? CheckCoverage { get => checkCoverage; set => SetProperty(ref checkCoverage, value, nameof(CheckCoverage)); }
        public string RasterUnit { get => rasterUnit; set => SetProperty(ref rasterUnit, value, nameof(RasterUnit)); }

        public string VariantPath { get => variantPath; set => SetProperty(ref variantPath, value, nameof(VariantPath)); }
        public string OutputPath { get => outputPath; set => SetProperty(ref outputPath, value, nameof(OutputPath)); }

        public double? GroyneBuffer { get => groyneBuffer; set => SetProperty(ref groyneBuffer, value, nameof(GroyneBuffer)); }
        public double? LocalEmbankmentBuffer { get => localEmbankmentBuffer; set => SetProperty(ref localEmbankmentBuffer, value, nameof(LocalEmbankmentBuffer)); }
        public double? PrimaryEmbankmentBuffer { get => primaryEmbankmentBuffer; set => SetProperty(ref primaryEmbankmentBuffer, value, nameof(PrimaryEmbankmentBuffer)); }
        public double? TerrainJumpBuffer { get => terrainJumpBuffer; set => SetProperty(ref terrainJumpBuffer, value, nameof(TerrainJumpBuffer)); }
        public double? TerrainEdgeBuffer { get => terrainEdgeBuffer; set => SetProperty(ref terrainEdgeBuffer, value, nameof(TerrainEdgeBuffer)); }


        public override IReadOnlyList<string> GetParameters()
        {
            // GetInputLayerOrPath supplies the first value, which can be a layer rather than the
            // plain MainInputPath used by the other panes. All ten values must stay in the tool's
            // parameter order.
            return Geoprocessing.MakeValueArray(GetInputLayerOrPath(), rasterUnit, checkCoverage,
                variantPath, groyneBuffer, localEmbankmentBuffer, primaryEmbankmentBuffer, terrainJumpBuffer, terrainEdgeBuffer,
                outputPath);
        }

        public override Task<ILog> GetLogPathAsync()
        {
            // Only null is tested, so any assigned variant path switches logging to the variant's
            // log, created with the tool name.
            if (VariantPath != null)
            {
                var path = VariantDataHelper.GetLogPath(VariantPath);

                return Task.FromResult(LogLogic.Create(path, PythonTool.Tool, true));
            }

            return Task.FromResult(LogLogic.Instance);
        }
    }
}
