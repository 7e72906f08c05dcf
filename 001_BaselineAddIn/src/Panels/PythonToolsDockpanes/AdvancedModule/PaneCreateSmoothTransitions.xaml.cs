/*
 * Code-behind for the WPF user control of the smooth transitions pane. The constructor only loads
 * the matching XAML, so all visible structure and data binding are defined in the markup.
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
    /// Interaction logic for PaneCreateSmoothTransitions.xaml
    /// </summary>
    public partial class PaneCreateSmoothTransitionsView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Public and parameterless, so XAML and templates can create this view.
        /// </summary>
        public PaneCreateSmoothTransitionsView()
        {
            // Loads and connects the markup. Any setup added to this constructor that uses named
            // elements must follow this line.
            InitializeComponent();
        }
    }
}
