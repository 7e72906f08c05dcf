/*
 * Code-behind for the WPF user control of the D-Flow to FM pane. Its constructor loads the paired
 * XAML, which holds the full layout and bindings.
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



namespace Baseline.AddIn.Panels.PythonToolsDockpanes.Bas2FMModule
{
    /// <summary>
    /// Interaction logic for PaneDFlowToFM.xaml
    /// </summary>
    public partial class PaneDFlowToFMView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Creating the view only loads the markup.
        /// </summary>
        public PaneDFlowToFMView()
        {
            // Loads the XAML and connects named elements. They stay unassigned until this returns.
            InitializeComponent();
        }
    }
}
