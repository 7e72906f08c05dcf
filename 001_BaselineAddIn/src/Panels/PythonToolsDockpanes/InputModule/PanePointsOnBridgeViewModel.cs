/*
 * Backs the pane for the pointsonbridge tool, sending an override flag and two default numbers
 * after the input layer or path, in that order. The fields start at false, 5 and 1, so those
 * values reach the tool when the user leaves the form alone.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    public class PanePointsOnBridgeViewModel : PythonToolViewModel
    {
        private bool overridePoints = false;
        private double? defaultDiameter = 5;

        private double? defaultCP = 1;
        public PanePointsOnBridgeViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "pointsonbridge");
            RefreshActiveVariant = true;
        }

        public bool OverridePoints
        {
            get { return overridePoints; }
            set { SetProperty(ref overridePoints, value); }
        }

        public double? DefaultDiameter
        {
            get { return defaultDiameter; }
            set { SetProperty(ref defaultDiameter, value); }
        }

        public double? DefaultCP
        {
            get { return defaultCP; }
            set { SetProperty(ref defaultCP, value); }
        }

        public override IReadOnlyList<string> GetParameters()
        {
            // Reads the properties, which share storage with the fields above; keep this order
            // aligned with the tool's positional parameter list.
            return Geoprocessing.MakeValueArray(GetInputLayerOrPath(), OverridePoints, DefaultDiameter, DefaultCP);
        }
    }
}
