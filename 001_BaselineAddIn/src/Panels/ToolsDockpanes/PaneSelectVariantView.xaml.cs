/*
 * Builds the control from its XAML, then hands the view to SubsribeEvent on the shared
 * EventAggregator instance.
 */
using System.Windows;
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    /// <summary>
    /// Interaction logic for PaneSelectVariant.xaml
    /// </summary>
    public partial class PaneSelectVariantView : UserControl
    {
        public PaneSelectVariantView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the named elements exist before the view is
            // handed over.
            Baseline.EventAggregator.EventAggregator.Instance.SubsribeEvent(this);
        }
    }
}
