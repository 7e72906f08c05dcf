using System.Reflection;

namespace Baseline.EventAggregator
{
    /// <summary>Implemented by a subscriber for each event type it handles.</summary>
    public interface ISubscriber<in T>
    {
        void OnEventHandler(T e);
    }

    /// <summary>
    /// Passes published events to the subscribers that implement ISubscriber of the event's type.
    /// Subscribers are held weakly, so a subscriber that is gone no longer receives events. Handlers
    /// run on the publishing thread; a handler that touches the UI dispatches itself.
    /// </summary>
    public class EventAggregator
    {
        public static EventAggregator Instance { get; } = new();

        private readonly List<WeakReference<object>> _subscribers = new();

        /// <summary>Registers the subscriber once for every ISubscriber&lt;T&gt; it implements.</summary>
        public void SubsribeEvent(object subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(r => !r.TryGetTarget(out var target) || ReferenceEquals(target, subscriber));
                _subscribers.Add(new WeakReference<object>(subscriber));
            }
        }

        public void PublishEvent<T>(T e)
        {
            List<ISubscriber<T>> handlers;
            lock (_subscribers)
            {
                _subscribers.RemoveAll(r => !r.TryGetTarget(out _));
                handlers = _subscribers.Select(r => r.TryGetTarget(out var target) ? target : null).OfType<ISubscriber<T>>().ToList();
            }

            foreach (var handler in handlers)
            {
                handler.OnEventHandler(e);
            }
        }
    }
}
