using ArcGIS.Desktop.Catalog;
using ArcGIS.Desktop.Mapping;
using Baseline.Controls.Common.Events;
using Baseline.Controls.Constants;
using Baseline.Logic.Data;
using Baseline.Logic.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Baseline.Controls.Controls
{
    /// <summary>
    /// Interaction logic for FileSelect.xaml: a path that is typed, browsed for, or picked from the
    /// layers of the active map and the paths chosen before.
    /// </summary>
    public partial class FileSelect : UserControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(FileSelect), new PropertyMetadata("Select file:"));
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register(nameof(FilePath), typeof(string), typeof(FileSelect),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(BaselineComboItem), typeof(FileSelect),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionChanged));
        /// <summary>
        /// The browse filter id given to the browse dialog.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register(nameof(Filter), typeof(string), typeof(FileSelect), new PropertyMetadata(BrowseFilters.All));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        public BaselineComboItem? SelectedItem
        {
            get { return (BaselineComboItem?)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string Filter
        {
            get { return (string)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        /// <summary>
        /// Raised when the path or the picked item changes.
        /// </summary>
        public event EventHandler<FileSelectedEventArgs>? OnSelectedChanged;

        public FileSelect()
        {
            InitializeComponent();
        }

        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FileSelect fileSelect)
            {
                fileSelect.OnSelectedChanged?.Invoke(fileSelect, new FileSelectedEventArgs(fileSelect.SelectedItem, fileSelect.FilePath));
            }
        }

        /// <summary>
        /// Fills the list when it opens, so it shows the layers of the map as it is now. Layers are
        /// offered only where the host binds SelectedItem, that is where it takes a layer. The
        /// picked item stays picked while its layer or path is still listed.
        /// </summary>
        private void OnDropDownOpened(object? sender, EventArgs e)
        {
            var items = new List<BaselineComboItem>();
            if (BindingOperations.IsDataBound(this, SelectedItemProperty))
            {
                var layers = MapView.Active?.Map?.GetLayersAsFlattenedList() ?? Enumerable.Empty<Layer>();
                items.AddRange(layers.Select(layer => new BaselineComboItem(layer.Name, layer)));
            }
            items.AddRange(ProjectItems.History);

            var selected = SelectedItem;
            if (selected != null)
            {
                var index = items.FindIndex(item => Equals(item.Item, selected.Item));
                if (index >= 0)
                    items[index] = selected;
            }

            cbItems.ItemsSource = items;
        }

        /// <summary>
        /// A browsed path replaces the picked item and is remembered for the next lists.
        /// </summary>
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenItemDialog()
            {
                Title = Title,
                Filter = Filter,
                MultiSelect = false
            };

            if (dialog.ShowDialog() != true)
                return;

            var path = dialog.Items.FirstOrDefault()?.Path;
            if (string.IsNullOrEmpty(path))
                return;

            SelectedItem = null;
            FilePath = path;
            if (!ProjectItems.History.Any(item => Equals(item.Item, path)))
                ProjectItems.AddItem(path, path);
        }
    }
}
