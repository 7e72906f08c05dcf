/*
 * Builds modal dialogs at run time. A caller creates a BaseForm with a title, a ButtonBarContents
 * choice and a help destination, then calls the Add...Control methods. Each of those goes through
 * AddCustomControl, so every row is both laid out and remembered for validation. OnLoad sizes the
 * window to the rows once, at first show, so rows added after that do not change its height. OK
 * runs ValidateRows over the remembered rows in adding order and closes the dialog only when all
 * of them pass; Cancel closes it without any validation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>Which of the buttons OK, Cancel and Help a BaseForm shows.</summary>
    public class ButtonBarContents
    {
        /// <summary>
        /// Each flag is stored as given; the setters are private and nothing else in the class
        /// assigns them, so the choice is fixed once constructed.
        /// </summary>
        public ButtonBarContents(bool ok, bool cancel, bool help)
        {
            Ok = ok;
            Cancel = cancel;
            Help = help;
        }

        public bool Ok { get; private set; }
        public bool Cancel { get; private set; }
        public bool Help { get; private set; }
    }

    /// <summary>
    /// Dialog built at run time: the Add...Control methods stack rows from top to bottom, OK
    /// closes it only when every row validates, Help opens the help PDF at the dialog's named
    /// destination.
    /// </summary>
    public partial class BaseForm : Form
    {
        /// <summary>
        /// Top-down panel holding the rows; it does not wrap, so rows stay in one column, and it
        /// scrolls when OnLoad caps the height.
        /// </summary>
        private readonly FlowLayoutPanel rows;
        /// <summary>
        /// Buttons flow right to left, so the first one added sits at the right edge.
        /// </summary>
        private readonly FlowLayoutPanel buttonBar;
        /// <summary>
        /// The rows in adding order; ValidateRows and OnLoad walk this list rather than
        /// rows.Controls.
        /// </summary>
        private readonly List<BaseControl> controls = new List<BaseControl>();
        /// <summary>
        /// Named destination in the help PDF, handed to PdfHelp when Help is clicked.
        /// </summary>
        private readonly string helpNamedDestination;

        public BaseForm(string title, ButtonBarContents buttons, string helpNamedDestination)
        {
            this.helpNamedDestination = helpNamedDestination;

            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;

            rows = new FlowLayoutPanel();
            rows.FlowDirection = FlowDirection.TopDown;
            rows.WrapContents = false;
            rows.AutoScroll = true;
            rows.Dock = DockStyle.Fill;
            rows.Padding = new Padding(4);

            buttonBar = new FlowLayoutPanel();
            buttonBar.FlowDirection = FlowDirection.RightToLeft;
            buttonBar.Dock = DockStyle.Bottom;
            buttonBar.Height = 36;
            buttonBar.Padding = new Padding(4);

            // Help is added first, then Cancel, then OK; with the right-to-left bar this shows OK,
            // Cancel, Help from left to right.
            if (buttons.Help)
            {
                Button help = NewButton("Help");
                help.Click += OnHelpClick;
            }
            if (buttons.Cancel)
            {
                Button cancel = NewButton("Cancel");
                // Cancel closes the dialog through its DialogResult with no validation; as
                // CancelButton it also answers the Escape key.
                cancel.DialogResult = DialogResult.Cancel;
                CancelButton = cancel;
            }
            if (buttons.Ok)
            {
                Button ok = NewButton("OK");
                // OK has no DialogResult of its own, so clicking it does not close the form;
                // OnOkClick sets the result only after validation. As AcceptButton it also answers
                // Enter.
                ok.Click += OnOkClick;
                AcceptButton = ok;
            }

            // The filled panel must be added before the bottom bar: WinForms docks controls from
            // the back of the z-order first, so the bar takes its strip at the bottom and rows
            // fills what is left.
            Controls.Add(rows);
            Controls.Add(buttonBar);
            // A first size only: the height is the bar plus 16, so 36 + 16 = 52. OnLoad replaces
            // it once the rows are known.
            ClientSize = new Size(BaseControl.ControlWidth + 32, buttonBar.Height + 16);
        }

        /// <summary>
        /// Creates an 80-pixel button and puts it straight into the bar, so the order of calls
        /// fixes the order of the buttons.
        /// </summary>
        private Button NewButton(string text)
        {
            Button button = new Button();
            button.Text = text;
            button.Width = 80;
            buttonBar.Controls.Add(button);
            return button;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            string errorMessage;
            // On failure the dialog stays open with DialogResult unset, so the user can correct
            // the row named in the message.
            if (!ValidateRows(out errorMessage))
            {
                MessageBox.Show(this, errorMessage, Baseline_UI.MessageValidationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>Asks every row in turn; the first that refuses gives the message.</summary>
        private bool ValidateRows(out string errorMessage)
        {
            // Rows are asked in the order they were added; once one fails the later rows are not
            // asked, so only one message is shown.
            foreach (BaseControl control in controls)
            {
                if (!control.Validate(out errorMessage))
                    return false;
            }
            // With no rows, or with all rows passing, the message is null and OK is allowed.
            errorMessage = null;
            return true;
        }

        private void OnHelpClick(object sender, EventArgs e)
        {
            // Any exception while opening the help is shown in an error box instead of ending the
            // dialog.
            try
            {
                new PdfHelp().OpenPdfHelp(helpNamedDestination);
            }
            catch (Exception ex)
            {
                BaselineMessageBox.ShowError(ex.Message);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The height is summed from the rows: the panel padding (4 above plus 4 below, so 8),
            // then each row's height plus its vertical margin.
            int height = rows.Padding.Vertical;
            foreach (BaseControl control in controls)
                height += control.Height + control.Margin.Vertical;
            // Capped at four fifths of the working area of the screen showing the form; on a
            // 1000-pixel working area the cap is 800, and any rows beyond it scroll.
            int maxHeight = Screen.FromControl(this).WorkingArea.Height * 4 / 5;
            // The width is kept. For example, three rows of 30 with vertical margins of 6 give 8 +
            // 108 = 116, plus the 36-pixel bar, for 152.
            ClientSize = new Size(ClientSize.Width, Math.Min(height + buttonBar.Height, maxHeight));
        }

        /// <summary>
        /// Every typed Add method ends here. The row joins both the validation list and the panel,
        /// so the adding order is both the display order and the validation order. The same control
        /// is returned so the wrappers can cast it back.
        /// </summary>
        public BaseControl AddCustomControl(BaseControl control)
        {
            controls.Add(control);
            rows.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Overload chain: each shorter AddStringControl fills one default (editable, no change
        /// callback, not mandatory) and calls the next longer one.
        /// </summary>
        public StringControl AddStringControl(string label, string value)
        {
            return AddStringControl(label, value, false);
        }

        /// <summary>readOnly: shown for information, as the active variant is.</summary>
        public StringControl AddStringControl(string label, string value, bool readOnly)
        {
            return AddStringControl(label, value, readOnly, null);
        }

        /// <summary>onTextChanged gets the text after each change and returns it cleaned.</summary>
        public StringControl AddStringControl(string label, string value, bool readOnly, Func<string, string> onTextChanged)
        {
            return AddStringControl(label, value, readOnly, onTextChanged, false);
        }

        /// <summary>mandatory: OK is refused while the text is empty.</summary>
        public StringControl AddStringControl(string label, string value, bool readOnly, Func<string, string> onTextChanged, bool mandatory)
        {
            return (StringControl)AddCustomControl(new StringControl(label, value, readOnly, onTextChanged, mandatory));
        }

        /// <summary>mustExist: OK is refused while the folder does not exist.</summary>
        public FolderControl AddFolderControl(string label, string path, bool mustExist)
        {
            return (FolderControl)AddCustomControl(new FolderControl(label, path, mustExist));
        }

        public FileControl AddFileControl(string label, string path, string filter)
        {
            return AddFileControl(label, path, filter, null);
        }

        public FileControl AddFileControl(string label, string path, string filter, Action<string> onFileSelected)
        {
            return (FileControl)AddCustomControl(new FileControl(label, path, filter, onFileSelected));
        }

        public CheckBoxControl AddCheckBoxControl(string label, bool isChecked)
        {
            // Check boxes are enabled unless the caller says otherwise.
            return AddCheckBoxControl(label, isChecked, true);
        }

        public CheckBoxControl AddCheckBoxControl(string label, bool isChecked, bool enabled)
        {
            return (CheckBoxControl)AddCustomControl(new CheckBoxControl(label, isChecked, enabled));
        }

        /// <summary>
        /// items: key to (checked, enabled); descriptions: text shown per key; atLeastOne: OK needs
        /// one box checked.
        /// </summary>
        public CheckBoxListControl AddCheckBoxListControl(string label, Dictionary<string, KeyValuePair<bool, bool>> items,
            Dictionary<string, string> descriptions, bool atLeastOne, int columns)
        {
            return (CheckBoxListControl)AddCustomControl(new CheckBoxListControl(label, items, descriptions, atLeastOne, columns));
        }

        public RadioButtonListControl AddRadioButtonListControl(string label, List<string> labels, List<string> values)
        {
            // Without a selected index, the first choice is selected.
            return AddRadioButtonListControl(label, labels, values, 0);
        }

        public RadioButtonListControl AddRadioButtonListControl(string label, List<string> labels, List<string> values, int selectedIndex)
        {
            return (RadioButtonListControl)AddCustomControl(new RadioButtonListControl(label, labels, values, selectedIndex));
        }

        public ListControl AddListControl()
        {
            return AddListControl(null);
        }

        public ListControl AddListControl(List<string> items)
        {
            return (ListControl)AddCustomControl(new ListControl(items));
        }

        public LabelControl AddLabelControl(string text)
        {
            return (LabelControl)AddCustomControl(new LabelControl(text));
        }

        public ButtonControl AddButtonControl(string text, EventHandler onClick)
        {
            return (ButtonControl)AddCustomControl(new ButtonControl(text, onClick));
        }
    }
}
