/*
 * Code-behind for a WPF user control that loads its XAML layout, then routes one child control's
 * selection event to another.
 */
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    public partial class PaneCreateLandusePolygonsView : UserControl
    {
        public PaneCreateLandusePolygonsView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates both named controls; each
            // OnSelectedChanged then calls fiFieldControl.OnLayerChanged.
            fsEcotopeLayerControl.OnSelectedChanged += fiFieldControl.OnLayerChanged;
        }
    }
}
