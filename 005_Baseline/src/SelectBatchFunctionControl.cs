/*
 * Provides a batch dialog row with a check box and, in the second constructor, a button on the
 * right that runs the given click handler. ReturnValue is the check box state, and Validate always
 * succeeds with no message.
 */
using System.Windows.Forms;
using System;

namespace Baseline
{
	public class SelectBatchFunctionControl : BaseControl
	{
		private Button button;
		private CheckBox checkBox;

		public SelectBatchFunctionControl(string labelText, bool isChecked)
		{
			checkBox = new CheckBox();
			checkBox.Text = labelText;
			checkBox.Left = Spacing;
			checkBox.Width = checkBox.PreferredSize.Width;
			checkBox.Checked = isChecked;
			this.Controls.Add(checkBox);

			button = null;
			Height = PreferredSize.Height;
		}

		public SelectBatchFunctionControl(string buttonText, EventHandler onClick, string labelText, bool isChecked)
		{
			checkBox = new CheckBox();
			checkBox.Text = labelText;
			checkBox.Left = Spacing;
			checkBox.Width = checkBox.PreferredSize.Width;
			checkBox.Checked = isChecked;
			this.Controls.Add(checkBox);

			button = new Button();
			button.Text = buttonText;
			button.Width = button.PreferredSize.Width;
			button.AutoSize = true;
			// Places the button 4 pixels from the right edge, using the control's width at
			// construction time.
			button.Left = Width - button.Width - 4;
			button.Click += new EventHandler(onClick);
			this.Controls.Add(button);

			Height = PreferredSize.Height;
		}

		public override object ReturnValue
		{
			get { return this.checkBox.Checked; }
		}

		public override bool Validate(out string errorMessage)
		{
			errorMessage = null;
			return true;
		}
	}
}
