/*
 * A WPF labelled number field that checks its text as it is typed and reports problems through the
 * bindable Warning and Visible properties. The TextChanged handler turns text into a nullable
 * double and a parse flag, and CheckValid applies the required, parse and range rules in that
 * order. When a check fails, Visible is set to Visible with a message. Otherwise Visible collapses
 * and Warning holds the value's text or "No value". OnLoaded runs the same check on the bound
 * Value, so a required field with no Value shows its warning from the start.
 */
using System.Windows;
using System.Windows.Controls;

namespace Baseline.Controls.Controls
{
    /// <summary>
    /// Interaction logic for NumberInput.xaml
    /// </summary>
    public partial class NumberInput : UserControl
    {
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool Required
        {
            get => (bool)GetValue(RequiredProperty);
            set => SetValue(RequiredProperty, value);
        }

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Min
        {
            get => (double)GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }

        public double Max
        {
            get => (double)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        public Visibility Visible
        {
            get => (Visibility)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        public string Warning
        {
            get => (string)GetValue(WarningProperty);
            set => SetValue(WarningProperty, value);
        }

        public NumberInput()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, System.EventArgs args)
        {
            CheckValid(Value, true);
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only TextBox senders are handled, and any other sender is ignored silently.
            if (sender is TextBox textBox)
            {
                var input = textBox.Text;
                // Empty text counts as no value, which only fails when Required is set.
                if (string.IsNullOrEmpty(input))
                {
                    CheckValid(null, true);
                    return;
                }

                // TryParse uses the current culture. On failure it still yields 0, so value has a
                // value and CheckValid sees validNumber false, e.g. "abc" gives "This is not a
                // valid number".
                var valid = double.TryParse(input, out var value);
                CheckValid(value, valid);
            }
        }

        public void CheckValid(double? value, bool validNumber)
        {
            if (!value.HasValue && Required)
            {
                Visible = Visibility.Visible;
                Warning = "This parameter is required";
                return;
            }

            if (value.HasValue)
            {
                // Checked before the range so that the 0 left by a failed parse is never compared
                // against Min and Max.
                if (!validNumber)
                {
                    Visible = Visibility.Visible;
                    Warning = "This is not a valid number";
                    return;
                }

                if (!InputInBounds(value.Value, Min, Max))
                {
                    Visible = Visibility.Visible;
                    // With Min 0 and Max 10, input "12" gives "12 is not between 0 and 10".
                    Warning = $"{value} is not between {Min} and {Max}";
                    return;
                }
            }

            Warning = value.HasValue ? $"{value}" : "No value";
            Visible = Visibility.Collapsed;
        }

        private static bool InputInBounds(double input, double min, double max)
        {
            // Both ends are inclusive, so 10 passes when Max is 10.
            return input >= min && input <= max;
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string),
            typeof(NumberInput), new PropertyMetadata("Number:"));

        public static readonly DependencyProperty RequiredProperty = DependencyProperty.Register("Required",
            typeof(bool), typeof(NumberInput), new PropertyMetadata(false));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(double?), typeof(NumberInput), new PropertyMetadata(null));

        /// <summary>
        /// The defaults of double.MinValue and MaxValue leave every finite parsed number in range
        /// until bounds are set.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double),
            typeof(NumberInput), new PropertyMetadata(double.MinValue));

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double),
            typeof(NumberInput), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible",
            typeof(Visibility), typeof(NumberInput), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty WarningProperty = DependencyProperty.Register("Warning", typeof(string),
            typeof(NumberInput), new PropertyMetadata(""));
    }
}
