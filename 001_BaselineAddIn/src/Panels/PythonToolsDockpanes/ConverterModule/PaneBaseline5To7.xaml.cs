/*
 * Code-behind for the WPF user control of the Baseline 5 to 7 conversion pane. The constructor
 * loads the matching XAML and does nothing more, so the pane's content lives in the markup.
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


namespace Baseline.AddIn.Panels.PythonToolsDockpanes.ConverterModule
{
    /// <summary>
    /// Interaction logic for PaneBaseline5To7.xaml
    /// </summary>
    public partial class PaneBaseline5To7View : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Public and parameterless, so the view can be created from markup or a template.
        /// </summary>
        public PaneBaseline5To7View()
        {
            // Loads the XAML and assigns named element fields. Those fields are unusable before
            // this call.
            InitializeComponent();
        }

    }
}
