/*
 * Sketch tool that lets the user draw a line on the map and hands the finished geometry to
 * D3LineVertices for 3D vertex labelling. On activation it remembers the current tool and starts
 * that function with the templates path. Through the shared event aggregator it redraws the
 * terrain-jump and breakline layers, shows message boxes, and switches the active tool, going back
 * to the remembered one when an event carries an empty tool name.
 */
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Dialogs;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;

using Baseline.EventAggregator;
using Baseline.EventAggregator.Events;
using Baseline.Logic;
using Baseline.Logic.Functions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;

using System;
using System.Threading.Tasks;

namespace Baseline.AddIn.Toolbar.Tools
{
    /// <summary>
    /// Sketch tool that labels the vertices of a drawn line. It redraws the terrain-jump and
    /// breakline layers on RefreshMapEventArgs, it switches the active tool on
    /// SetActiveToolEventArgs, and it shows the labelling's refusals on MessageboxEvent.
    /// </summary>
    internal class MapTool3DLineLabels : MapTool, ISubscriber<RefreshMapEventArgs>, ISubscriber<SetActiveToolEventArgs>, ISubscriber<MessageboxEvent>
    {
        /// <summary>
        /// Holds the tool to return to; it starts empty and is overwritten on each activation and
        /// on every switch to a named tool.
        /// </summary>
        private string LastTool { get; set; } = string.Empty;

        private D3LineVertices LineVerticesFunction { get; set; }
        /// <summary>
        /// Both layers are looked up by dataset name only in the constructor, may be null as their
        /// type allows, and are not looked up again if the map changes later.
        /// </summary>
        private FeatureLayer? Terrainjumps3dLayer { get; set; }
        private FeatureLayer? Breaklines3dLayer { get; set; }

        public MapTool3DLineLabels()
        {
            IsSketchTool = true;
            SketchType = SketchGeometryType.Line;
            SketchOutputMode = SketchOutputMode.Map;

            LineVerticesFunction = new D3LineVertices();
            Terrainjumps3dLayer = MapHelper.GetLayer<FeatureLayer>(DataProtocol.TerrainJumpsRoutes.DatasetName);
            Breaklines3dLayer = MapHelper.GetLayer<FeatureLayer>(DataProtocol.Breaklines.DatasetName);

            // we want to refresh the view when we add something
            EventAggregator.EventAggregator.Instance.SubsribeEvent(this);
        }

        protected override Task OnToolActivateAsync(bool hasMapViewChanged)
        {
            // Recorded before the base activation runs, so it reflects the framework's current
            // tool at that moment.
            LastTool = FrameworkApplication.CurrentTool;
            LineVerticesFunction.ActivateAsync(LocalSettings.TemplatesPath);
            return base.OnToolActivateAsync(hasMapViewChanged);
        }

        protected override Task<bool> OnSketchCompleteAsync(Geometry geometry)
        {
            // Runs the labelling on a thread-pool task, then the base completion, and reports true
            // once both have finished.
            return Task.Run(async () =>
            {
                LineVerticesFunction.Add3DVerticeLabels(geometry);

                await base.OnSketchCompleteAsync(geometry);

                return true;
            });
        }

        private void Refresh()
        {
            // Invalidate and Redraw are scheduled through QueuedTask; any exception they raise is
            // logged as a warning and not passed on.
            QueuedTask.Run(() =>
            {
                try
                {
                    MapView.Active?.Invalidate(Terrainjumps3dLayer, MapView.Active?.Extent);
                    MapView.Active?.Invalidate(Breaklines3dLayer, MapView.Active?.Extent);
                    MapView.Active?.Redraw(false);
                }
                catch (Exception ex)
                {
                    LogLogic.Instance.Warn("Failed to refresh the view.", ex);
                }
            });
        }

        public void OnEventHandler(RefreshMapEventArgs e)
        {
            Refresh();
        }

        public void OnEventHandler(MessageboxEvent e)
        {
            MessageBox.Show(e.Message);
        }

        public void OnEventHandler(SetActiveToolEventArgs e)
        {
            try
            {
                // An empty name means go back: the tool saved in LastTool is made current again.
                if (string.IsNullOrEmpty(e.ToolName))
                {
                    FrameworkApplication.SetCurrentToolAsync(LastTool);
                }
                else
                {
                    // The current tool is saved before switching, so a later empty-name event can
                    // restore it.
                    LastTool = FrameworkApplication.CurrentTool;
                    FrameworkApplication.SetCurrentToolAsync(e.ToolName);
                }
            }

            catch (Exception e1)
            {
                LogLogic.Instance.Error("The set active tool results in an error", e1);
            }

        }
    }
}
