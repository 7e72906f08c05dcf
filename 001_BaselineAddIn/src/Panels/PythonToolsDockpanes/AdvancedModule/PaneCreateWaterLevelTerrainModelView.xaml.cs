/*
 * WPF user control code-behind that adds no logic; the view is built only from its XAML.
 */
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    /// <summary>
    /// Interaction logic for PaneCreateWaterLevelTerrainModel.xaml
    /// </summary>
    public partial class PaneCreateWaterLevelTerrainModelView : UserControl
    {
        public PaneCreateWaterLevelTerrainModelView()
        {
            // Parses the paired XAML and builds the element tree, so named elements exist only
            // after this call.
            InitializeComponent();
        }
    }
}
