// Stand-in for internal namespaces of the ArcGIS Pro SDK that the add-in imports: the message-type
// enum of the framework controls and the IsNullOrEmpty extension.
namespace ArcGIS.Desktop.Internal.Framework.Controls
{
    public enum MessageType { Info, Information, Success, Warning, Error, Value, Data, OK, Transparent }
}

namespace ArcGIS.Desktop.Internal.Mapping
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T>? source) => source == null || !source.Any();
    }
}

namespace ArcGIS.Core.Internal.Geometry
{
    public static class GeometryInternal { }
}
