/*
 * Lets the user pick a field name from a list and warns when a required field is left empty.
 * Dependency properties hold the title, the chosen field, the list of names in Model, the required
 * flag, and the warning's visibility and text. Check sets the warning when the control loads and
 * on each combobox text change. OnLayerChanged, wired to a file-selection event, reads the field
 * names on a QueuedTask. It takes them from the selected feature layer, or otherwise from the
 * dataset at the chosen path, and assigns them as a new Model.
 */
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using Baseline.Controls.Common.Events;
using Baseline.Logic.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Baseline.Controls.Controls
{

    /// <summary>
    /// Interaction logic for FieldInput.xaml
    /// </summary>
    public partial class FieldInput : UserControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FieldInput), new PropertyMetadata("Select field:"));
        public static readonly DependencyProperty FieldProperty = DependencyProperty.Register("Field", typeof(string), typeof(FieldInput), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The default list is one object shared by every FieldInput that has not been given its
        /// own Model, so Model.Clear on such an instance empties that shared list.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(List<string>), typeof(FieldInput), new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty RequiredProperty = DependencyProperty.Register("Required", typeof(bool), typeof(FieldInput), new PropertyMetadata(true));
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(System.Windows.Visibility), typeof(FieldInput), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty WarningProperty = DependencyProperty.Register("Warning", typeof(string), typeof(FieldInput), new PropertyMetadata("This parameter is required"));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Field
        {
            get { return (string)GetValue(FieldProperty); }
            set { SetValue(FieldProperty, value); }
        }
        public List<string> Model
        {
            get { return (List<string>)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
        public bool Required
        {
            get { return (bool)GetValue(RequiredProperty); }
            set { SetValue(RequiredProperty, value); }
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

        public FieldInput()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, EventArgs args)
        {
            Check(Field);
        }

        /// <summary>
        /// With Required set and an empty field, the warning is shown with its fixed text.
        /// Otherwise the warning is collapsed and its text becomes the field name, so "NAME" gives
        /// Collapsed and "NAME". A null field is not equal to string.Empty, so it takes the else
        /// branch and yields "".
        /// </summary>
        private void Check(string field)
        {
            if (Required && field == string.Empty)
            {
                Visible = Visibility.Visible;
                Warning = "This parameter is required";
            }
            else
            {
                Visible = Visibility.Collapsed;
                Warning = field ?? "";
            }
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a ComboBox sender is checked, against its current text, whether typed or
            // selected.
            if (sender is System.Windows.Controls.ComboBox combobox)
            {
                Check(combobox.Text);
            }
        }

        public async void OnLayerChanged(object sender, FileSelectedEventArgs e)
        {
            Model.Clear();
            var model = await QueuedTask.Run(() =>
            {
                // A FeatureLayer item supplies field names from its field descriptions. Otherwise
                // the path in e.File is read, and a null definition gives an empty list.
                if (e.Item?.Item is FeatureLayer layer)
                {
                    return Task.FromResult(layer.GetFieldDescriptions().Select(item => item.Name).ToList());
                }
                else
                {
                    return Task.FromResult(FeatureClassHelper.GetDefinitionFromPath(e.File)?.GetFields().Select(item => item.Name).ToList() ?? new List<string>());
                }
            });

            // Assigning a new list object rather than filling the old one changes the dependency
            // property, so bound views see the new names.
            Model = model;
        }
    }
}
