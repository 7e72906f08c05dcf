namespace Baseline.AddIn.Panels.PythonToolsDockpanes.ValidationModule;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for PaneProtocolCheck.xaml
/// </summary>
public partial class PaneProtocolCheckView : UserControl
{
  public PaneProtocolCheckView()
  {
    // Loads the XAML, which defines only an empty Grid.
    InitializeComponent();
  }
}
