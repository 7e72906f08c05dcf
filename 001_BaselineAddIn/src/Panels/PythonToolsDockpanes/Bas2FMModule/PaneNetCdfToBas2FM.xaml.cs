/*
 * Code-behind for the WPF user control of the NetCDF to Bas2FM pane. Building an instance loads
 * the paired XAML, and nothing else runs, so inputs, layout and bindings all come from that
 * markup.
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


using log4net;

using Baseline.Controls.Common;
using Baseline.Controls.Controls.ParameterInput;


namespace Baseline.AddIn.Panels.PythonToolsDockpanes.Bas2FMModule
{
    /// <summary>
    /// Interaction logic for PaneNetCdfToBas2FM.xaml
    /// </summary>
    public partial class PaneNetCdfToBas2FMView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// A public parameterless constructor lets XAML and templates create this view.
        /// </summary>
        public PaneNetCdfToBas2FMView()
        {
            // Builds the visual tree from the markup. Any later setup that uses named controls
            // must follow this line.
            InitializeComponent();
        }
    }
}
