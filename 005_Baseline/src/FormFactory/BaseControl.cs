/*
 * Provides the rows that BaseForm dialogs stack: a base class that places an optional wrapped
 * label, adds inputs below it and sizes the row to its children, plus concrete rows for text,
 * folder, file, check box, check-box list, radio list, list box, label and button. Each
 * constructor builds its children from top to bottom, starting at the y that AddLabelTop returns
 * plus Spacing, and ends by setting Height from PreferredSize so the row fits what it holds.
 * Validate returns false and a message on failure, and several rows accept anything and only clear
 * the message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Baseline
{
    /// <summary>
    /// One row of a BaseForm dialog: a label on top and the control's own input below it. Each
    /// control gives its value through ReturnValue and checks it in Validate when OK is pressed.
    /// </summary>
    public abstract class BaseControl : UserControl
    {
        /// <summary>Width of every row; controls place their parts against it while being built.</summary>
        public const int ControlWidth = 480;

        /// <summary>
        /// Derived constructors read this gap while laying out their children, so changing it after
        /// construction moves nothing already placed.
        /// </summary>
        protected int Spacing = 4;

        protected BaseControl()
        {
            // The base constructor runs before any derived one, so the width is fixed before any
            // child is measured against it; the height of 24 is only a start, since the shown rows
            // replace it from PreferredSize.
            Width = ControlWidth;
            Height = 24;
            Margin = new Padding(0);
        }

        /// <summary>
        /// Adds a wrapping label at the top and returns the y just below it (0 for an empty text).
        /// </summary>
        protected int AddLabelTop(string text)
        {
            // With no label the input starts at the top, so callers that add Spacing place it
            // Spacing pixels down.
            if (string.IsNullOrEmpty(text))
                return 0;

            Label label = new Label();
            label.Text = text;
            label.Left = Spacing;
            label.Top = Spacing;
            // The label takes the row width less both margins, so long text wraps onto more lines
            // and the returned Bottom pushes the input further down.
            FitWrapped(label, Width - 2 * Spacing);
            Controls.Add(label);
            return label.Bottom;
        }

        /// <summary>Gives a label the width and the height of its text wrapped at that width.</summary>
        protected static void FitWrapped(Label label, int width)
        {
            // With AutoSize on, the label would size itself to one unwrapped line and ignore the
            // size set below.
            label.AutoSize = false;
            // The width is fixed and the height left open so that WordBreak returns the wrapped
            // height. Empty text is measured as a single space, so the label keeps the height of
            // one line; 2 pixels are added below the measured text.
            Size size = TextRenderer.MeasureText(string.IsNullOrEmpty(label.Text) ? " " : label.Text, label.Font,
                new Size(width, 0), TextFormatFlags.WordBreak);
            label.Size = new Size(width, size.Height + 2);
        }

        protected TextBox AddTextBox(string text, int top, int left, int width)
        {
            TextBox textBox = new TextBox();
            textBox.Text = text;
            textBox.Top = top;
            textBox.Left = left;
            textBox.Width = width;
            Controls.Add(textBox);
            return textBox;
        }

        /// <summary>
        /// The lowest child edge plus spacing, so that Height = PreferredSize.Height fits the row.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            int bottom = 0;
            foreach (Control control in Controls)
            {
                // Auto-sized children report their preferred height and the others their set
                // Height. For example, a label at top 4 with height 20 and a text box at top 28
                // with height 23 give a bottom of 51 and a preferred height of 55. A row with no
                // children gets Spacing alone, and proposedSize is ignored.
                int controlBottom = control.Top + (control.AutoSize ? control.PreferredSize.Height : control.Height);
                if (controlBottom > bottom)
                    bottom = controlBottom;
            }
            return new Size(Width, bottom + Spacing);
        }

        public abstract object ReturnValue { get; }

        public abstract bool Validate(out string errorMessage);
    }

    /// <summary>A text field; read-only for display, or edited with an optional clean-up callback.</summary>
    public class StringControl : BaseControl
    {
        private readonly TextBox textBox;
        private readonly Func<string, string> onTextChanged;
        private readonly bool mandatory;
        private readonly string labelText;

        public StringControl(string labelText, string value, bool readOnly, Func<string, string> onTextChanged, bool mandatory)
        {
            this.labelText = labelText;
            this.onTextChanged = onTextChanged;
            this.mandatory = mandatory;
            int top = AddLabelTop(labelText) + Spacing;
            textBox = AddTextBox(value, top, Spacing, Width - 2 * Spacing);
            textBox.ReadOnly = readOnly;
            // The handler is attached only when a callback is given, so a null callback leaves the
            // text unchecked.
            if (onTextChanged != null)
                textBox.TextChanged += OnTextBoxChanged;
            Height = PreferredSize.Height;
        }

        private void OnTextBoxChanged(object sender, EventArgs e)
        {
            // The callback returns the cleaned text, or null to keep the text as it is.
            string cleaned = onTextChanged(textBox.Text);
            if (cleaned != null && cleaned != textBox.Text)
            {
                // The caret moves back by the number of characters removed. For example, with "a#"
                // and the caret at 2, a callback that drops "#" returns "a" and the caret goes to
                // max(0, 2 - 1) = 1. A longer result moves the caret forward instead.
                int caret = Math.Max(0, textBox.SelectionStart - (textBox.Text.Length - cleaned.Length));
                // Setting Text raises TextChanged again, so the repeat stops only if the callback
                // returns already-cleaned text unchanged or null.
                textBox.Text = cleaned;
                textBox.SelectionStart = Math.Min(caret, cleaned.Length);
            }
        }

        public override object ReturnValue
        {
            get { return textBox.Text; }
        }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            // A mandatory field fails on empty or white-space-only text, and the message is just
            // the label.
            if (mandatory && string.IsNullOrWhiteSpace(textBox.Text))
            {
                errorMessage = labelText;
                return false;
            }
            return true;
        }
    }

    /// <summary>A path field with a browse button; the folder must exist when validated.</summary>
    public class FolderControl : BaseControl
    {
        private readonly TextBox textBox;
        private readonly bool mustExist;
        private readonly string labelText;

        public FolderControl(string labelText, string path, bool mustExist)
        {
            this.labelText = labelText;
            this.mustExist = mustExist;
            int top = AddLabelTop(labelText) + Spacing;
            Button button = new Button();
            button.Text = "...";
            button.Width = 32;
            button.Top = top;
            // The button sits at the right edge with Spacing on both sides, and the text box fills
            // the rest: 480 - 32 - 3 * 4 = 436 wide, from x 4 to 440, with the button starting at
            // 444.
            button.Left = Width - button.Width - Spacing;
            button.Click += OnBrowse;
            Controls.Add(button);
            textBox = AddTextBox(path, top, Spacing, Width - button.Width - 3 * Spacing);
            Height = PreferredSize.Height;
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = labelText;
                // Only an existing folder is preselected; otherwise the dialog opens at its own
                // default.
                if (System.IO.Directory.Exists(textBox.Text))
                    dialog.SelectedPath = textBox.Text;
                // FindForm makes the dialog modal to the window that holds this row, and the text
                // changes only on OK.
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                    textBox.Text = dialog.SelectedPath;
            }
        }

        public override object ReturnValue
        {
            get { return textBox.Text; }
        }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            // Without mustExist any text passes, even empty text; with it, the message is the
            // label and the path on two lines.
            if (mustExist && !System.IO.Directory.Exists(textBox.Text))
            {
                errorMessage = labelText + Environment.NewLine + textBox.Text;
                return false;
            }
            return true;
        }
    }

    /// <summary>A file path with a browse button using the given filter; the callback gets each chosen path.</summary>
    public class FileControl : BaseControl
    {
        private readonly TextBox textBox;
        private readonly string filter;
        private readonly Action<string> onFileSelected;
        private readonly string labelText;

        public FileControl(string labelText, string path, string filter, Action<string> onFileSelected)
        {
            this.labelText = labelText;
            this.filter = filter;
            this.onFileSelected = onFileSelected;
            int top = AddLabelTop(labelText) + Spacing;
            Button button = new Button();
            button.Text = "...";
            button.Width = 32;
            button.Top = top;
            button.Left = Width - button.Width - Spacing;
            button.Click += OnBrowse;
            Controls.Add(button);
            textBox = AddTextBox(path, top, Spacing, Width - button.Width - 3 * Spacing);
            // Leaving the text box also reports paths typed by hand. This fires on every leave,
            // even when nothing changed, so the callback can receive the same path several times.
            textBox.Leave += (s, e) => Notify();
            Height = PreferredSize.Height;
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = filter;
                dialog.Title = labelText;
                if (System.IO.File.Exists(textBox.Text))
                    dialog.FileName = textBox.Text;
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    textBox.Text = dialog.FileName;
                    // Notify is called explicitly here, because setting Text does not trigger the
                    // Leave handler.
                    Notify();
                }
            }
        }

        private void Notify()
        {
            if (onFileSelected != null)
                onFileSelected(textBox.Text);
        }

        /// <summary>Tells the callback about the starting path once the dialog is shown.</summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Runs once the handle exists, so the callback sees the starting path before the user
            // changes anything.
            Notify();
        }

        public override object ReturnValue
        {
            get { return textBox.Text; }
        }

        public override bool Validate(out string errorMessage)
        {
            // The function that reads the file reports a missing or wrong one.
            errorMessage = null;
            return true;
        }
    }

    /// <summary>
    /// A single check box whose own text is the label, so no separate label row is added;
    /// ReturnValue is a boxed bool.
    /// </summary>
    public class CheckBoxControl : BaseControl
    {
        private readonly CheckBox checkBox;

        public CheckBoxControl(string labelText, bool isChecked, bool enabled)
        {
            checkBox = new CheckBox();
            checkBox.Text = labelText;
            checkBox.Left = Spacing;
            checkBox.Top = Spacing;
            checkBox.Width = Width - 2 * Spacing;
            checkBox.Checked = isChecked;
            checkBox.Enabled = enabled;
            Controls.Add(checkBox);
            Height = PreferredSize.Height;
        }

        public override object ReturnValue
        {
            get { return checkBox.Checked; }
        }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }

    /// <summary>
    /// Check boxes in columns. Each item is (checked, enabled); a description, when given, is shown
    /// as the box's text instead of its key.
    /// </summary>
    public class CheckBoxListControl : BaseControl
    {
        private readonly System.Collections.Generic.Dictionary<string, CheckBox> boxes =
            new System.Collections.Generic.Dictionary<string, CheckBox>();
        private readonly bool atLeastOne;
        private readonly string labelText;

        public CheckBoxListControl(string labelText,
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<bool, bool>> items,
            System.Collections.Generic.Dictionary<string, string> descriptions, bool atLeastOne, int columns)
        {
            this.labelText = labelText;
            this.atLeastOne = atLeastOne;
            // A column count below one is treated as one, which keeps the column width division
            // from dividing by zero.
            if (columns < 1)
                columns = 1;
            int top = AddLabelTop(labelText) + Spacing;
            // Columns share the row width less both margins; for example, 3 columns get (480 - 8)
            // / 3 = 157 pixels each.
            int columnWidth = (Width - 2 * Spacing) / columns;
            int index = 0;
            foreach (var item in items)
            {
                CheckBox box = new CheckBox();
                string description;
                // A description replaces the key only as visible text, and the key remains the
                // lookup key in boxes and in ReturnValue.
                box.Text = descriptions != null && descriptions.TryGetValue(item.Key, out description) ? description : item.Key;
                box.Checked = item.Value.Key;
                // A disabled box keeps its checked state, and it is still counted in ReturnValue
                // and Validate.
                box.Enabled = item.Value.Value;
                box.Width = columnWidth - Spacing;
                // Items fill each row from left to right: with 3 columns, index 4 goes to column 4
                // % 3 = 1 and row 4 / 3 = 1, so left is 4 + 157 = 161 and top moves down one box
                // height plus Spacing.
                box.Left = Spacing + (index % columns) * columnWidth;
                box.Top = top + (index / columns) * (box.Height + Spacing);
                Controls.Add(box);
                boxes[item.Key] = box;
                index++;
            }
            Height = PreferredSize.Height;
        }

        public CheckBox CheckBox(string key)
        {
            // Throws KeyNotFoundException for an unknown key.
            return boxes[key];
        }

        public override object ReturnValue
        {
            get
            {
                // Builds a new map from each key to its checked state on every read, with disabled
                // boxes included.
                var result = new System.Collections.Generic.Dictionary<string, bool>();
                foreach (var box in boxes)
                    result.Add(box.Key, box.Value.Checked);
                return result;
            }
        }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            // Without atLeastOne an empty list is valid; with it, an empty list fails because no
            // box can be checked.
            if (!atLeastOne)
                return true;
            foreach (var box in boxes.Values)
                if (box.Checked)
                    return true;
            errorMessage = labelText;
            return false;
        }
    }

    /// <summary>Radio buttons; ReturnValue is the value at the position of the chosen label.</summary>
    public class RadioButtonListControl : BaseControl
    {
        private readonly System.Collections.Generic.List<RadioButton> buttons = new System.Collections.Generic.List<RadioButton>();
        private readonly System.Collections.Generic.List<string> values;

        public RadioButtonListControl(string labelText, System.Collections.Generic.List<string> labels,
            System.Collections.Generic.List<string> values, int selectedIndex)
        {
            // The values list is indexed by button position, so it needs at least as many entries
            // as there are labels.
            this.values = values;
            int top = AddLabelTop(labelText) + Spacing;
            for (int i = 0; i < labels.Count; i++)
            {
                RadioButton button = new RadioButton();
                button.Text = labels[i];
                button.Left = Spacing;
                button.Top = top;
                button.Width = Width - 2 * Spacing;
                // A selectedIndex outside 0 to labels.Count - 1, such as -1, leaves every button
                // unchecked, and ReturnValue is then null.
                button.Checked = i == selectedIndex;
                // All buttons share this container, so they form a single group and checking one
                // unchecks the others.
                Controls.Add(button);
                buttons.Add(button);
                // Buttons stack with no gap between them, each starting at the previous button's
                // top plus its height.
                top += button.Height;
            }
            Height = PreferredSize.Height;
        }

        public override object ReturnValue
        {
            get
            {
                int index = buttons.FindIndex(b => b.Checked);
                return index < 0 ? null : values[index];
            }
        }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }

    /// <summary>
    /// A list box with a fixed height of 120 and no label. Items can be added, removed and selected
    /// while the dialog is open, and ReturnValue returns the current items as strings.
    /// </summary>
    public class ListControl : BaseControl
    {
        private readonly ListBox listBox;

        public ListControl(System.Collections.Generic.List<string> items)
        {
            listBox = new ListBox();
            listBox.Left = Spacing;
            listBox.Top = Spacing;
            listBox.Width = Width - 2 * Spacing;
            listBox.Height = 120;
            if (items != null)
                foreach (string item in items)
                    listBox.Items.Add(item);
            Controls.Add(listBox);
            Height = PreferredSize.Height;
        }

        public int ItemCount()
        {
            return listBox.Items.Count;
        }

        public void AddItem(string item)
        {
            listBox.Items.Add(item);
        }

        public void DeleteItem(int index)
        {
            // RemoveAt throws for an index outside the list.
            listBox.Items.RemoveAt(index);
        }

        public int SelectedIndex
        {
            get { return listBox.SelectedIndex; }
            // Setting -1 clears the selection.
            set { listBox.SelectedIndex = value; }
        }

        public override object ReturnValue
        {
            get
            {
                var items = new System.Collections.Generic.List<string>();
                foreach (object item in listBox.Items)
                    items.Add(item.ToString());
                return items;
            }
        }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }

    /// <summary>A line of text; Text, Font and ForeColor may be changed while the dialog is open.</summary>
    public class LabelControl : BaseControl
    {
        private readonly Label label;

        public LabelControl(string text)
        {
            label = new Label();
            label.Left = Spacing;
            label.Top = Spacing;
            label.Text = text;
            FitWrapped(label, Width - 2 * Spacing);
            Controls.Add(label);
            Height = PreferredSize.Height;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // The null check covers calls that arrive before the constructor has created the
            // label. After that, the label, which inherits this control's font unless it has its
            // own, is rewrapped for the new font and the row is resized.
            if (label == null)
                return;
            FitWrapped(label, Width - 2 * Spacing);
            Height = PreferredSize.Height;
        }

        public override string Text
        {
            // Text reads and writes the inner label, so setting it rewraps the label and resizes
            // the row.
            get { return label == null ? base.Text : label.Text; }
            set
            {
                if (label == null)
                {
                    base.Text = value;
                    return;
                }
                label.Text = value;
                FitWrapped(label, Width - 2 * Spacing);
                Height = PreferredSize.Height;
            }
        }

        public override object ReturnValue
        {
            get { return label.Text; }
        }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }

    public class ButtonControl : BaseControl
    {
        public ButtonControl(string text, EventHandler onClick)
        {
            Button button = new Button();
            button.Text = text;
            // AutoSize lets the button grow to fit its text, and GetPreferredSize then uses the
            // button's preferred height.
            button.AutoSize = true;
            button.Left = Spacing;
            button.Top = Spacing;
            // A null handler adds nothing, so the button then does nothing when clicked.
            button.Click += onClick;
            Controls.Add(button);
            Height = PreferredSize.Height;
        }

        public override object ReturnValue
        {
            // A button holds no value.
            get { return null; }
        }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
