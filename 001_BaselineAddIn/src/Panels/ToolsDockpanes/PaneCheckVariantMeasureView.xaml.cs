/*
 * WPF user control code-behind holding no behaviour; everything it displays comes from XAML loaded
 * by InitializeComponent in the constructor.
 */
using System.Windows.Controls;


namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    /// <summary>
    /// Interaction logic for PaneCheckVariantMeasure.xaml
    /// </summary>
    public partial class PaneCheckVariantMeasureView : UserControl
    {
        public PaneCheckVariantMeasureView()
        {
            InitializeComponent();
        }
    }
}
