/*
 * Ribbon button that shows the SWAN conversion dock pane, but only when the add-in module's
 * CheckBeforeOpen(true, true) returns true.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic;

namespace Baseline.AddIn.Toolbar.Models
{
    internal class ButtonSwan : Button
    {
        protected override void OnClick()
        {
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                AddIn.Panels.ToolsDockpanes.PaneConversionToSwanViewModel.Show();
        }
    }
}
