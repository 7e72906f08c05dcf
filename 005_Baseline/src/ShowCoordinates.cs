/*
 * Shows a coordinate table in a read-only grid, preselects a given row on load, and raises
 * NewCoordinateChosen with a clicked row's first three column values. The constructor only stores
 * the table and row index for Load.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Baseline
{
    public partial class ShowCoordinates : Form
    {
        private DataTable _dataTable;
        private int _indexClosest;
        public delegate void SendCoordinates(double x, double y, double z);
        public event SendCoordinates NewCoordinateChosen;

        public ShowCoordinates(DataTable dataTable, int indexClosest)
        {
            InitializeComponent();
            _dataTable = dataTable;
            _indexClosest = indexClosest;
        }

        private void DataGridViewCoordinates_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks report RowIndex -1, so they are ignored.
            if (e.RowIndex < 0)
                return;
            var rowView = DataGridViewCoordinates.Rows[e.RowIndex].DataBoundItem as DataRowView;
            // The bound DataRowView maps a sorted grid row to its DataRow, and the table index is
            // the fallback.
            DataRow dataRow = rowView != null ? rowView.Row : _dataTable.Rows[e.RowIndex];
            // Each unboxing cast needs the column to hold double values.
            var z = (double)dataRow[0];
            var x = (double)dataRow[1];
            var y = (double)dataRow[2];
            // Column 0 is the first handler argument, column 1 the second and column 2 the third.
            NewCoordinateChosen?.Invoke(z, x, y);
        }

        private void ShowCoordinates_Load(object sender, EventArgs e)
        {
            DataGridViewCoordinates.DataSource = _dataTable;
            DataGridViewCoordinates.Columns[0].DefaultCellStyle.Format = "#0.000";
            DataGridViewCoordinates.Columns[1].DefaultCellStyle.Format = "#0.000";
            DataGridViewCoordinates.Columns[2].DefaultCellStyle.Format = "#0.000";
            // _indexClosest must lie within the grid's row count.
            DataGridViewCoordinates.Rows[_indexClosest].Selected = true;
        }
    }
}
