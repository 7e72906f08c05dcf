// Stand-in for an ArcMap command item: a command or tool placed on a toolbar or menu, shown enabled or not from
// its Enabled property, clicked through OnClick.
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.SystemUI;

namespace ArcMap
{
    public class CommandItem : ICommandItem
    {
        public CommandItem(ICommand command, ToolStripItem item)
        {
            Command = command;
            Item = item;
            Item.Text = command.Caption;
            Item.ToolTipText = command.Tooltip;
            Item.Image = command.Bitmap;
        }

        public ICommand Command { get; private set; }
        public ToolStripItem Item { get; private set; }
        public string Name { get { return Command.Name; } }

        public void UpdateEnabled()
        {
            Item.Enabled = Command.Enabled;
        }
    }
}
