/*
 * Collects inputs for the createlanduse tool: a main input path, an ecotoop source, a field and a
 * measure path. The ecotoop source can be a chosen layer or a typed path. GetParameters reads the
 * stored values at run time and decides which form of the ecotoop source to send.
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
    internal class PaneCreateLandusePolygonsViewModel : PythonToolViewModel
    {
        private string? measurePath = "";

        private string? _ecotoopFeaturePath = "";

        /// <summary>
        /// When this holds a Layer, it takes precedence over EcotoopFeaturePath in GetParameters.
        /// </summary>
        private BaselineComboItem? _selectedEcotoopItem;
        private string? field = "";

        public PaneCreateLandusePolygonsViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "createlanduse");
        }

        public string? MeasurePath
        {
            get { return measurePath; }
            set { SetProperty(ref measurePath, value); }
        }

        public string? EcotoopFeaturePath
        {
            get { return _ecotoopFeaturePath; }
            set { SetProperty(ref _ecotoopFeaturePath, value); }
        }

        public BaselineComboItem? SelectedEcotoopItem
        {
            get { return _selectedEcotoopItem; }
            set { SetProperty(ref _selectedEcotoopItem, value); }
        }

        public string? Field
        {
            get { return field; }
            set { SetProperty(ref field, value); }
        }

        public override IReadOnlyList<string> GetParameters()
        {
            // If the selected item holds a Layer, the layer itself is sent. A null selection or a
            // non-layer item falls through to the typed path below, and the other three arguments
            // keep the same positions.
            if (_selectedEcotoopItem?.Item is Layer l)
                return Geoprocessing.MakeValueArray(MainInputPath, l, field, measurePath);

            return Geoprocessing.MakeValueArray(MainInputPath, EcotoopFeaturePath, field, measurePath);
        }
    }
}
