// Stand-in for ArcGIS Desktop's own dialogs (catalog browser, coordinate-system picker, geoprocessing tool
// dialog), which the ArcObjects stand-in asks the host for. The product's toolboxes are blank placeholders, so
// the tool dialog shows the tool, its toolbox and the parameters it was given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;

namespace ArcMap
{
    public class HostDialogs : IDesktopDialogs
    {
        private static IWin32Window Owner(int hWnd)
        {
            return Control.FromHandle(new IntPtr(hWnd));
        }

        /// <summary>
        /// Offers only files ending in .fc from the file system, whereas the ArcGIS catalog dialog
        /// browses catalog items such as geodatabase feature classes.
        /// </summary>
        public string BrowseDataset(int hWnd, string title, string startingLocation, string filterDescription)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = title;
                dialog.Filter = (filterDescription ?? "Feature classes") + " (*.fc)|*.fc";
                if (!string.IsNullOrEmpty(startingLocation) && Directory.Exists(startingLocation))
                    dialog.InitialDirectory = startingLocation;
                return dialog.ShowDialog(Owner(hWnd)) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        public int? ChooseCoordinateSystem(int hWnd, int initialCode)
        {
            using (var dialog = new Form { Text = "Spatial Reference Properties", ClientSize = new Size(320, 96), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var label = new Label { Text = "Coordinate system (EPSG code):", Left = 8, Top = 12, Width = 200 };
                var code = new NumericUpDown { Left = 210, Top = 10, Width = 100, Minimum = 0, Maximum = 999999, Value = initialCode };
                var ok = new Button { Text = "OK", Left = 152, Top = 60, DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", Left = 236, Top = 60, DialogResult = DialogResult.Cancel };
                dialog.Controls.AddRange(new Control[] { label, code, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog(Owner(hWnd)) != DialogResult.OK || code.Value == 0)
                    return null;
                return (int)code.Value;
            }
        }

        public bool ShowToolDialog(int hWnd, string toolboxPath, string toolName, IList<object> parameters)
        {
            Console.WriteLine("Tool dialog: " + toolName + " (" + toolboxPath + ")");
            using (var dialog = new Form { Text = toolName, ClientSize = new Size(480, 220), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var text = new TextBox { Left = 8, Top = 8, Width = 464, Height = 168, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
                var lines = new List<string> { "Tool: " + toolName, "Toolbox: " + toolboxPath, "Parameters:" };
                for (int i = 0; i < parameters.Count; i++)
                    lines.Add("  " + i + ": " + parameters[i]);
                if (!File.Exists(toolboxPath))
                    lines.Add("(The toolbox is not installed on this machine.)");
                text.Text = string.Join(Environment.NewLine, lines);
                var ok = new Button { Text = "OK", Left = 312, Top = 186, DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", Left = 396, Top = 186, DialogResult = DialogResult.Cancel };
                dialog.Controls.AddRange(new Control[] { text, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                // OK only closes the form and returns true; no tool runs, whereas the ArcGIS
                // geoprocessing tool dialog runs the tool on OK.
                return dialog.ShowDialog(Owner(hWnd)) == DialogResult.OK;
            }
        }
    }
}
