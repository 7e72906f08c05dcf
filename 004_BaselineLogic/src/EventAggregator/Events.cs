using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Internal.Framework.Controls;

namespace Baseline.EventAggregator.Events
{
    /// <summary>A message for the message list of the running function, or a request to clear it.</summary>
    public class MessageEventArgs
    {
        public MessageEventArgs(string message, MessageType messageType)
        {
            Message = message;
            MessageType = messageType;
        }

        public MessageEventArgs(bool clear)
        {
            Clear = clear;
        }

        public string Message { get; } = string.Empty;
        public MessageType MessageType { get; } = MessageType.Info;
        public bool Clear { get; }
        /// <summary>The log the message was written to.</summary>
        public string? LogPath { get; set; }
    }

    /// <summary>Asks the map tool to redraw the given extent.</summary>
    public class RefreshMapEventArgs
    {
        public RefreshMapEventArgs(Geometry geometry) { Geometry = geometry; }
        public Geometry Geometry { get; }
    }

    /// <summary>Asks for the given tool to be made current; an empty name goes back to the last tool.</summary>
    public class SetActiveToolEventArgs
    {
        public SetActiveToolEventArgs(string toolName) { ToolName = toolName; }
        public string ToolName { get; }
    }

    /// <summary>A message to show to the user in a message box.</summary>
    public class MessageboxEvent
    {
        public MessageboxEvent(string message) { Message = message; }
        public string Message { get; }
    }
}

// Event namespaces the add-in's batch panes import; they hold no events yet.
namespace Baseline.EventAggregator.Events.BatchEvents
{
    public static class BatchEventsNamespace { }
}

namespace Baseline.EventAggregator.Events.EnforcementEvents
{
    public static class EnforcementEventsNamespace { }
}
