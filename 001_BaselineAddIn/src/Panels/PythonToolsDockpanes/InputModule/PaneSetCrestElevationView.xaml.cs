/*
 * Code-behind for a WPF view; its constructor just loads the XAML layout.
 */
namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    public partial class PaneSetCrestElevationView 
    {
        public PaneSetCrestElevationView()
        {
            InitializeComponent();
        }
    }
}
