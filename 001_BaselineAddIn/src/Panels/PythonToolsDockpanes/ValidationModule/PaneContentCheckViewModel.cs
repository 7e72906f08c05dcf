/*
 * Binds a validation pane to the Validation module's "contentcheck" Python tool and passes the
 * main input path as the tool's only parameter when parameters are requested.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.PythonTools;
using System.Collections.Generic;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.ValidationModule
{
    /// <summary>
    /// Pane for executing the content check
    /// </summary>
    internal class PaneContentCheckViewModel : PythonToolViewModel
    {
        public PaneContentCheckViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(Logic.Constants.Python.PythonModule.Validation, "contentcheck");
        }

        #region Base overrieds
        public override IReadOnlyList<string> GetParameters()
        {
            // This is a one-element array, so the path is the tool's only positional argument.
            return Geoprocessing.MakeValueArray(MainInputPath);
        }
        #endregion
    }
}
