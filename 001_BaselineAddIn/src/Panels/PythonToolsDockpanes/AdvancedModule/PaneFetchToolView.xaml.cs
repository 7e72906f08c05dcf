/*
 * WPF user control code-behind whose constructor only builds the view from its XAML markup.
 */
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    /// <summary>
    /// Interaction logic for PaneFetchTool.xaml
    /// </summary>
    public partial class PaneFetchToolView : UserControl
    {
        public PaneFetchToolView()
        {
            // Builds the elements declared in XAML; named fields stay null until this runs.
            InitializeComponent();
        }
    }
}
