using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic;

namespace Baseline.AddIn.Toolbar.Tools
{
    internal class ButtonMergeLandAndSea : Button
    {
        protected override void OnClick()
        {
            // The pane opens only if CheckBeforeOpen(true, true) passes; otherwise the click is
            // ignored.
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                Panels.ToolsDockpanes.PaneMergeLandSeaViewModel.Show();
        }
    }
}
