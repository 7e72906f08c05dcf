/*
 * Code-behind for the batch-functions pane, whose four click handlers forward the action to the
 * view model held in DataContext. Each handler does nothing when DataContext is not a
 * PaneBatchFunctionsViewModel. Add passes the file path from fsVariant, Customize and Remove pass
 * vlList.Selected, and Save List passes nothing, so the view model decides how to treat an empty
 * selection or path.
 */
using System.Windows;
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.ToolsDockpanes.BatchDockpanes
{
    /// <summary>
    /// Interaction logic for PaneBatchFunctions.xaml
    /// </summary>
    public partial class PaneBatchFunctionsView: UserControl
    {
        public PaneBatchFunctionsView()
        {
            InitializeComponent();
        }

        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is PaneBatchFunctionsViewModel vm)
                vm.AddVariant(fsVariant.FilePath);
        }

        private void OnCustomizeClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is PaneBatchFunctionsViewModel vm)
                vm.CustomizeSelectedVariant(vlList.Selected);
        }

        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is PaneBatchFunctionsViewModel vm)
                vm.DeleteSelectedVariant(vlList.Selected);
        }

        private void OnSaveListClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is PaneBatchFunctionsViewModel vm)
                vm.SaveVariantList();
        }
    }
}
