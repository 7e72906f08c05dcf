namespace Baseline.AddIn.Panels.PythonToolsDockpanes.ValidationModule;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for PaneContentCheck.xaml
/// </summary>
public partial class PaneContentCheckView : UserControl
{
  public PaneContentCheckView()
  {
    // Loads the XAML, which defines only an empty Grid.
    InitializeComponent();
  }
}
