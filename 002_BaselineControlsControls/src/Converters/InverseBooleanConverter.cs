using System;
using System.Globalization;
using System.Windows.Data;

namespace Baseline.Controls.Converters
{
    /// <summary>
    /// Binds a control to the opposite of a bool, such as the second of two radio buttons.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b ? !b : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b ? !b : value;
        }
    }
}
