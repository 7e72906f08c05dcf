/*
 * Backs the pane for the cleandatabase tool, which takes one argument: MainInputPath from the base
 * view model, packed by MakeValueArray when GetParameters is called.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    internal class PaneCleanDatabaseViewModel : PythonToolViewModel
    {
        public PaneCleanDatabaseViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "cleandatabase");
        }

        public override IReadOnlyList<string> GetParameters()
        {
            return Geoprocessing.MakeValueArray(MainInputPath);
        }
    }
}
