/*
 * WPF code-behind for a user control whose visual content comes entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.GeneralDockpanes
{
    /// <summary>
    /// Interaction logic for PaneInstallEnvironment.xaml
    /// </summary>
    public partial class PaneInstallEnvironmentView : UserControl
    {
        public PaneInstallEnvironmentView()
        {
            // Loads the XAML and creates its elements, so nothing may touch them before this.
            InitializeComponent();
        }
    }
}
