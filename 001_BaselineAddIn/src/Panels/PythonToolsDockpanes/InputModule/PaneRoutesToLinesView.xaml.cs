/*
 * Code-behind for a WPF view that loads its XAML layout and passes a check box's state to its
 * BatchPane view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    public partial class PaneRoutesToLinesView 
    {
        public PaneRoutesToLinesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless DataContext is a BatchPane and the sender is a CheckBox; an
        /// indeterminate (null) IsChecked is sent as false.
        /// </summary>
        public void BatchClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is BatchPane vm)
            {
                if (sender is CheckBox cb)
                {
                    vm.OnBatchClick(cb.IsChecked ?? false);
                }
            }
        }
    }
}
