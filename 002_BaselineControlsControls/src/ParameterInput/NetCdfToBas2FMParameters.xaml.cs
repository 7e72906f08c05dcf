/*
 * Exposes three bindable text properties for the input grid, the net geometry and the output of a
 * NetCDF-to-Bas2FM step. All three start as empty strings, and this class does not check them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Baseline.Controls.Controls.ParameterInput
{
    /// <summary>
    /// Interaction logic for NetCdfToBas2FMParameters.xaml
    /// </summary>
    public partial class NetCdfToBas2FMParameters : UserControl
    {
        /// <summary>
        /// Each registration sets an empty-string default, so bindings read "" rather than null
        /// until a value is set.
        /// </summary>
        public static readonly DependencyProperty InGridProperty = DependencyProperty.Register(nameof(InGrid), typeof(string), typeof(NetCdfToBas2FMParameters), new PropertyMetadata(""));
        public static readonly DependencyProperty InNetGeomProperty = DependencyProperty.Register(nameof(InNetGeom), typeof(string), typeof(NetCdfToBas2FMParameters), new PropertyMetadata(""));
        public static readonly DependencyProperty OutputProperty = DependencyProperty.Register(nameof(Output), typeof(string), typeof(NetCdfToBas2FMParameters), new PropertyMetadata(""));

        public string InGrid
        {
            get { return (string)GetValue(InGridProperty); }
            set { SetValue(InGridProperty, value); }
        }

        public string InNetGeom
        {
            get { return (string)GetValue(InNetGeomProperty); }
            set { SetValue(InNetGeomProperty, value); }
        }

        public string Output
        {
            get { return (string)GetValue(OutputProperty); }
            set { SetValue(OutputProperty, value); }
        }

        /// <summary>
        /// The class adds no wiring of its own beyond loading the XAML.
        /// </summary>
        public NetCdfToBas2FMParameters()
        {
            InitializeComponent();
        }
    }
}
