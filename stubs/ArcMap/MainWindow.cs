// Stand-in for the ArcMap main window: the registered toolbars with their menus, a map area whose mouse events go
// to the current tool, a status bar, and the Customize menu (Extensions dialog, registered commands).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;

namespace ArcMap
{
    public class MainWindow : Form
    {
        private readonly MenuStrip _menu = new MenuStrip();
        private readonly Panel _map = new Panel();
        private readonly ToolStripStatusLabel _status = new ToolStripStatusLabel();
        private readonly List<CommandItem> _commandItems = new List<CommandItem>();
        private readonly Timer _enabledPoll = new Timer();
        private CommandItem _currentTool;

        public MainWindow()
        {
            Text = "ArcMap";
            ClientSize = new Size(1000, 700);
            _map.Dock = DockStyle.Fill;
            _map.BackColor = Color.White;
            // The shift argument is always 0 here, so modifier keys never reach the tool, and key
            // presses and double clicks are not passed on; ArcMap sends the shift state and also
            // calls the tool's key and double-click handlers.
            _map.MouseDown += (s, e) => ToolMouse(e, (t, b, x, y) => t.OnMouseDown(b, 0, x, y));
            _map.MouseMove += (s, e) => ToolMouse(e, (t, b, x, y) => t.OnMouseMove(b, 0, x, y));
            _map.MouseUp += (s, e) => ToolMouse(e, (t, b, x, y) => t.OnMouseUp(b, 0, x, y));
            var statusStrip = new StatusStrip();
            statusStrip.Items.Add(_status);
            Controls.Add(_map);
            Controls.Add(statusStrip);
            Controls.Add(_menu);
            MainMenuStrip = _menu;
            _enabledPoll.Interval = 500;
            _enabledPoll.Tick += (s, e) => UpdateEnabled();
        }

        public ArcMapHost Host { get; set; }

        public CommandItem CurrentTool
        {
            get { return _currentTool; }
            set
            {
                // The tool being replaced gets no Deactivate call, whereas ArcMap calls
                // ITool.Deactivate first and keeps that tool current when it returns false.
                if (_currentTool != null && _currentTool.Item is ToolStripButton)
                    ((ToolStripButton)_currentTool.Item).Checked = false;
                _currentTool = value;
                var tool = value == null ? null : value.Command as ITool;
                // Only a tool whose Cursor is a WinForms Cursor object changes the pointer;
                // ArcObjects declares ITool.Cursor as a cursor handle, which ArcMap shows over the
                // map.
                _map.Cursor = tool != null && tool.Cursor is Cursor ? (Cursor)tool.Cursor : Cursors.Default;
                if (value != null && value.Item is ToolStripButton)
                    ((ToolStripButton)value.Item).Checked = true;
            }
        }

        public void ShowStatus(string message)
        {
            _status.Text = message;
        }

        /// <summary>Builds the menu bar and one tool strip per registered toolbar.</summary>
        public void BuildCommandBars(IList<BaseToolbar> toolbars)
        {
            var customize = new ToolStripMenuItem("&Customize");
            customize.DropDownItems.Add("&Extensions...", null, (s, e) => ShowExtensionsDialog());
            customize.DropDownItems.Add("&Commands...", null, (s, e) => ShowCommandsDialog());
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            _menu.Items.Add(file);
            _menu.Items.Add(customize);

            foreach (BaseToolbar toolbar in toolbars)
            {
                var strip = new ToolStrip();
                strip.Items.Add(new ToolStripLabel(toolbar.Caption) { Font = new Font(Font, FontStyle.Bold) });
                foreach (CommandBarItem entry in toolbar.Items)
                {
                    if (entry.BeginGroup)
                        strip.Items.Add(new ToolStripSeparator());
                    strip.Items.Add(CreateToolStripItem(entry.ProgId, true));
                }
                Controls.Add(strip);
                strip.BringToFront();
                _map.BringToFront();
            }
            _menu.SendToBack();
            UpdateEnabled();
            _enabledPoll.Start();
        }

        private ToolStripItem CreateToolStripItem(string progId, bool onToolbar)
        {
            object item;
            try
            {
                item = Host.CreateItem(progId);
            }
            catch (Exception exception)
            {
                return new ToolStripLabel(progId + ": " + exception.Message) { Enabled = false };
            }

            var menu = item as BaseMenu;
            if (menu != null)
            {
                ToolStripDropDownItem menuItem = onToolbar ? (ToolStripDropDownItem)new ToolStripDropDownButton(menu.Caption) : new ToolStripMenuItem(menu.Caption);
                foreach (CommandBarItem entry in menu.Items)
                {
                    if (entry.BeginGroup)
                        menuItem.DropDownItems.Add(new ToolStripSeparator());
                    menuItem.DropDownItems.Add(CreateToolStripItem(entry.ProgId, false));
                }
                menuItem.DropDownOpening += (s, e) => UpdateEnabled();
                return menuItem;
            }

            var command = (ICommand)item;
            ToolStripItem stripItem = onToolbar ? (ToolStripItem)new ToolStripButton() : new ToolStripMenuItem();
            if (onToolbar)
                stripItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            var commandItem = new CommandItem(command, stripItem);
            stripItem.Click += (s, e) => Click(commandItem);
            _commandItems.Add(commandItem);
            return stripItem;
        }

        /// <summary>Clicks a command; a tool then becomes the current tool.</summary>
        public void Click(CommandItem commandItem)
        {
            if (!commandItem.Command.Enabled)
                return;
            commandItem.Command.OnClick();
            if (commandItem.Command is ITool)
                CurrentTool = commandItem;
        }

        private void UpdateEnabled()
        {
            foreach (CommandItem item in _commandItems)
                item.UpdateEnabled();
        }

        private void ToolMouse(MouseEventArgs e, Action<ITool, int, int, int> send)
        {
            var tool = _currentTool == null ? null : _currentTool.Command as ITool;
            if (tool == null)
                return;
            int button = e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : e.Button == MouseButtons.Middle ? 4 : 0;
            send(tool, button, e.X, e.Y);
        }

        /// <summary>The Extensions dialog: a check box per extension; a change sets its state, a refusal is shown.</summary>
        private void ShowExtensionsDialog()
        {
            using (var dialog = new Form { Text = "Extensions", ClientSize = new Size(420, 260), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var list = new CheckedListBox { Left = 8, Top = 8, Width = 404, Height = 140, CheckOnClick = true };
                var description = new Label { Left = 8, Top = 154, Width = 404, Height = 60 };
                var close = new Button { Text = "Close", Left = 336, Top = 224, DialogResult = DialogResult.OK };
                foreach (IExtension extension in Host.Application.Extensions)
                {
                    var config = extension as IExtensionConfig;
                    list.Items.Add(config != null ? config.ProductName : extension.Name, config != null && config.State == esriExtensionState.esriESEnabled);
                }
                list.SelectedIndexChanged += (s, e) =>
                {
                    var config = list.SelectedIndex < 0 ? null : Host.Application.Extensions[list.SelectedIndex] as IExtensionConfig;
                    description.Text = config == null ? "" : config.Description;
                };
                list.ItemCheck += (s, e) =>
                {
                    string refusal = Host.SetExtensionState(Host.Application.Extensions[e.Index],
                        e.NewValue == CheckState.Checked ? esriExtensionState.esriESEnabled : esriExtensionState.esriESDisabled);
                    if (refusal != null)
                    {
                        e.NewValue = e.CurrentValue;
                        MessageBox.Show(dialog, refusal, "Extensions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                };
                dialog.Controls.AddRange(new Control[] { list, description, close });
                dialog.AcceptButton = close;
                dialog.ShowDialog(this);
            }
            UpdateEnabled();
        }

        /// <summary>The registered commands by category; the chosen one is created and clicked.</summary>
        private void ShowCommandsDialog()
        {
            using (var dialog = new Form { Text = "Commands", ClientSize = new Size(520, 400), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var list = new ListBox { Left = 8, Top = 8, Width = 504, Height = 350 };
                var run = new Button { Text = "Run", Left = 436, Top = 366, DialogResult = DialogResult.OK };
                foreach (Type type in Host.RegisteredCommands())
                    list.Items.Add(((System.Runtime.InteropServices.ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(System.Runtime.InteropServices.ProgIdAttribute))).Value);
                dialog.Controls.AddRange(new Control[] { list, run });
                if (dialog.ShowDialog(this) == DialogResult.OK && list.SelectedItem != null)
                    RunCommand((string)list.SelectedItem);
            }
        }

        /// <summary>Creates a registered command by its ProgID and clicks it, or says why it cannot.</summary>
        public void RunCommand(string progId)
        {
            try
            {
                var command = Host.CreateItem(progId) as ICommand;
                if (command == null)
                    throw new ArgumentException(progId + " is not a command");
                if (!command.Enabled)
                {
                    MessageBox.Show(this, command.Caption + " is not enabled.", Text);
                    return;
                }
                Click(new CommandItem(command, new ToolStripMenuItem()));
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
