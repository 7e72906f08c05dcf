/*
 * Code-behind for the WPF user control of the special elevation model pane. Its single constructor
 * only loads the paired XAML, so the pane's controls and their behaviour are declared in that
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


using System.Security.AccessControl;
using log4net;

using Baseline.Controls.Common;


namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule
{
    /// <summary>
    /// Interaction logic for PaneCreateSpecialElevationModel.xaml
    /// </summary>
    public partial class PaneCreateSpecialElevationModelView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Creating the view does nothing beyond loading the markup below.
        /// </summary>
        public PaneCreateSpecialElevationModelView()
        {
            // Parses the XAML, builds the visual tree and assigns fields for named elements. Those
            // fields cannot be used before this call.
            InitializeComponent();
        }
    }
}
