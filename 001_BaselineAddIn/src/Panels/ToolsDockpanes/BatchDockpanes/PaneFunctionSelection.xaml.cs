/*
 * Code-behind for a batch function-selection pane that hands OK and Cancel to its view model and
 * shows or hides parameter panels itself. OK saves the batch and then hides the pane, while Cancel
 * only hides it. A fill-in step copies values from the parNetCdf panel into the parDFlow panel.
 */
namespace Baseline.AddIn.Panels.ToolsDockpanes.BatchDockpanes
{
  using System.IO;
  using System.Windows;
  using System.Windows.Controls;

  using ArcGIS.Desktop.Framework.Contracts;

  /// <inheritdoc cref="UserControl" />
  /// <summary>
  /// Interaction logic for PaneFunctionSelection.xaml
  /// </summary>
  public partial class PaneFunctionSelectionView : UserControl
  {
    public PaneFunctionSelectionView()
    {
      InitializeComponent();
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
      // If the DataContext is not this view model, the click does nothing.
      PaneFunctionSelectionViewModel? dockpane = this.DataContext as PaneFunctionSelectionViewModel;

      if (dockpane != null)
      {
        dockpane.OnSaveBatch();
        dockpane.Hide();
      }
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
      PaneFunctionSelectionViewModel? dockpane = this.DataContext as PaneFunctionSelectionViewModel;

      if (dockpane != null)
      {
        dockpane.Hide();
      }
    }

    private void OnNetCdfParClick(object sender, RoutedEventArgs e)
    {
      // The button label is set from the state after the toggle, so it names the next action.
      this.parNetCdf.Visibility = this.parNetCdf.Visibility == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
      this.btnNetCdfPar.Content = this.parNetCdf.Visibility == Visibility.Hidden ? "Show Parameters" : "Hide Parameters";
    }

    private void OnDFlowParClick(object sender, RoutedEventArgs e)
    {
      // Read parDFlow before the next line flips it, so btnUseNetPar ends up in the same state as
      // the panel.
      this.btnUseNetPar.Visibility = this.parDFlow.Visibility == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
      this.parDFlow.Visibility = this.parDFlow.Visibility == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
      this.btnDFlowPar.Content = this.parDFlow.Visibility == Visibility.Hidden ? "Show Parameters" : "Hide Parameters";
    }

    private void OnFillInClick(object sender, RoutedEventArgs e)
    {
      // For example, Output "out" and InGrid "grid.nc" give "out" joined with "grid.gdb".
      string gdb = Path.Join(
        this.parNetCdf.Output,
        Path.GetFileNameWithoutExtension(this.parNetCdf.InGrid) + ".gdb");

      this.parDFlow.NetCdf = gdb;
      this.parDFlow.GridNetCdf = this.parNetCdf.InGrid;
    }
  }
}
