/*
 * Drives the 3D-line labels map tool through its non-public activation and sketch methods by
 * reflection, on a map the test sets up first. The first test writes two 3D lines into a new
 * variant and makes it active. It then activates the tool, waits for the label layer, completes a
 * sketch across one line and polls that layer until its labels appear. The second test removes the
 * 3D line layers and captures standard error around activation to read the refusal the tool shows.
 */
using System.Reflection;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Mapping;
using Baseline.Logic.Logic;
using Xunit;

/// <summary>The 3D-line labels map tool, activated and given a sketch as the framework does, on the active variant.</summary>
public class MapToolTests
{
    [Fact]
    public async Task MapTool3DLineLabels_LabelsEachVertexOfThe3DLinesTheSketchCrossesWithItsZ()
    {
        var variant = TestHost.NewVariant();
        using (var gdb = new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(variant.GdbPath))))
        using (var lines = gdb.OpenDataset<FeatureClass>("terrain_edge_3d_lines"))
        {
            // Each tuple is a start x and a z, and the line runs from (x, x, z) to (x + 10, x, z +
            // 0.75). The first line is (0,0,1.5) to (10,0,2.25), and the second lies far off near
            // (50,50).
            foreach (var (x, z) in new[] { (0.0, 1.5), (50.0, 7.0) })
            {
                using var buffer = lines.CreateRowBuffer();
                buffer[lines.GetDefinition().GetShapeField()] = PolylineBuilder.CreatePolyline(new[] { MapPointBuilder.CreateMapPoint(x, x, z), MapPointBuilder.CreateMapPoint(x + 10, x, z + 0.75) });
                lines.CreateRow(buffer).Dispose();
            }
        }
        Assert.NotNull(await VariantLogic.SetActiveVariantAsync(variant.Path));

        var tool = Activator.CreateInstance(TestHost.AddIn.GetType("Baseline.AddIn.Toolbar.Tools.MapTool3DLineLabels", true)!, true)!;
        // Finds a non-public instance method by name and invokes it with one argument; the caller
        // casts the result to the Task it returns.
        object? Call(string method, object argument) => tool.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(tool, new[] { argument });
        await (Task)Call("OnToolActivateAsync", false)!;
        // The tool doesn't wait for its activation, which adds the labels' layer.
        for (var i = 0; i < 100 && !MapView.Active!.Map.FindLayers("vertexCoordinates", true).Any(); i++)
            await Task.Delay(20);
        // The sketch is the segment x = 5 from y = -1 to 1, which crosses only the first line, at
        // (5,0), so only that line's two vertices should be labelled.
        Assert.True(await (Task<bool>)Call("OnSketchCompleteAsync", PolylineBuilder.CreatePolyline(new[] { new Coordinate2D(5, -1), new Coordinate2D(5, 1) }))!);

        var layer = Assert.IsType<FeatureLayer>(MapView.Active!.Map.FindLayers("vertexCoordinates", true).First());
        var labels = new List<string>();
        // Polls for about two seconds (100 passes of 20 ms) until both labels are read; each pass
        // starts from an empty list so that a partial read is not kept.
        for (int i = 0; i < 100 && labels.Count < 2; i++)
        {
            await Task.Delay(20);
            labels.Clear();
            // A search that throws a JSON or IO exception counts as not ready yet, and the poll
            // goes on.
            try
            {
                // The labels are written on the queued task, which the tool does not wait for.
                using var rows = layer.Search();
                while (rows.MoveNext()) labels.Add((string)rows.Current["label"]!);
            }
            catch (Exception e) when (e is System.Text.Json.JsonException or IOException) { labels.Clear(); }
        }
        // The labels 1.50 and 2.25 are the crossed line's vertex Z values with two decimals; the
        // far line's 7.00 and 7.75 must not appear.
        Assert.Equal(new[] { "1.50", "2.25" }, labels.OrderBy(l => l));
    }

    [Fact]
    public async Task MapTool3DLineLabels_ShowsItsRefusalOfAMapWithout3DLines()
    {
        // When a layer's parent is itself a layer, that parent group is removed; otherwise the
        // layer itself is removed.
        foreach (var name in new[] { "terrain_edge_3d_lines", "terrain_jump_3d_routes" })
            MapView.Active!.Map.FindLayers(name, true).ToList().ForEach(l => MapView.Active.Map.RemoveLayer(l.Parent as Layer ?? l));
        var tool = Activator.CreateInstance(TestHost.AddIn.GetType("Baseline.AddIn.Toolbar.Tools.MapTool3DLineLabels", true)!, true)!;
        var shown = new StringWriter();
        var error = Console.Error;

        // The stand-in's message box writes to standard error.
        Console.SetError(shown);
        try
        {
            await (Task)tool.GetType().GetMethod("OnToolActivateAsync", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(tool, new object[] { false })!;
        }
        finally
        {
            // Restored in finally so that a throwing activation does not leave standard error
            // captured for later tests.
            Console.SetError(error);
        }

        Assert.Contains("The 3D line layers (terrain_edge_3d_lines, terrain_jump_3d_routes) were not found in the active map", shown.ToString());
    }
}
