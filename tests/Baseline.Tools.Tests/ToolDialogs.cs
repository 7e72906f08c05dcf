using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Framework;

namespace Baseline.Tools.Tests
{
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
