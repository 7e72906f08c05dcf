/*
 * Configures a pane for the "initialwaterlevel" tool of the BaselineAddin module. Before a run, it
 * removes any existing initial water level from the main input through GeoProcessor. It passes
 * only the main input path as a parameter, and after the run it logs the first value the tool
 * returned, if any.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Processing;
using Baseline.Logic.PythonTools;
using log4net;
using System.Collections.Generic;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    internal class PaneCreateWaterLevelTerrainModelViewModel : PythonToolViewModel
    {
        public PaneCreateWaterLevelTerrainModelViewModel()
        {
            PythonTool = PythonTools.Instance.Get(PythonModule.BaselineAddin, "initialwaterlevel");
        }

        public override void Preprocess(ILog log)
        {
            GeoProcessor.RemoveInitialWaterLevel(log, MainInputPath);
        }

        public override void Postprocess(ILog log, PythonProcessResult result)
        {
            // Both Result and Values may be null; only the first value is logged and any further
            // values are ignored.
            var values = result.Result?.Values;

            if (values != null && values.Count > 0)
            {
                var msg = values[0];
                log.Message(msg);
            }
        }

        public override IReadOnlyList<string> GetParameters()
        {
            return Geoprocessing.MakeValueArray(MainInputPath);
        }
    }
}
