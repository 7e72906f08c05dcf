using ArcGIS.Desktop.Internal.Framework.Controls;

namespace Baseline.Controls.Controls
{
    /// <summary>
    /// A message shown under a running function, with its kind.
    /// </summary>
    public class Message
    {
        public string Text { get; }

        public MessageType Type { get; }

        public Message(string text, MessageType type)
        {
            Text = text;
            Type = type;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
