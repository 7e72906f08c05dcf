/*
 * Backs a batch-capable pane for the numberroutes tool. The constructor hands BatchPane the input
 * label, a line feature class browse filter and a second label. GetParameters sends only the input
 * and the IsBatch flag.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    internal class PaneRenumberRoutesEventsViewModel : BatchPane
    {
        public PaneRenumberRoutesEventsViewModel() : base("Route feature:",
            "esri_browseDialogFilters_featureClasses_layerProperties_line", "Measure directory:")
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "numberroutes");
            RefreshActiveVariant = true;
        }

        public override IReadOnlyList<string> GetParameters()
        {
            return Geoprocessing.MakeValueArray(GetInputLayerOrPath(), IsBatch);
        }
    }
}
