using System.Windows.Controls;

namespace Baseline.AddIn.Panels
{
    /// <summary>
    /// Interaction logic for ApplicationSettings.xaml
    /// </summary>
    public partial class ApplicationSettingsView : UserControl
    {
        public ApplicationSettingsView()
        {
            // InitializeComponent builds the controls declared in the XAML; without it nothing
            // renders.
            InitializeComponent();
        }
    }
}
