using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic;

namespace Baseline.AddIn.Toolbar.Tools
{
    internal class ButtonAssimilation : Button
    {
        protected override void OnClick()
        {
            // The pane is shown only when CheckBeforeOpen(true, true) passes; otherwise the click
            // does nothing.
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                AddIn.Panels.ToolsDockpanes.PaneAssimilateMeasureViewModel.Show();
        }
    }
}
