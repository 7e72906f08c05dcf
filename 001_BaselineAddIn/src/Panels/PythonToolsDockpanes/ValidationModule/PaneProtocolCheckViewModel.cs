/*
 * Binds a validation pane to the Validation module's "protocolcheck" Python tool and passes the
 * main input path plus the IsMeasure flag as its parameters.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;
using System.Collections.Generic;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.ValidationModule
{
    /// <summary>
    /// Pane for executing the protocol check
    /// </summary>
    internal class PaneProtocolCheckViewModel : PythonToolViewModel
    {
        /// <summary>
        /// Starts as true, so measure mode is passed to the tool unless the user clears it.
        /// </summary>
        private bool isMeasure = true;
        public PaneProtocolCheckViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.Validation, "protocolcheck");
        }

        public bool IsMeasure { get => isMeasure; set => SetProperty(ref isMeasure, value); }

        #region Base overrieds
        public override IReadOnlyList<string> GetParameters()
        {
            // The order is positional: the path comes first and the flag second.
            return Geoprocessing.MakeValueArray(MainInputPath, isMeasure);
        }
        #endregion
    }
}
