using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic;

namespace Baseline.AddIn.Toolbar.Tools
{
    internal class ButtonClip : Button
    {
        protected override void OnClick()
        {
            // The clip pane is shown only after CheckBeforeOpen(true, true) succeeds; otherwise
            // nothing opens.
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                AddIn.Panels.ToolsDockpanes.PaneClipViewModel.Show();
        }
    }
}
