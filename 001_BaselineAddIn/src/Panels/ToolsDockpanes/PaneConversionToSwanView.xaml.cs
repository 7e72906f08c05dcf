using System.Windows;
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    /// <summary>
    /// Interaction logic for PaneConversionToSwan.xaml
    /// </summary>
    public partial class PaneConversionToSwanView : UserControl
    {
        public PaneConversionToSwanView()
        {
            InitializeComponent();
        }
    
        private void OnClickSwanSelect(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();

            // This preset only fills the dialog's name box; the user still picks the actual file.
            dlg.FileName = "Swan file"; // Default file name
            dlg.DefaultExt = ".swn"; // Default file extension
            dlg.Filter = "Swan files (.swn)|*.swn"; // Filter files by extension


            // Show open file dialog box
            if (dlg.ShowDialog() == true)
            {
                // Pass the selected file to the view model
                var viewmodel = DataContext as PaneConversionToSwanViewModel;
                // When the DataContext is another type or null, the chosen file is silently
                // dropped.
                if (viewmodel != null)
                {
                    viewmodel.SwanInputfile = dlg.FileName;
                }
             
            }
        }
        /// <summary>
        /// TextChanged fires on every edit, so the view model also receives partial paths while
        /// typing.
        /// </summary>
        private void OnSwanFileChanged(object sender, TextChangedEventArgs e)
        {
            var viewmodel = DataContext as PaneConversionToSwanViewModel;
            if (viewmodel != null)
            {
                var textBox = sender as TextBox;
                if (textBox != null)
                {
                    viewmodel.OnSwanFileChanged(textBox.Text);
                }
            }
        }
    }
}
