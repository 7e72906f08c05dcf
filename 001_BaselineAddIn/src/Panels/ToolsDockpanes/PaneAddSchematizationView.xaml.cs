/*
 * Code-behind for a WPF user control with no logic of its own; the constructor only loads its
 * XAML-defined content.
 */
using System.Windows.Controls;


namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    /// <summary>
    /// Interaction logic for PaneAddSchematization.xaml
    /// </summary>
    public partial class PaneAddSchematizationView : UserControl
    {
        public PaneAddSchematizationView()
        {
            InitializeComponent();
        }
    }
}
