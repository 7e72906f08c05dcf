/*
 * Configures a pane for the "Variant2Measure" tool, passing the main input path and then the
 * output path as its parameters.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;
using System.Collections.Generic;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    internal class PaneVariantToMeasureViewModel : PythonToolViewModel
    {
        /// <summary>
        /// Starts empty rather than null, so an untouched output path is still passed as a string
        /// value.
        /// </summary>
        private string outputPath = "";

        public PaneVariantToMeasureViewModel()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineAddin, "Variant2Measure");
        }

        public string OutputPath { get => outputPath; set => SetProperty(ref outputPath, value, nameof(OutputPath)); }

        public override IReadOnlyList<string> GetParameters()
        {
            return Geoprocessing.MakeValueArray(MainInputPath, outputPath);
        }
    }
}
