/*
 * Ribbon button that shows the variant-selection dock pane directly; it does not call
 * CheckBeforeOpen first.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic;

namespace Baseline.AddIn.Toolbar.Management
{
    internal class ButtonSetActiveVariant : Button
    {
        protected override void OnClick()
        {
            AddIn.Panels.ToolsDockpanes.PaneSelectVariantViewModel.Show();
        }
    }
}
