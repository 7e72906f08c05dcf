/*
 * Backs the pane for the createbounds tool, sending the main input path, two text values and a
 * buffer distance in that order. The text fields start empty and the buffer starts at 5, so an
 * untouched form sends those values.
 */
using System.Collections.Generic;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    internal class PaneCreateMeasureContourViewModel : PythonToolViewModel
    {
        private string charValue = "";
        private string measureValue = "";
        private double? bufferDistance = 5;
        public PaneCreateMeasureContourViewModel() : base()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineTools, "createbounds");
        }

        public string CharValue
        {
            get { return charValue; }
            set { SetProperty(ref charValue, value); }
        }
        public string MeasureValue
        {
            get { return measureValue; }
            set { SetProperty(ref measureValue, value); }
        }

        public double? BufferDistance
        {
            get { return bufferDistance; }
            set { SetProperty(ref bufferDistance, value); }
        }

        public override IReadOnlyList<string> GetParameters()
        {
            // Reads the backing fields directly, which hold the same values as the bound
            // properties; their order here is the tool's positional order.
            return Geoprocessing.MakeValueArray(MainInputPath, charValue, measureValue, bufferDistance);
        }
    }
}
