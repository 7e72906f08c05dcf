using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic;

namespace Baseline.AddIn.Toolbar.Tools
{
    internal class ButtonBatch : Button
    {
        protected override void OnClick()
        {
            // The batch pane opens only if CheckBeforeOpen(true, true) passes; a failed check
            // leaves it closed.
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                Panels.ToolsDockpanes.BatchDockpanes.PaneBatchFunctionsViewModel.Show();
        }
    }
}
