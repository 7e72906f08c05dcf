/*
 * Provides a form row whose result is the checked state of one checkbox, optionally with a button
 * on the right and click handlers for either control. The four constructors differ only in whether
 * they add a button and whether they attach a checkbox click handler. Validation always succeeds
 * because every checkbox state is acceptable.
 */
using System;
using System.Windows.Forms;

namespace Baseline
{
    public class SelectBatchFunctionControl : BaseControl
    {
        /// <summary>
        /// Null when built by a constructor that takes no button text.
        /// </summary>
        private Button button;
        private CheckBox checkBox;

        public SelectBatchFunctionControl(string labelText, bool isChecked)
        {
            this.checkBox = new CheckBox();
            this.checkBox.Text = labelText;
            this.checkBox.Left = this.Spacing;
            // Sized to its preferred width so the whole label fits.
            this.checkBox.Width = this.checkBox.PreferredSize.Width;
            this.checkBox.Checked = isChecked;
            this.Controls.Add(this.checkBox);

            // Set to null explicitly so the field is null whenever no button is created.
            this.button = null;
            // Height is taken from the preferred size after the checkbox is added so the row fits
            // it.
            this.Height = PreferredSize.Height;
        }

        public SelectBatchFunctionControl(string labelText, bool isChecked, EventHandler checkBoxOnClick)
        {
            this.checkBox = new CheckBox();
            this.checkBox.Text = labelText;
            this.checkBox.Left = this.Spacing;
            this.checkBox.Width = this.checkBox.PreferredSize.Width;
            this.checkBox.Checked = isChecked;
            // The given handler is wrapped in a new EventHandler and runs on every click of the
            // checkbox.
            this.checkBox.Click += new EventHandler(checkBoxOnClick);
            this.Controls.Add(this.checkBox);

            this.button = null;
            this.Height = PreferredSize.Height;
        }

        public SelectBatchFunctionControl(string buttonText, EventHandler onClick, string labelText, bool isChecked)
        {
            this.checkBox = new CheckBox();
            this.checkBox.Text = labelText;
            this.checkBox.Left = this.Spacing;
            this.checkBox.Width = this.checkBox.PreferredSize.Width;
            this.checkBox.Checked = isChecked;
            this.Controls.Add(this.checkBox);

            this.button = new Button();
            this.button.Text = buttonText;
            this.button.Width = this.button.PreferredSize.Width;
            this.button.AutoSize = true;
            // Right-aligned with a 4-pixel margin, calculated from the control's width when the
            // constructor runs. Top is never set on the button or the checkbox, so both sit on the
            // top row.
            this.button.Left = this.Width - this.button.Width - 4;
            this.button.Click += new EventHandler(onClick);
            this.Controls.Add(this.button);

            // Recomputed after both controls are added so the row fits the taller of them.
            this.Height = PreferredSize.Height;
        }

        public SelectBatchFunctionControl(string buttonText, EventHandler buttonOnClick, string labelText, bool isChecked, EventHandler checkBoxOnClick)
        {
            this.checkBox = new CheckBox();
            this.checkBox.Text = labelText;
            this.checkBox.Left = this.Spacing;
            this.checkBox.Width = this.checkBox.PreferredSize.Width;
            this.checkBox.Checked = isChecked;
            this.checkBox.Click += new EventHandler(checkBoxOnClick);
            this.Controls.Add(this.checkBox);

            this.button = new Button();
            this.button.Text = buttonText;
            this.button.Width = this.button.PreferredSize.Width;
            this.button.AutoSize = true;
            // Same placement as the other button constructor: 4 pixels from the right edge, based
            // on the width at construction time.
            this.button.Left = this.Width - this.button.Width - 4;
            this.button.Click += new EventHandler(buttonOnClick);
            this.Controls.Add(this.button);

            this.Height = PreferredSize.Height;
        }

        /// <summary>
        /// Returns the checkbox's checked state boxed as a bool, which callers must unbox.
        /// </summary>
        public override object ReturnValue
        {
            get { return this.checkBox.Checked; }
        }

        /// <summary>
        /// Always succeeds and sets no error message.
        /// </summary>
        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
	}
}
