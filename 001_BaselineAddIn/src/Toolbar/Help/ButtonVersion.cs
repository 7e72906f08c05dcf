/*
 * On click, shows the current ArcGIS Pro version and the compatible range, using placeholder text
 * for a bound that is not set.
 */
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Dialogs;
using Baseline.Logic;
using Baseline.Logic.Util;

namespace Baseline.AddIn.Toolbar.Help;

internal class ButtonVersion: Button
{
  protected override void OnClick()
  {
    var min = LocalSettings.Instance.MinProVersion?.ToString() ?? "No minimum version";
    var max = LocalSettings.Instance.MaxProVersion?.ToString() ?? "No maximum version";

    MessageBox.Show($"Baseline is not compatible with your current ArcGIS Pro version ({SystemLogic.GetArcGisProVersion()}), please up/downgrade ArcGIS Pro to a Baseline compatible version ({min} up to {max})");
  }
}
