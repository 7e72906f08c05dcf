/*
 * Code-behind for the WPF user control of the elevation raster pane. Its only code loads the
 * paired XAML when an instance is built, so the layout and any bindings come from that markup.
 */
using System.Windows;
using System.Windows.Controls;

using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Core;
using ArcGIS.Desktop.Catalog;
using ArcGIS.Desktop.Editing;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Mapping.Controls;
using ArcGIS.Desktop.Internal.Mapping;
using ArcGIS.Core.Data;
using Microsoft.Win32;



namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    /// <summary>
    /// Interaction logic for PaneCreateElevationRaster.xaml
    /// </summary>
    public partial class PaneCreateElevationRasterView : System.Windows.Controls.UserControl
    {
        public PaneCreateElevationRasterView()
        {
            // Builds the element tree from the XAML. Named elements stay unassigned until this
            // call returns, so it has to come before any code that touches them.
            InitializeComponent();
        }
    }
}
