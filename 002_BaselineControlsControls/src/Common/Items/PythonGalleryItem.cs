using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using Baseline.Controls.Common.Interfaces;
using Baseline.Logic.PythonTools;

namespace Baseline.Controls.Common.Items
{
    /// <summary>
    /// Gallery item for a Python tool: its caption is the tool's name and it opens the tool's dock
    /// pane.
    /// </summary>
    public class PythonGalleryItem : GalleryItem, IPaneGalleryItem
    {
        private readonly PythonTool tool;

        public PythonGalleryItem(PythonTool tool, string iconPackUri, string tooltip, string group)
            : base(tool.Name, iconPackUri, tooltip, group)
        {
            this.tool = tool;
        }

        public void ShowPane()
        {
            FrameworkApplication.DockPaneManager.Find(tool.Dockpane)?.Activate();
        }
    }
}
