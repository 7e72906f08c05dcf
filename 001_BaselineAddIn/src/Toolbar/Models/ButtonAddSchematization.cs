/*
 * Ribbon button that shows the add-schematization dock pane, but only when the add-in module's
 * CheckBeforeOpen(true, true) returns true.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic;

namespace Baseline.AddIn.Toolbar.Models
{
    internal class ButtonAddSchematization : Button
    {
        protected override void OnClick()
        {
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                AddIn.Panels.ToolsDockpanes.PaneAddSchematizationViewModel.Show();
        }
    }
}
