/*
 * Adds short BaseForm overloads that fill in defaults and pass on to the fuller Add calls, plus
 * drop-down, whole-number and decimal rows that are built here and handed to AddCustomControl. The
 * Dictionary<string, bool> check-box forms turn each entry into a (checked, enabled) pair and end
 * at the five-argument form with null descriptions, false and one column. The three new rows
 * follow the BaseControl layout: an optional label, one input below it, and a ReturnValue that is
 * meant to be read once Validate has passed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Baseline
{
    /// <summary>The dialog-library calls of the older dialogs: shorter forms of the controls, a radio list that can be disabled, a drop-down list, and whole/decimal number fields.</summary>
    public partial class BaseForm
    {
        public FolderControl AddFolderControl(string label, string path)
        {
            return AddFolderControl(label, path, false);
        }

        /// <summary>
        /// Fills in null descriptions, false and 1 for the remaining arguments of the five-argument
        /// form.
        /// </summary>
        public CheckBoxListControl AddCheckBoxListControl(string label, Dictionary<string, KeyValuePair<bool, bool>> items)
        {
            return AddCheckBoxListControl(label, items, null, false, 1);
        }

        public CheckBoxListControl AddCheckBoxListControl(string label, Dictionary<string, KeyValuePair<bool, bool>> items, Dictionary<string, string> descriptions, bool atLeastOne)
        {
            return AddCheckBoxListControl(label, items, descriptions, atLeastOne, 1);
        }

        /// <summary>items: key to checked; every box is enabled.</summary>
        public CheckBoxListControl AddCheckBoxListControl(string label, Dictionary<string, bool> items)
        {
            return AddCheckBoxListControl(label, items, null);
        }

        public CheckBoxListControl AddCheckBoxListControl(string label, Dictionary<string, bool> items, Dictionary<string, string> descriptions)
        {
            // Each bool becomes (checked, true), so every box is enabled; for example {"A": true,
            // "B": false} becomes {"A": (true, true), "B": (false, true)}. ToDictionary throws if
            // items is null.
            return AddCheckBoxListControl(label, items.ToDictionary(i => i.Key, i => new KeyValuePair<bool, bool>(i.Value, true)), descriptions, false, 1);
        }

        public RadioButtonListControl AddRadioButtonListControl(string label, List<string> labels, List<string> values, int selectedIndex, bool enabled)
        {
            // Enabled is set on the whole row after it is built, and disabling a container also
            // disables every radio button inside it.
            RadioButtonListControl control = AddRadioButtonListControl(label, labels, values, selectedIndex);
            control.Enabled = enabled;
            return control;
        }

        public ComboBoxControl AddComboBoxControl(string label, IEnumerable<string> items, string selected)
        {
            // The result of AddCustomControl is cast back to the concrete type so callers can
            // reach its members.
            return (ComboBoxControl)AddCustomControl(new ComboBoxControl(label, items, selected));
        }

        public IntegerControl AddIntegerControl(string label, int value)
        {
            return (IntegerControl)AddCustomControl(new IntegerControl(label, value));
        }

        public NumberControl AddNumberControl(string label, double value)
        {
            return (NumberControl)AddCustomControl(new NumberControl(label, value));
        }
    }

    /// <summary>A choice from a drop-down list, the given one when listed, else the first; ReturnValue is its text (null for an empty list).</summary>
    public class ComboBoxControl : BaseControl
    {
        private readonly ComboBox comboBox;

        public ComboBoxControl(string labelText, IEnumerable<string> items, string selected)
        {
            // DropDownList allows no free text, so the selection is always one of the listed items
            // or nothing.
            comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = Spacing, Top = AddLabelTop(labelText) + Spacing, Width = Width - 2 * Spacing };
            comboBox.Items.AddRange(items.Cast<object>().ToArray());
            // IndexOf gives -1 for an unlisted item, and Max then falls back to 0, or stays at -1
            // when the list is empty. With items [a, b, c]: "b" gives max(1, 0) = 1, "x" gives
            // max(-1, 0) = 0, and no items gives max(-1, -1) = -1. A null selected value is looked
            // up as an empty string.
            comboBox.SelectedIndex = Math.Max(comboBox.Items.IndexOf(selected ?? string.Empty), comboBox.Items.Count > 0 ? 0 : -1);
            Controls.Add(comboBox);
            Height = PreferredSize.Height;
        }

        public override object ReturnValue
        {
            get { return (string)comboBox.SelectedItem; }
        }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }

    /// <summary>A whole number between MinValue and MaxValue; ReturnValue is an int.</summary>
    public class IntegerControl : BaseControl
    {
        /// <summary>
        /// Both bounds are inclusive and cover the whole int range by default, so only text that
        /// does not parse is rejected until a caller narrows them.
        /// </summary>
        public int MinValue { get; set; } = int.MinValue;
        public int MaxValue { get; set; } = int.MaxValue;

        private readonly TextBox textBox;
        private readonly string labelText;

        public IntegerControl(string labelText, int value)
        {
            this.labelText = labelText;
            // The starting value is written in the invariant culture to match the invariant
            // parsing in ReturnValue and Validate.
            textBox = AddTextBox(value.ToString(CultureInfo.InvariantCulture), AddLabelTop(labelText) + Spacing, Spacing, Width - 2 * Spacing);
            Height = PreferredSize.Height;
        }

        public override object ReturnValue
        {
            // Throws on text that Validate would reject, so read it only after a successful
            // Validate.
            get { return int.Parse(textBox.Text.Trim(), CultureInfo.InvariantCulture); }
        }

        public override bool Validate(out string errorMessage)
        {
            int value;
            // NumberStyles.Integer allows surrounding white space and a leading sign but no group
            // separators: "-12" passes, while "1,000", "1.5" and numbers beyond the int range
            // fail.
            bool valid = int.TryParse(textBox.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value >= MinValue && value <= MaxValue;
            // The message is the label and the rejected text, for example "Count abc".
            errorMessage = valid ? null : labelText + " " + textBox.Text;
            return valid;
        }
    }

    /// <summary>A decimal number (point as separator) between MinValue and MaxValue; ReturnValue is a double.</summary>
    public class NumberControl : BaseControl
    {
        /// <summary>
        /// NaN compares false against both bounds and infinities exceed them, so neither can pass
        /// even with the default limits.
        /// </summary>
        public double MinValue { get; set; } = double.MinValue;
        public double MaxValue { get; set; } = double.MaxValue;

        private readonly TextBox textBox;
        private readonly string labelText;

        public NumberControl(string labelText, double value)
        {
            this.labelText = labelText;
            textBox = AddTextBox(value.ToString(CultureInfo.InvariantCulture), AddLabelTop(labelText) + Spacing, Spacing, Width - 2 * Spacing);
            Height = PreferredSize.Height;
        }

        public override object ReturnValue
        {
            get { return double.Parse(textBox.Text.Trim(), CultureInfo.InvariantCulture); }
        }

        public override bool Validate(out string errorMessage)
        {
            double value;
            // NumberStyles.Float accepts a point, an exponent and a sign but no thousands
            // separator: "1.5e3" passes and "1,5" fails. "NaN" and "Infinity" parse but then fail
            // the range check.
            bool valid = double.TryParse(textBox.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value >= MinValue && value <= MaxValue;
            errorMessage = valid ? null : labelText + " " + textBox.Text;
            return valid;
        }
    }
}
