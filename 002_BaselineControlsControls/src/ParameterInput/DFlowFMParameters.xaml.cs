/*
 * Gathers the inputs for a D-Flow FM geoprocessing run through dependency properties that the XAML
 * binds to. GetParameters flattens them into a fixed-order list of 24 strings, and SetDefaults
 * reads a list with the same layout back into the properties. The order is the contract between
 * the two methods and whoever uses the list, so both must change together. The three check-box
 * lists must already hold enough items before either method runs: Settings needs at least 4, while
 * Convert and ConvertAdditional need at least 7 each.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using ArcGIS.Desktop.Mapping;
using Baseline.Controls.Controls.Items;
using Baseline.Logic.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Baseline.Controls.Controls.ParameterInput
{
    /// <summary>
    /// Interaction logic for DFlowFMParameters.xaml
    /// </summary>
    public partial class DFlowFMParameters : UserControl
    {
        /// <summary>
        /// InputVariant starts as "*" and ShowVariant starts as Visible. Other code can override
        /// both through bindings.
        /// </summary>
        public static readonly DependencyProperty InputVariantProperty = DependencyProperty.Register(nameof(InputVariant), typeof(string), typeof(DFlowFMParameters), new PropertyMetadata("*"));
        public static readonly DependencyProperty ShowVariantProperty = DependencyProperty.Register(nameof(ShowVariant), typeof(Visibility), typeof(DFlowFMParameters), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(nameof(Model), typeof(string), typeof(DFlowFMParameters), new PropertyMetadata(""));
        public static readonly DependencyProperty NetCdfProperty = DependencyProperty.Register(nameof(NetCdf), typeof(string), typeof(DFlowFMParameters), new PropertyMetadata(""));
        public static readonly DependencyProperty GridNetCdfProperty = DependencyProperty.Register(nameof(GridNetCdf), typeof(string), typeof(DFlowFMParameters), new PropertyMetadata(""));
        public static readonly DependencyProperty ModelBoundaryProperty = DependencyProperty.Register(nameof(ModelBoundary), typeof(string), typeof(DFlowFMParameters), new PropertyMetadata(""));
        /// <summary>
        /// The registered name is "SelectedModelBoundaryItem", which matches the CLR wrapper, while
        /// the field name drops "Item". XAML bindings use the registered name.
        /// </summary>
        public static readonly DependencyProperty SelectedModelBoundaryProperty = DependencyProperty.Register(nameof(SelectedModelBoundaryItem), typeof(BaselineComboItem), typeof(DFlowFMParameters), new PropertyMetadata(null));
        /// <summary>
        /// CellElevation starts as "Nodes" and is sent as plain text at position 9 of the parameter
        /// list.
        /// </summary>
        public static readonly DependencyProperty CellElevationProperty = DependencyProperty.Register(nameof(CellElevation), typeof(string), typeof(DFlowFMParameters), new PropertyMetadata("Nodes"));

        /// <summary>
        /// These lists are read by index and are never filled here. Items must be in place before
        /// GetParameters or SetDefaults runs, or the indexers throw ArgumentOutOfRangeException.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(nameof(Settings), typeof(List<CheckBoxItem>), typeof(DFlowFMParameters), new PropertyMetadata(new List<CheckBoxItem>()));
        public static readonly DependencyProperty ConvertProperty = DependencyProperty.Register(nameof(Convert), typeof(List<CheckBoxItem>), typeof(DFlowFMParameters), new PropertyMetadata(new List<CheckBoxItem>()));
        public static readonly DependencyProperty ConvertAdditionalProperty = DependencyProperty.Register(nameof(ConvertAdditional), typeof(List<CheckBoxItem>), typeof(DFlowFMParameters), new PropertyMetadata(new List<CheckBoxItem>()));

        /// <summary>
        /// Parameters is not read or written by any method in this class.
        /// </summary>
        public static readonly DependencyProperty ParametersProperty = DependencyProperty.Register(nameof(Parameters), typeof(List<string>), typeof(DFlowFMParameters), new PropertyMetadata(new List<string>()));

        public string InputVariant
        {
            get { return (string)GetValue(InputVariantProperty); }
            set { SetValue(InputVariantProperty, value); }
        }

        public Visibility ShowVariant
        {
            get { return (Visibility)GetValue(ShowVariantProperty); }
            set { SetValue(ShowVariantProperty, value); }
        }

        public string Model
        {
            get { return (string)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public string NetCdf
        {
            get { return (string)GetValue(NetCdfProperty); }
            set { SetValue(NetCdfProperty, value); }
        }

        public string GridNetCdf
        {
            get { return (string)GetValue(GridNetCdfProperty); }
            set { SetValue(GridNetCdfProperty, value); }
        }
        
        public string ModelBoundary
        {
            get { return (string)GetValue(ModelBoundaryProperty); }
            set { SetValue(ModelBoundaryProperty, value); }
        }
        public BaselineComboItem SelectedModelBoundaryItem
        {
            get { return (BaselineComboItem)GetValue(SelectedModelBoundaryProperty); }
            set { SetValue(SelectedModelBoundaryProperty, value); }
        }

        public string CellElevation
        {
            get { return (string)GetValue(CellElevationProperty); }
            set { SetValue(CellElevationProperty, value); }
        }

        public List<CheckBoxItem> Settings
        {
            get { return (List<CheckBoxItem>)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        public List<CheckBoxItem> Convert
        {
            get { return (List<CheckBoxItem>)GetValue(ConvertProperty); }
            set { SetValue(ConvertProperty, value); }
        }

        public List<CheckBoxItem> ConvertAdditional
        {
            get { return (List<CheckBoxItem>)GetValue(ConvertAdditionalProperty); }
            set { SetValue(ConvertAdditionalProperty, value); }
        }

        public List<string> Parameters
        {
            get { return (List<string>)GetValue(ParametersProperty); }
            set { SetValue(ParametersProperty, value); }
        }

        public DFlowFMParameters()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the positional argument list. Text fields pass through as they are, and each
        /// check box becomes the output of bool.ToString, which is "True" or "False".
        /// </summary>
        public List<string> GetParameters()
        {
            // A selected combo item counts only if its Item is a Layer. If nothing is selected, or
            // the item is not a Layer, the typed ModelBoundary text is used instead.
            var boundary = SelectedModelBoundaryItem?.Item as Layer;
            // MakeValueString turns either the layer or the text into the string form that
            // geoprocessing tools accept, so both sources give the same kind of entry at index 4.
            var boundaryString = ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.MakeValueString(boundary is null ? (object)ModelBoundary : boundary);
            
            // The order does not follow list order. Settings[3] comes at index 5, before
            // Settings[0..2] at 6–8. ConvertAdditional[0] sits at 16, between Convert[5] at 15 and
            // Convert[6] at 17. SetDefaults repeats these exact positions.
            List<string> param = new List<string>()
            {
                InputVariant,
                Model,
                NetCdf,
                GridNetCdf,
                boundaryString,
                Settings[3].Enabled.ToString(),
                Settings[0].Enabled.ToString(),
                Settings[1].Enabled.ToString(),
                Settings[2].Enabled.ToString(),
                CellElevation,
                Convert[0].Enabled.ToString(),
                Convert[1].Enabled.ToString(),
                Convert[2].Enabled.ToString(),
                Convert[3].Enabled.ToString(),
                Convert[4].Enabled.ToString(),
                Convert[5].Enabled.ToString(),
                ConvertAdditional[0].Enabled.ToString(),
                Convert[6].Enabled.ToString(),
                ConvertAdditional[1].Enabled.ToString(),
                ConvertAdditional[2].Enabled.ToString(),
                ConvertAdditional[3].Enabled.ToString(),
                ConvertAdditional[4].Enabled.ToString(),
                ConvertAdditional[5].Enabled.ToString(),
                ConvertAdditional[6].Enabled.ToString()
            };

            return param;
        }

        /// <summary>
        /// Restores from a positional list laid out as GetParameters writes it. Only the
        /// ModelBoundary text is restored, not the selected combo item. Missing entries give empty
        /// strings or false.
        /// </summary>
        public void SetDefaults(List<string> p)
        {
            InputVariant = GetString(0, p);
            Model = GetString(1, p);
            NetCdf = GetString(2, p);
            GridNetCdf = GetString(3, p);
            ModelBoundary = GetString(4, p);
            // Each assignment raises that item's PropertyChanged, so bound check boxes update
            // right away.
            Settings[3].Enabled = GetBool(5, p);
            Settings[0].Enabled = GetBool(6, p);
            Settings[1].Enabled = GetBool(7, p);
            Settings[2].Enabled = GetBool(8, p);
            CellElevation = GetString(9, p);
            Convert[0].Enabled = GetBool(10, p);
            Convert[1].Enabled = GetBool(11, p);
            Convert[2].Enabled = GetBool(12, p);
            Convert[3].Enabled = GetBool(13, p);
            Convert[4].Enabled = GetBool(14, p);
            Convert[5].Enabled = GetBool(15, p);
            // This keeps the odd slot from GetParameters: index 16 goes back to
            // ConvertAdditional[0], not to Convert[6].
            ConvertAdditional[0].Enabled = GetBool(16, p);
            Convert[6].Enabled = GetBool(17, p);
            ConvertAdditional[1].Enabled = GetBool(18, p);
            ConvertAdditional[2].Enabled = GetBool(19, p);
            ConvertAdditional[3].Enabled = GetBool(20, p);
            ConvertAdditional[4].Enabled = GetBool(21, p);
            ConvertAdditional[5].Enabled = GetBool(22, p);
            ConvertAdditional[6].Enabled = GetBool(23, p);
        }

        /// <summary>
        /// Bounds-checked read. With a 3-item list, i = 4 gives string.Empty rather than an
        /// exception, so a short or old list still loads.
        /// </summary>
        public string GetString(int i, List<string> pars)
        {
            return pars.Count > i ? pars[i] : string.Empty;
        }

        public bool GetBool(int i, List<string> pars)
        {
            // The comparison ignores case, so "True" written by bool.ToString reads back as true.
            // Any other text, or a missing index, gives false.
            return pars.Count > i ? pars[i].ToLower() == "true" : false;
        }
    }
}
