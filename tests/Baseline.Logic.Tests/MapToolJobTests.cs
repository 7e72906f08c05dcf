using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Mapping;
using Baseline.Logic;
using Baseline.Logic.Enums;
using Baseline.Logic.Functions;
using Baseline.Logic.Logic;
using Baseline.Logic.Util;
using Xunit;

/// <summary>The 3D-line labels map tool (Maptool3DLineLabels): activated on the templates, then given a sketch.</summary>
public class MapToolJobTests
{
    [Fact]
    public async Task D3LineVertices_LabelsEachVertexOfTheSketched3DLinesWithItsZ()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        TestData.AddRows(variant.GdbPath, "terrain_edge_3d_lines", "LINESTRING Z (0 0 1.5, 10 0 2.25)", "LINESTRING Z (50 50 7, 60 50 8)");
        Assert.NotNull(await VariantLogic.SetActiveVariantAsync(variant.Path));
        using var tool = new D3LineVertices();

        Assert.True(await tool.ActivateAsync(LocalSettings.TemplatesPath));
        Assert.True(tool.Add3DVerticeLabels(PolygonBuilder.CreatePolygon(new[] { new Coordinate2D(-1, -1), new Coordinate2D(11, -1), new Coordinate2D(11, 1), new Coordinate2D(-1, 1) })));

        var layer = Assert.IsType<FeatureLayer>(MapView.Active!.Map.FindLayers("vertexCoordinates", true).First());
        var labels = new List<string>();
        for (int i = 0; i < 100 && labels.Count < 2; i++)
        {
            await Task.Delay(20);
            labels.Clear();
            try
            {
                // The labels are written on the queued task, which the tool does not wait for.
                using var rows = layer.Search();
                while (rows.MoveNext()) labels.Add((string)rows.Current["label"]!);
            }
            catch (Exception e) when (e is System.Text.Json.JsonException or IOException) { labels.Clear(); }
        }
        Assert.Equal(new[] { "1.50", "2.25" }, labels.OrderBy(l => l));
    }

    [Fact]
    public async Task D3LineVertices_RefusesAMapWithout3DLines()
    {
        MapView.Active!.Map.FindLayers("terrain_edge_3d_lines", true).ToList().ForEach(l => MapView.Active.Map.RemoveLayer(l.Parent as Layer ?? l));
        MapView.Active.Map.FindLayers("terrain_jump_3d_routes", true).ToList().ForEach(l => MapView.Active.Map.RemoveLayer(l.Parent as Layer ?? l));
        using var tool = new D3LineVertices();

        Assert.False(await tool.ActivateAsync(LocalSettings.TemplatesPath));
        Assert.False(tool.Add3DVerticeLabels(PolygonBuilder.CreatePolygon(new[] { new Coordinate2D(0, 0), new Coordinate2D(1, 0), new Coordinate2D(1, 1) })));
    }
}
