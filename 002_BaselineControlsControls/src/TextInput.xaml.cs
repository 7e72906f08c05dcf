/*
 * Wraps a labelled text entry that flags empty required values. Check runs once when the control
 * loads and again on each TextChanged from a TextBox. It sets Visible and Warning together, so the
 * two properties always reflect the same state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Baseline.Controls.Controls
{
    /// <summary>
    /// Interaction logic for TextInput.xaml
    /// </summary>
    public partial class TextInput : UserControl
    {
        /// <summary>
        /// Title defaults to "Text:" and Required defaults to true, so a bare TextInput flags empty
        /// input by default.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(TextInput), new PropertyMetadata("Text:"));

        public static readonly DependencyProperty RequiredProperty = DependencyProperty.Register(nameof(Required), typeof(bool), typeof(TextInput), new PropertyMetadata(true));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextInput), new PropertyMetadata(""));
        /// <summary>
        /// Visible is not the control's own Visibility. Only Check sets it, and it shows or
        /// collapses the warning state.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible), typeof(Visibility), typeof(TextInput), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty WarningProperty = DependencyProperty.Register(nameof(Warning), typeof(string), typeof(TextInput), new PropertyMetadata("This parameter is required"));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool Required
        {
            get { return (bool)GetValue(RequiredProperty); }
            set { SetValue(RequiredProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Visibility Visible
        {
            get { return (Visibility)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        public string Warning
        {
            get { return (string)GetValue(WarningProperty); }
            set { SetValue(WarningProperty, value); }
        }

        public TextInput()
        {
            InitializeComponent();

            // The check runs again once the control loads, so a Text value set through a binding
            // is checked before the user types anything.
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, System.EventArgs args)
        {
            Check(Text);
        }

        /// <summary>
        /// Only a TextBox sender is handled. It reads the box's live Text, which can be ahead of
        /// the bound Text property.
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((sender is TextBox tb))
            {
                Check(tb.Text);
            }
        }

        /// <summary>
        /// Example: with Required true, "" gives Visible plus the fixed message. "abc" gives
        /// Collapsed with Warning set to "abc". With Required false, "" gives Collapsed with
        /// Warning "".
        /// </summary>
        private void Check(string text)
        {
            // Only the empty string counts as missing. A null text takes the else branch.
            if (text == string.Empty && Required)
            {
                this.Visible = Visibility.Visible;
                this.Warning = "This parameter is required";
            }
            else
            {
                this.Visible = Visibility.Collapsed;
                // Warning is set to the text itself here rather than cleared.
                this.Warning = text;
            }
        }
    }
}
