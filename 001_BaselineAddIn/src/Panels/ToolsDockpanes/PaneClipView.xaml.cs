using System.Windows.Controls;


namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    /// <summary>
    /// Interaction logic for PaneClip.xaml
    /// </summary>
    public partial class PaneClipView : UserControl
    {
        public PaneClipView()
        {
            // Loads the XAML layout before any control in this pane is used.
            InitializeComponent();
        }
    }
}
