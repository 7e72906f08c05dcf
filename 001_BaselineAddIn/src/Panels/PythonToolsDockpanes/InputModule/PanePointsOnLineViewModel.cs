/*
 * Backs the pane for the pointsonline tool, sending the input layer or path, an override flag, a
 * default elevation and an interval, in that order.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    public class PanePointsOnLineViewModel : PythonToolViewModel
    {
        private bool overridePoints = false;
        /// <summary>
        /// Non-nullable, unlike Interval, so a number is always sent; it starts at -9999 and is
        /// passed unchanged unless the user edits it.
        /// </summary>
        private double defaultElevation = -9999;

        /// <summary>
        /// Starts unset with no default, unlike the other two settings.
        /// </summary>
        private double? interval;
        public PanePointsOnLineViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "pointsonline");
            RefreshActiveVariant = true;
        }

        public bool OverridePoints
        {
            get { return overridePoints; }
            set { SetProperty(ref overridePoints, value); }
        }

        public double DefaultElevation
        {
            get { return defaultElevation; }
            set { SetProperty(ref defaultElevation, value); }
        }

        public double? Interval
        {
            get { return interval; }
            set { SetProperty(ref interval, value); }
        }

        public override IReadOnlyList<string> GetParameters()
        {
            // Arguments are positional and must stay in the order the tool expects.
            return Geoprocessing.MakeValueArray(GetInputLayerOrPath(), OverridePoints, DefaultElevation, Interval);
        }
    }
}
