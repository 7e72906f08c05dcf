using System;
using System.Globalization;
using System.Windows.Data;

namespace Baseline.Controls.Converters
{
    /// <summary>
    /// Binds one radio button per enum member: checked when the value is the member named by the
    /// converter parameter, and choosing the button sets that member.
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter is string name && value.ToString() == name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true && parameter is string name ? Enum.Parse(targetType, name) : Binding.DoNothing;
        }
    }
}
