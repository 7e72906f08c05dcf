/*
 * Backs the pane for the createlists tool, which takes one argument: MainInputPath from the base
 * view model, packed by MakeValueArray when GetParameters is called.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    internal class PaneCreateEraseAppendListViewModel : PythonToolViewModel
    {
        public PaneCreateEraseAppendListViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "createlists");
        }

        public override IReadOnlyList<string> GetParameters()
        {
            return Geoprocessing.MakeValueArray(MainInputPath);
        }
    }
}
