using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;

namespace Baseline.Controls.Common.Items
{
    /// <summary>
    /// Ribbon button that opens the dock pane of a Python tool. The pane id comes from the tool's
    /// catalogue entry; an id the framework does not know opens nothing.
    /// </summary>
    public class PythonPaneButton : Button
    {
        private readonly string dockPaneId;

        protected PythonPaneButton(string dockPaneId)
        {
            this.dockPaneId = dockPaneId;
        }

        public void ShowPane()
        {
            FrameworkApplication.DockPaneManager.Find(dockPaneId)?.Activate();
        }
    }
}
