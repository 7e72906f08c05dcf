/*
 * WPF user control code-behind with no behaviour of its own beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    /// <summary>
    /// Interaction logic for PaneVariantToMeasure.xaml
    /// </summary>
    public partial class PaneVariantToMeasureView : UserControl
    {
        public PaneVariantToMeasureView()
        {
            // Creates every element declared in the XAML; code that reads named elements must run
            // after this.
            InitializeComponent();
        }
    }
}
