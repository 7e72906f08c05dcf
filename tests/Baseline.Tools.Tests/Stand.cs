using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ArcMap;
using ESRI.ArcGIS.Framework;

namespace Baseline.Tools.Tests
{
    /// <summary>
    /// The stand the jobs run on: a user folder of the run's own (LOCALAPPDATA under Mono is XDG_DATA_HOME, set before
    /// BaselineSystem first starts), the core started as the extension's Initialize does it, and folders of the run.
    /// </summary>
    public static class Stand
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "baseline-tools-tests-" + Guid.NewGuid().ToString("N"));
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

        /// <summary>A new area (in a data directory named "baseline") with a land or sea variant made as the Add command makes it.</summary>
        public static string NewVariant(string name = "v1", bool sea = false)
        {
            var area = Path.Combine(Root, Guid.NewGuid().ToString("N").Substring(0, 8), "baseline", "rhine");
            Directory.CreateDirectory(area);
            new FunctionAddVariantOrMeasure().Execute(new List<string> { "Variant", sea ? "true" : "false", area, name });
            return Path.Combine(area, name);
        }
    }

    /// <summary>The host's tool dialog as the tests answer it: it notes each tool opened and runs none.</summary>
    public sealed class ToolDialogs : IDesktopDialogs, IDisposable
    {
        private readonly IDesktopDialogs _before;
        public readonly List<Tuple<string, string, IList<object>>> Opened = new List<Tuple<string, string, IList<object>>>();

        public ToolDialogs()
        {
            _before = DesktopDialogs.Host;
            DesktopDialogs.Host = this;
        }

        public string BrowseDataset(int hWnd, string title, string startingLocation, string filterDescription) { return null; }
        public int? ChooseCoordinateSystem(int hWnd, int initialCode) { return null; }

        public bool ShowToolDialog(int hWnd, string toolboxPath, string toolName, IList<object> parameters)
        {
            Opened.Add(Tuple.Create(toolboxPath, toolName, parameters));
            return false;
        }

        public void Dispose() { DesktopDialogs.Host = _before; }
    }

    /// <summary>The tests share the BaselineSystem singleton and its settings, so they run one after the other.</summary>
    [Xunit.CollectionDefinition("Tools", DisableParallelization = true)]
    public class ToolsCollection { }
}
