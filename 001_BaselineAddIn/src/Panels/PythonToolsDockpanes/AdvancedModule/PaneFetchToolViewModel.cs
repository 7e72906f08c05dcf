/*
 * Configures a pane for the "Strijklengtetool" tool, passing the wind range, the step size and the
 * main input path as positional parameters.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;
using System.Collections.Generic;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    internal class PaneFetchToolViewModel : PythonToolViewModel
    {
        /// <summary>
        /// WindFrom and WindTo start at 0 while Stepsize starts null, so an untouched form sends 0,
        /// 0 and a null step size.
        /// </summary>
        private double? windFrom = 0;
        private double? windTo = 0;
        private double? stepsize = null;

        public PaneFetchToolViewModel()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineAddin, "Strijklengtetool");
        }

        public double? WindFrom { get => windFrom; set => SetProperty(ref windFrom, value, nameof(WindFrom)); }
        public double? WindTo { get => windTo; set => SetProperty(ref windTo, value, nameof(WindTo)); }
        public double? Stepsize { get => stepsize; set => SetProperty(ref stepsize, value, nameof(Stepsize)); }

        public override IReadOnlyList<string> GetParameters()
        {
            // The order must match the tool's parameters; the backing fields are read directly and
            // hold the same values the properties expose.
            return Geoprocessing.MakeValueArray(windFrom, windTo, stepsize, MainInputPath);
        }
    }
}
