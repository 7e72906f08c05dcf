/*
 * Backs the pane for the restructurepoints tool, whose only argument is the input layer or path
 * from GetInputLayerOrPath, packed by MakeValueArray.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    internal class PaneRepositionPointsViewModel : PythonToolViewModel
    {
        public PaneRepositionPointsViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "restructurepoints");
        }

        public override IReadOnlyList<string> GetParameters()
        {
            return Geoprocessing.MakeValueArray(GetInputLayerOrPath());
        }
    }
}
