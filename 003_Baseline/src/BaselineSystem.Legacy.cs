using System.Globalization;

namespace Baseline
{
    /// <summary>The number culture under the older code's name, and the user interface culture the language command sets.</summary>
    public partial class BaselineSystem
    {
        public CultureInfo CustomCultureInfo => EnCultureInfo;

        public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentUICulture;
    }
}
