/*
 * Code-behind for a WPF user control; the XAML alone defines what the control shows.
 */
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    /// <summary>
    /// Interaction logic for PaneRaster1ToPoints5.xaml
    /// </summary>
    public partial class PaneRaster1ToPoints5View : UserControl
    {
        public PaneRaster1ToPoints5View()
        {
            // Generated from the XAML partial; it creates the declared elements and wires up their
            // named fields.
            InitializeComponent();
        }
    }
}
