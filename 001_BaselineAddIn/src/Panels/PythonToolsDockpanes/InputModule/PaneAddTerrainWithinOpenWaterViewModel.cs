/*
 * Backs a dock pane that collects settings for the breaklineInsidePolygon Python tool in the
 * BaselineTools module and turns them into that tool's argument list. The constructor picks the
 * tool once. Each bound property stores user input through SetProperty, and GetParameters reads
 * those properties when the tool runs.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    internal class PaneAddTerrainWithinOpenWaterViewModel : PythonToolViewModel
    {
        private double? distanceWater;
        private double? elevation;
        /// <summary>
        /// Starts at 25, while the other two distances start unset, so an untouched form sends 25
        /// here.
        /// </summary>
        private double? distancePoints = 25;
        private bool openBodies = true;
        private bool inPolygon = true;
        public PaneAddTerrainWithinOpenWaterViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "breaklineInsidePolygon");
            RefreshActiveVariant = true;
        }

        public double? DistanceWater
        {
            get { return distanceWater; }
            set { SetProperty(ref distanceWater, value); }
        }

        public double? Elevation
        {
            get { return elevation; }
            set { SetProperty(ref elevation, value); }
        }

        public double? DistancePoints
        {
            get { return distancePoints; }
            set { SetProperty(ref distancePoints, value); }
        }

        public bool OpenBodies
        {
            get { return openBodies; }
            set { SetProperty(ref openBodies, value); }
        }

        public bool InPolygon
        {
            get { return inPolygon; }
            set { SetProperty(ref inPolygon, value); }
        }

        public override IReadOnlyList<string> GetParameters()
        {
            // Arguments are positional, so their order must match the tool's parameter list; the
            // literal false and 0 fill slots that this pane never exposes.
            return Geoprocessing.MakeValueArray(GetInputLayerOrPath(), DistanceWater, Elevation,
                DistancePoints, false, OpenBodies, InPolygon, 0);            
        }
    }
}
