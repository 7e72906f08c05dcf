/*
 * Ribbon button that shows the projection-setting dock pane, but only when the add-in module's
 * CheckBeforeOpen(true, true) returns true.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic;

namespace Baseline.AddIn.Toolbar.Management
{
    internal class ButtonSetSpatialReference : Button
    {
        protected override void OnClick()
        {
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                AddIn.Panels.ToolsDockpanes.PaneSetProjectionViewModel.Show();
        }
    }
}
