/*
 * Only builds the control from its XAML markup through InitializeComponent, adding no handlers or
 * state of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    /// <summary>
    /// Interaction logic for PaneMergeLandSea.xaml
    /// </summary>
    public partial class PaneMergeLandSeaView : UserControl
    {
        public PaneMergeLandSeaView()
        {
            InitializeComponent();
        }
    }
}
