/*
 * Displays a list of variants and tracks one chosen entry as an integer index. Both are dependency
 * properties, so the XAML and outside code can bind to them. The class only loads its XAML and
 * registers the properties. It adds no selection logic of its own.
 */
using Baseline.Controls.Controls.Items;
using Baseline.Controls.Converters;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Baseline.Controls.Controls
{
    /// <summary>
    /// Interaction logic for VariantList.xaml
    /// </summary>
    public partial class VariantList : UserControl
    {
        /// <summary>
        /// Variants is a List, not an observable collection, so adding items in place raises no
        /// change notice. Assigning a new list does.
        /// </summary>
        public static readonly DependencyProperty VariantsProperty = DependencyProperty.Register(nameof(Variants), typeof(List<VariantListItem>), typeof(VariantList), new PropertyMetadata(new List<VariantListItem>()));
        /// <summary>
        /// Selected starts at -1, which is outside any list's index range.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register(nameof(Selected), typeof(int), typeof(VariantList), new PropertyMetadata(-1));

        public List<VariantListItem> Variants
        {
            get { return (List<VariantListItem>)GetValue(VariantsProperty); }
            set { SetValue(VariantsProperty, value); }
        }

        public int Selected
        {
            get { return (int)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public VariantList()
        {
            InitializeComponent();
        }
    }
}
