/*
 * View model for a dock pane that reprojects using the spatial reference picked by the user.
 * RunAsync does all its work on the ArcGIS Pro worker thread and writes to the shared application
 * log. It refuses a missing selection, delegates the projection itself to ProjectLogic.Project,
 * and turns any exception into a logged false result.
 */
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Controls.Controls.Items;
using Baseline.Logic;
using Baseline.Logic.Extensions;
using Baseline.Logic.Logic;
using log4net;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    internal class PaneSetProjectionViewModel : BaselineToolViewModel, IRunFunction
    {
        private const string _dockPaneID = "Baseline_AddIn_Panels_PaneSetProjection";

        private SpatialReference selectedSpatialReference = null;
        /// <summary>
        /// Starts empty; RunAsync reads only SelectedSpatialReference, not this collection.
        /// </summary>
        public ObservableCollection<SpatialReferenceComboItem> SpatialReferences { get; set; } = new ObservableCollection<SpatialReferenceComboItem>();

        protected PaneSetProjectionViewModel()
        {
            Heading = "Set projection";
            HelpId = "H4_2_3";
        }

        internal static void Show()
        {
            var pane = FrameworkApplication.DockPaneManager.Find(_dockPaneID);
            if (pane == null)
            {
                return;
            }

            pane.Activate();
        }

        public SpatialReference SelectedSpatialReference
        {
            get
            {
                return selectedSpatialReference;
            }
            set
            {
                SetProperty(ref selectedSpatialReference, value);
            }
        }

        public Task<ILog> GetLogAsync()
        {
            return Task.FromResult(LogLogic.Instance);
        }

        public Task<bool> RunAsync(ILog log)
        {
            return QueuedTask.Run(() =>
            {
                // The null-conditional lets the start entry be written even when nothing is
                // selected, before the check below rejects it.
                log.Start("SetProjection", SelectedSpatialReference?.Name);

                try
                {
                    if (SelectedSpatialReference == null)
                    {
                        log.Error("No spatial reference set.");
                        return false;
                    }

                    // The result of ProjectLogic.Project is returned unchanged as the run's
                    // outcome.
                    return ProjectLogic.Project(log, SelectedSpatialReference);
                }
                catch (Exception e)
                {
                    log.Message("Failed to execute projection, see log for more information", ArcGIS.Desktop.Internal.Framework.Controls.MessageType.Error);
                    log.Error(e);
                    return false;
                }
            });
        }
    }
}
