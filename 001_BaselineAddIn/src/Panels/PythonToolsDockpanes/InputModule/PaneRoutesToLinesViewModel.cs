/*
 * Backs a batch-capable pane for the routes2lines tool, set up through BatchPane with an input
 * label, a line feature class browse filter and a second label. Its arguments are the input,
 * IsBatch and a fixed false.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    public class PaneRoutesToLinesViewModel : BatchPane
    {
        public PaneRoutesToLinesViewModel() : base("Route features:",
            "esri_browseDialogFilters_featureClasses_layerProperties_line", "Measure directory:")
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "routes2lines");
            RefreshActiveVariant = true;
        }

        public override IReadOnlyList<string> GetParameters()
        {
            return Geoprocessing.MakeValueArray(GetInputLayerOrPath(), IsBatch, false);
        }
    }
}
