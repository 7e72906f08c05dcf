/*
 * Ribbon button that shows the add-in's About window through ShowDialog, as a modal dialog.
 */
using ArcGIS.Desktop.Framework.Contracts;

namespace Baseline.AddIn.Toolbar.Help
{
    internal class ButtonInfo : Button
    {
        protected override void OnClick()
        {
            new AddIn.Help.AboutWindow().ShowDialog();
        }
    }
}
