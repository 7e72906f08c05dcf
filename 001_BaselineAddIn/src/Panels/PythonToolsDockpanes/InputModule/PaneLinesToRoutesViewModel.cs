/*
 * Backs a batch-capable pane for the lines2routes tool. BatchPane receives the input label, a
 * browse filter for line feature classes and a second label. GetParameters then sends the input,
 * the tolerance (5 unless changed), the IsBatch flag and a fixed false.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    internal class PaneLinesToRoutesViewModel : BatchPane
    {
        private double? tolerance = 5;

        public double? Tolerance
        {
            get { return tolerance; }
            set { SetProperty(ref tolerance, value); }
        }

        public PaneLinesToRoutesViewModel() : base("Line features:",
            "esri_browseDialogFilters_featureClasses_layerProperties_line", "Measure directory:")
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "lines2routes");
            RefreshActiveVariant = true;
        }

        public override IReadOnlyList<string> GetParameters()
        {
            return Geoprocessing.MakeValueArray(GetInputLayerOrPath(), Tolerance, IsBatch, false);
        }
    }
}
