/*
 * Builds a backslash-separated path from a layer's name and the names of the layers that contain
 * it, outermost first.
 */
using ArcGIS.Desktop.Mapping;

namespace Baseline.Logic.Extensions;

public static class LayerExtensions
{
    /// <summary>
    /// Gets the path of the layer.
    /// </summary>
    /// <param name="layer"><see cref="Layer"/></param>
    /// <returns></returns>
    public static string GetLayerPath(this Layer layer)
    {
        var path = string.Empty;

        if (layer.Parent != null)
        {
            // The parent chain is walked recursively, and each ancestor layer returns its own
            // ancestors' names followed by a backslash and its name; for layer C in group B in
            // group A this yields \A\B.
            path += layer.Parent.GetLayerPath(path);
        }

        // Trim drops the leading backslash, so the example gives A\B\C.
        return (path + "\\" + layer.Name).Trim('\\');
    }
    private static string GetLayerPath(this ILayerContainer layerContainer, string path)
    {
        if (layerContainer is Layer layer)
        {
            if (layer.Parent != null)
            {
                path += layer.Parent.GetLayerPath(path);
            }

            return path + "\\" + layer.Name;
        }

        // A container that is not a Layer, such as the map, adds nothing and ends the recursion.
        return string.Empty;
    }
}
