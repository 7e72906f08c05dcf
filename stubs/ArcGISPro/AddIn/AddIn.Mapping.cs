// Stand-in for the ArcGIS Pro SDK mapping parts that the add-in (Baseline.AddIn) calls: the sketch map tool,
// the map view's overlay, refresh and contents-selection members, and the layer-removed and active-view events.
using System.Windows;
using ArcGIS.Core.Geometry;

namespace ArcGIS.Desktop.Mapping
{
    public enum SketchGeometryType { Line }

    public enum SketchOutputMode { Map }

    public partial class MapTool : Framework.Contracts.PropertyChangedBase
    {
        protected bool IsSketchTool { get; set; }
        protected SketchGeometryType SketchType { get; set; }
        protected SketchOutputMode SketchOutputMode { get; set; }

        protected internal virtual Task OnToolActivateAsync(bool hasMapViewChanged) => Task.CompletedTask;

        protected internal virtual Task<bool> OnSketchCompleteAsync(Geometry geometry) => Task.FromResult(false);
    }

    public partial class MapView
    {
        private readonly List<IMapViewOverlayControl> _overlays = new();

        /// <summary>
        /// Extent is always null in this stub, while ArcGIS Pro gives the view's current extent.
        /// </summary>
        public Envelope? Extent => null;

        public IReadOnlyList<IMapViewOverlayControl> OverlayControls => _overlays;

        public void AddOverlayControl(IMapViewOverlayControl control) => _overlays.Add(control);

        public void RemoveOverlayControl(IMapViewOverlayControl control) => _overlays.Remove(control);

        /// <summary>
        /// Invalidate, Redraw, ClearTOCSelection and SelectElevationSourceLayers do nothing here,
        /// while Pro repaints the view or changes the contents selection.
        /// </summary>
        public void Invalidate(Layer? layer, Envelope? extent) { }

        public void Redraw(bool clearCache) { }

        public void ClearTOCSelection() { }

        public void SelectElevationSourceLayers(IEnumerable<Layer> layers) { }
    }
}

namespace ArcGIS.Desktop.Mapping.Events
{
    public class LayerEventsArgs : EventArgs
    {
        public IReadOnlyList<Layer> Layers { get; init; } = Array.Empty<Layer>();
    }

    public class ActiveMapViewChangedEventArgs : EventArgs { }

    /// <summary>Pro's event classes: subscribers are kept and called when the host publishes.</summary>
    public static class LayersRemovedEvent
    {
        private static readonly List<Action<LayerEventsArgs>> Subscribers = new();

        /// <summary>
        /// keepSubscriberAlive is ignored here and every action is held strongly; Pro holds a weak
        /// reference unless it is true.
        /// </summary>
        public static object Subscribe(Action<LayerEventsArgs> action, bool keepSubscriberAlive = false)
        {
            lock (Subscribers) Subscribers.Add(action);
            return action;
        }

        public static void Publish(LayerEventsArgs args)
        {
            Action<LayerEventsArgs>[] subscribers;
            lock (Subscribers) subscribers = Subscribers.ToArray();
            foreach (var subscriber in subscribers) subscriber(args);
        }
    }

    public static class ActiveMapViewChangedEvent
    {
        private static readonly List<Action<ActiveMapViewChangedEventArgs>> Subscribers = new();

        public static object Subscribe(Action<ActiveMapViewChangedEventArgs> action, bool keepSubscriberAlive = false)
        {
            lock (Subscribers) Subscribers.Add(action);
            return action;
        }

        public static void Publish(ActiveMapViewChangedEventArgs args)
        {
            Action<ActiveMapViewChangedEventArgs>[] subscribers;
            lock (Subscribers) subscribers = Subscribers.ToArray();
            foreach (var subscriber in subscribers) subscriber(args);
        }
    }
}
