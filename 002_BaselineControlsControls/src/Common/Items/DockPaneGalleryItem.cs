/*
 * ShowPane looks up the pane id given at construction in the framework's dock pane manager and
 * activates the pane it finds.
 */
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using Baseline.Controls.Common.Interfaces;

namespace Baseline.Controls.Common.Items
{
    /// <summary>
    /// Gallery item that opens a fixed dock pane.
    /// </summary>
    public class DockPaneGalleryItem : GalleryItem, IPaneGalleryItem
    {
        private readonly string dockPaneId;

        public DockPaneGalleryItem(string caption, string dockPaneId, string iconPackUri, string tooltip, string group)
            : base(caption, iconPackUri, tooltip, group)
        {
            this.dockPaneId = dockPaneId;
        }

        public void ShowPane()
        {
            // An id the manager does not know yields null, and the call then does nothing.
            FrameworkApplication.DockPaneManager.Find(dockPaneId)?.Activate();
        }
    }
}
