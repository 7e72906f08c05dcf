// Stand-in for Geoprocessing.MakeValueString (ArcGIS Pro SDK): one tool argument as its text value, as
// MakeValueArray gives each.
namespace ArcGIS.Desktop.Core.Geoprocessing
{
    public static partial class Geoprocessing
    {
        public static string MakeValueString(object? value) => Text(value);
    }
}
