/*
 * Code-behind for the WPF user control of the subgrid method pane. When the control is
 * constructed, the paired XAML is loaded, and that markup defines everything the pane shows and
 * binds.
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


using Baseline.Controls.Common;

using log4net;


namespace Baseline.AddIn.Panels.PythonToolsDockpanes.Bas2FMModule
{
    /// <summary>
    /// Interaction logic for PaneApplyingSubgridMethod.xaml
    /// </summary>
    public partial class PaneApplyingSubgridMethodView : UserControl
    {
        /// <summary>
        /// Public and parameterless, so markup and templates can create the view.
        /// </summary>
        public PaneApplyingSubgridMethodView()
        {
            // Builds the element tree from the XAML. Code added here that reads named elements
            // must come after this call.
            InitializeComponent();
        }
    }
}
