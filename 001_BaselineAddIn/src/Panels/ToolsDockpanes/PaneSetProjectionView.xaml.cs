/*
 * Lets the user pick a spatial reference in a non-modal CoordSysDialog and writes the result back
 * to the view model when the dialog closes. The click handler opens at most one dialog at a time.
 * The Closing handler copies the result, clears the dialog field and resets the flag, so a later
 * click can open a fresh dialog.
 */
using System.Windows;
using System.Windows.Controls;
using Baseline.Controls.UI;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Mapping;

namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    /// <summary>
    /// Interaction logic for PaneSetProjection.xaml
    /// </summary>
    public partial class PaneSetProjectionView: UserControl
    {
        CoordSysDialog _coordinateSystemDlg;
        /// <summary>
        /// True from Show until Closing fires, so a second click while the dialog is open is
        /// ignored.
        /// </summary>
        bool _isOpen = false;
        public PaneSetProjectionView()
        {
            InitializeComponent();
        }

        private void btnSelectCoordinateSystem_Click(object sender, RoutedEventArgs e)
        {
            if (!_isOpen)
            {
                if (DataContext is PaneSetProjectionViewModel dc)
                {
                    // Seeds the dialog with the view model's current choice, falling back to the
                    // active map's spatial reference, or to Web Mercator when there is no active
                    // view or map.
                    if (dc.SelectedSpatialReference != null)
                        _coordinateSystemDlg = new CoordSysDialog(dc.SelectedSpatialReference);
                    else _coordinateSystemDlg = new CoordSysDialog(MapView.Active?.Map?.SpatialReference ?? SpatialReferences.WebMercator);
                }
                else _coordinateSystemDlg = new CoordSysDialog(MapView.Active?.Map?.SpatialReference ?? SpatialReferences.WebMercator);
                _coordinateSystemDlg.Closing += bld_Closing;
                // Show does not block, so setting the main window as owner keeps the dialog tied
                // to it while the pane stays usable.
                _coordinateSystemDlg.Owner = Application.Current.MainWindow;
                _isOpen = true;
                _coordinateSystemDlg.Show();
            }
        }
        private void bld_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The dialog's SpatialReference is copied on every close, however the dialog was
            // closed.
            if (DataContext is PaneSetProjectionViewModel dc)
                dc.SelectedSpatialReference = _coordinateSystemDlg.SpatialReference;
            _coordinateSystemDlg = null;
            _isOpen = false;
        }
    }
}
