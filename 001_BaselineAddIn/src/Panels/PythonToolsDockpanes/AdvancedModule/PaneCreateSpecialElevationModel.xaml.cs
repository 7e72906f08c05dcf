using System.Windows;
using System.Windows.Controls;

using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Core.Data.PluginDatastore;
using ArcGIS.Desktop.Core;
using ArcGIS.Desktop.Catalog;
using ArcGIS.Desktop.Catalog.Controls;
using ArcGIS.Desktop.Editing;
using ArcGIS.Desktop.Editing.Templates;
using ArcGIS.Desktop.Extensions;
using ArcGIS.Desktop.Layouts;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Mapping.Controls;
using ArcGIS.Desktop.Internal.Mapping;
using ArcGIS.Desktop.Internal.TimeSlider;
using ArcGIS.Desktop.Metadata;
using ArcGIS.Desktop.Metadata.Controls;
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Mapping.LabelEngine;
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
        /// Public and parameterless so WPF and the designer can create the view. x:Class in the
        /// XAML names this exact type.
        /// </summary>
        public PaneCreateSpecialElevationModelView()
        {
            // Loads the markup, which declares no child elements. Any element later given an
            // x:Name is usable only after this call.
            InitializeComponent();
        }
    }
}
