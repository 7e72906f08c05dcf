using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ArcMap;
using ESRI.ArcGIS.Framework;

namespace Baseline.Jobs.Tests
{
    /// <summary>
    /// The stand the jobs run on: a user folder of the run's own (LOCALAPPDATA under Mono is XDG_DATA_HOME, set before
    /// BaselineSystem first starts), the core started as the extension's Initialize does it (map helper on the host's
    /// application, geoprocessor on that map), and a data directory with an area.
    /// </summary>
    public static class Stand
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "baseline-jobs-tests-" + Guid.NewGuid().ToString("N"));
        private static ArcMapHost _host;

        static Stand()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
        }

        public static ArcMapApplication Application { get { return _host.Application; } }

        public static BaselineSystem Start()
        {
            var system = BaselineSystem.GetInstance();
            if (_host == null)
            {
                _host = new ArcMapHost(new MainWindow());
                system.MapHelper = new MapHelper(_host.Application);
                system.GeoProcessor = new GeoProcessor(system.MapHelper);
            }
            return system;
        }

        /// <summary>A new data directory (named "baseline", as the data-directory rule asks) holding one area.</summary>
        public static string NewArea(string name = "rhine")
        {
            var dataDir = Path.Combine(Root, Guid.NewGuid().ToString("N").Substring(0, 8), "baseline");
            var area = Path.Combine(dataDir, name);
            Directory.CreateDirectory(area);
            return area;
        }

        /// <summary>A new area with a land or sea variant made as the Add command makes it.</summary>
        public static string NewVariant(string name = "v1", bool sea = false)
        {
            var area = NewArea();
            new FunctionAddVariantOrMeasure().Execute(new List<string> { "Variant", sea ? "true" : "false", area, name });
            return Path.Combine(area, name);
        }

        public static string NewFolder(string name)
        {
            var path = Path.Combine(Root, Guid.NewGuid().ToString("N").Substring(0, 8), name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>Rows written straight into the store's text files (tab-separated values, geometry as WKT).</summary>
    public static class Data
    {
        /// <summary>Appends rows to a feature class or table of a variant's geodatabase, e.g. "locations/bridge_routes.fc".</summary>
        public static void Add(string variant, string dataset, params string[] rows)
        {
            var path = Path.Combine(variant, "baseline.gdb", dataset);
            Assert(File.Exists(path), path);
            File.AppendAllText(path, string.Concat(rows.Select(r => r.Replace("|", "\t") + "\n")));
        }

        /// <summary>The rows of a variant's feature class or table, without its two header lines.</summary>
        public static string[] Rows(string variant, string dataset)
        {
            var path = Path.Combine(variant, "baseline.gdb", dataset);
            return File.Exists(path) ? File.ReadAllLines(path).Skip(2).Where(l => l.Length > 0).ToArray() : null;
        }

        /// <summary>A polygon feature class with a Name field in a geodatabase of its own, opened as the catalog dialog opens it.</summary>
        public static string PolygonClass(int srid, params string[] namedPolygons)
        {
            var gdb = Path.Combine(Stand.NewFolder("clipping"), "clipping.gdb");
            Directory.CreateDirectory(gdb);
            var path = Path.Combine(gdb, "clip_polygons.fc");
            var lines = new List<string> { "#FEATURECLASS\tgeometry=Polygon\tsrid=" + srid + "\thasZ=0\tshape=Shape", "OBJECTID:OID\tShape:Geometry\tName:String:50" };
            for (int i = 0; i < namedPolygons.Length; i++)
                lines.Add((i + 1) + "\t" + namedPolygons[i].Replace("|", "\t"));
            File.WriteAllLines(path, lines);
            return path;
        }

        private static void Assert(bool condition, string what)
        {
            if (!condition) throw new InvalidOperationException("Missing: " + what);
        }
    }

    /// <summary>The host's own windows as the tests answer them: the catalog picks a dataset, the coordinate-system picker a code.</summary>
    public sealed class Picker : IDesktopDialogs
    {
        public string Dataset;
        public int? Code;
        public string BrowseDataset(int hWnd, string title, string startingLocation, string filterDescription) { return Dataset; }
        public int? ChooseCoordinateSystem(int hWnd, int initialCode) { return Code; }
        public bool ShowToolDialog(int hWnd, string toolboxPath, string toolName, IList<object> parameters) { return false; }

        /// <summary>Runs a dialog while the host answers with this picker.</summary>
        public object Run(Func<object> execute, Action<Dialog.Rows> fill)
        {
            var before = DesktopDialogs.Host;
            DesktopDialogs.Host = this;
            try { return Dialog.Run(execute, fill); }
            finally { DesktopDialogs.Host = before; }
        }
    }

    /// <summary>The tests share the BaselineSystem singleton and its settings, so they run one after the other.</summary>
    [Xunit.CollectionDefinition("Jobs", DisableParallelization = true)]
    public class JobsCollection { }

    /// <summary>
    /// Fills a dialog the way a user does: once its form is shown, the given action sets the values of its rows, then
    /// OK is clicked; the dialog's own Execute returns what it returns to its command. The newest form shown is the one
    /// filled, so a dialog that a row's button opens is filled by a Dialog.Run inside the other's action.
    /// </summary>
    public static class Dialog
    {
        public static object Run(Func<object> execute, Action<Rows> fill)
        {
            Exception failure = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = System.Windows.Forms.Application.OpenForms.OfType<BaseForm>().LastOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Stop();
                try
                {
                    fill(new Rows(form));
                    Buttons(form).First(b => b.Text == "OK").PerformClick();
                    if (form.Visible && form.DialogResult != DialogResult.OK)
                        throw new InvalidOperationException("The dialog refused its values.");
                }
                catch (Exception ex)
                {
                    failure = ex;
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            try
            {
                var result = execute();
                if (failure != null) throw failure;
                return result;
            }
            finally
            {
                timer.Dispose();
            }
        }

        private static IEnumerable<Button> Buttons(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button) yield return (Button)c;
                foreach (var b in Buttons(c)) yield return b;
            }
        }

        /// <summary>The controls of the given type in a control, at every depth but inside one of the type.</summary>
        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) yield return (T)c;
                else foreach (var inner in All<T>(c)) yield return inner;
            }
        }

        /// <summary>The rows of a dialog, top to bottom.</summary>
        public class Rows
        {
            private readonly List<BaseControl> _rows;
            public Rows(Form form) { _rows = All<BaseControl>(form).ToList(); }

            public BaseControl this[int index] { get { return _rows[index]; } }
            public int Count { get { return _rows.Count; } }

            /// <summary>Types into a row's text box, which a user can't do in a read-only one.</summary>
            public Rows Text(int row, string text)
            {
                var box = All<TextBox>(_rows[row]).First();
                if (box.ReadOnly) throw new InvalidOperationException("Row " + row + " is read-only.");
                box.Text = text;
                return this;
            }
            public Rows Check(int row, bool value) { All<CheckBox>(_rows[row]).First().Checked = value; return this; }
            public Rows Choose(int row, int option) { All<RadioButton>(_rows[row]).ElementAt(option).Checked = true; return this; }
            public Rows Click(int row) { All<Button>(_rows[row]).First().PerformClick(); return this; }
        }
    }
}
