/*
 * Holds the two values the CheckGroup markup shows, a title and a list of CheckBoxItem, as
 * dependency properties so that a host can bind them; the constructor only loads the markup.
 */
using Baseline.Controls.Controls.Items;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Baseline.Controls.Controls
{
    /// <summary>
    /// Interaction logic for CheckGroup.xaml: a titled list of check boxes, one per item.
    /// </summary>
    public partial class CheckGroup : UserControl
    {
        /// <summary>
        /// Title defaults to an empty string, so an unbound group shows no heading rather than
        /// null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(CheckGroup), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Items defaults to null; only replacing the list raises a property change, adding to the
        /// same list does not.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(List<CheckBoxItem>), typeof(CheckGroup), new PropertyMetadata(null));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public List<CheckBoxItem> Items
        {
            get { return (List<CheckBoxItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public CheckGroup()
        {
            // Loads the markup; the named parts exist only after this call.
            InitializeComponent();
        }
    }
}
