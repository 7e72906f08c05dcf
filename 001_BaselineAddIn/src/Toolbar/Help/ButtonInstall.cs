/*
 * Ribbon button that shows the install-environment dock pane directly, without calling
 * CheckBeforeOpen first.
 */
using ArcGIS.Desktop.Framework.Contracts;

namespace Baseline.AddIn.Toolbar.Help
{
    internal class ButtonInstall : Button
    {
        protected override void OnClick()
        {
            AddIn.Panels.GeneralDockpanes.PaneInstallEnvironmentViewModel.Show();
        }
    }
}
