/*
 * Builds a ribbon gallery of preparation steps and opens the pane of whichever step is clicked.
 * The constructor fills it once, in a fixed order: a dock pane for creating a variant/measure,
 * fourteen Python scripts from the PreprationScripts module, each shown with a built-in ArcGIS
 * icon, and a dock pane for checking a variant/measure. A click on any item that implements
 * IPaneGalleryItem first posts an empty message to the log and then, if the add-in's pre-open
 * check passes, asks that item to show its pane.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Controls.Common.Items;
using Baseline.Logic;
using Baseline.Logic.Constants;
using Baseline.Logic.Extensions;
using Baseline.Logic.Constants.Python;
using Python = Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Toolbar.Preparation
{
    internal class InlineGalleryPreparation : Gallery
    {
        /// <summary>
        /// Set on the first Initialize call, so any later call returns at once instead of adding
        /// every item a second time.
        /// </summary>
        private bool _isInitialized = false;

        public InlineGalleryPreparation()
        {
            Initialize();
        }

        /// <summary>
        /// Constructs the ribbon gallery from private items
        /// </summary>
        private void Initialize()
        {
            if (_isInitialized)
                return;
            _isInitialized = true;

            // Items appear in the gallery in the order they are added; the two dock-pane entries
            // carry their own caption and pane ID, while each Python entry passes the registry's
            // tool object, an icon URI and two empty strings.
            Add(new DockPaneGalleryItem("00. Create variant/measure", "Baseline_AddIn_Panels_PaneAddVariantMeasure", "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/MapAdd32.png", "Create a new variant/measure", ""));

            // Each PythonTools.Instance.Get call runs here, at construction time, looking a tool
            // up by module and script name.
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "routes2lines"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/ProcessRoutes32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "pointsonline"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/GPLocateFeatureAlongRoutes32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "pointsonbridge"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/RasterOrthoAddPoint32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "getcrest"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/ElevationAbsoluteHeight32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "gettoe"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/ElevationGround32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "breaklineInsidePolygon"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/WaterbodyMask32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "lines2routes"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/NewProcessRoutesPreference32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "numberroutes"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/NumberFeatures32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "restructurepoints"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/ModelBuilderGridSize32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "createbounds"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/LasContour32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "updatekenmerk"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/DataReviewerUpdateResults32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "cleandatabase"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/GeodatabaseNew32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "createlists"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/SavedVariableListAdd32.png", "", ""));
            Add(new PythonGalleryItem(PythonTools.Instance.Get(PythonModule.PreprationScripts, "createlanduse"), "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/CreateThiessenPolygons32.png", "", ""));

            // Added last, so the check step closes the list after all the preparation scripts.
            Add(new DockPaneGalleryItem("13. Check variant/measure", "Baseline_AddIn_Panels_PaneCheckVariantMeasure", "pack://application:,,,/ArcGIS.Desktop.Resources;component/Images/DataReviewerExecuteBatchChecksActivMap32.png", "Check a variant/measure", ""));
        }

        /// <summary>
        /// Items that do not implement IPaneGalleryItem are ignored, so clicking them has no
        /// effect.
        /// </summary>
        protected override void OnClick(GalleryItem item)
        {
            if (item is Controls.Common.Interfaces.IPaneGalleryItem paneItem)
            {
                // Posted before the check, so it is written even when the check fails and no pane
                // is shown.
                LogLogic.Instance.Message(string.Empty, ArcGIS.Desktop.Internal.Framework.Controls.MessageType.Transparent);

                if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                    paneItem.ShowPane();
            }
        }
    }
}
