/*
 * Checks that the D3LineVertices tool refuses to activate, and refuses to add labels, when the
 * active map has no terrain_edge_3d_lines or terrain_jump_3d_routes layers.
 */
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Mapping;
using Baseline.Logic.Functions;
using Baseline.Logic.Util;
using Xunit;

/// <summary>The 3D-line labels map tool's function (D3LineVertices) without 3D lines in the map.</summary>
public class MapToolJobTests
{
    [Fact]
    public async Task D3LineVertices_RefusesAMapWithout3DLines()
    {
        // A matching layer inside a layer parent is removed through that parent; otherwise the
        // layer itself is removed.
        MapView.Active!.Map.FindLayers("terrain_edge_3d_lines", true).ToList().ForEach(l => MapView.Active.Map.RemoveLayer(l.Parent as Layer ?? l));
        MapView.Active.Map.FindLayers("terrain_jump_3d_routes", true).ToList().ForEach(l => MapView.Active.Map.RemoveLayer(l.Parent as Layer ?? l));
        using var tool = new D3LineVertices();

        Assert.False(await tool.ActivateAsync(LocalSettings.TemplatesPath));
        // Even for a valid triangle, Add3DVerticeLabels returns false while those layers are
        // absent.
        Assert.False(tool.Add3DVerticeLabels(PolygonBuilder.CreatePolygon(new[] { new Coordinate2D(0, 0), new Coordinate2D(1, 0), new Coordinate2D(1, 1) })));
    }
}
