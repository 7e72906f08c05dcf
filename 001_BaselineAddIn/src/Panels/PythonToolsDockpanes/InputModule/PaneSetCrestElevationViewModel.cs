/*
 * Collects inputs for the getcrest tool: an elevation source, an on/off flag with a point
 * elevation, and a cross-section flag. The elevation source is either a chosen combo item or a
 * typed path. GetParameters resolves it at run time and sends it second, after the input layer or
 * path.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using ArcGIS.Desktop.Mapping;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.Data;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    public class PaneSetCrestElevationViewModel : PythonToolViewModel
    {
        private BaselineComboItem? _selectElevationItem;
        private string elevationPath = "";
        private bool changeElevation;
        /// <summary>
        /// Starts at -9999 and is sent unchanged unless the user edits it.
        /// </summary>
        private double? elevationPoint = -9999;
        private bool useCrossSection;

        public PaneSetCrestElevationViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "getcrest");
            RefreshActiveVariant = true;
        }

        public string ElevationPath
        {
            get { return elevationPath; }
            set { SetProperty(ref elevationPath, value); }
        }

        public BaselineComboItem? SelectedElevationItem
        {
            get { return _selectElevationItem; }
            set { SetProperty(ref _selectElevationItem, value); }
        }

        public bool ChangeElevation
        {
            get { return changeElevation; }
            set { SetProperty(ref changeElevation, value); }
        }

        public double? ElevationPoint
        {
            get { return elevationPoint; }
            set { SetProperty(ref elevationPoint, value); }
        }

        public bool UseCrossSection
        {
            get { return useCrossSection; }
            set { SetProperty(ref useCrossSection, value); }
        }

        public override IReadOnlyList<string> GetParameters()
        {
            // The cast to object lets ?? choose between a layer and a string. When no item is
            // selected, or GetItemAsLayer returns null, the typed ElevationPath is sent instead.
            return Geoprocessing.MakeValueArray(GetInputLayerOrPath(), (object?)_selectElevationItem?.GetItemAsLayer() ?? this.elevationPath, ChangeElevation, ElevationPoint, UseCrossSection);
        }
    }
}
