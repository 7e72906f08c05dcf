/*
 * Code-behind for the WPF user control of the update characteristics pane. Constructing it loads
 * the paired XAML, which supplies all of its layout and data binding.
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


namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule
{
    /// <summary>
    /// Interaction logic for PaneUpdateCharacteristics.xaml
    /// </summary>
    public partial class PaneUpdateCharacteristicsView : UserControl
    {
        /// <summary>
        /// Creating the view adds nothing beyond loading the markup.
        /// </summary>
        public PaneUpdateCharacteristicsView() 
        {
            // Parses the XAML into the element tree. Setup that uses named elements must come
            // after it.
            InitializeComponent();
        }
    }
}
