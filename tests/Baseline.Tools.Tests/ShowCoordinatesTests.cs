/*
 * Builds a fresh file geodatabase with a visible break line, a visible terrain-jump route and a
 * hidden line, drives ToolShowCoordinates through a click and a dragged rectangle, and reads back
 * the vertexCoordinates point class it writes to the scratch geodatabase. Lines are placed at map
 * points taken from screen pixels, so which lines the rectangle overlaps is fixed in pixels.
 */
using System;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Tools.Tests
{
    /// <summary>
    /// The 3D-line coordinates map tool (its Enabled waits for the extension, which this machine does not enable; the
    /// test starts behind it): picked, it makes the vertexCoordinates class in the scratch geodatabase; the dragged
    /// rectangle gives one point per vertex of each visible break line or terrain-jump route it overlaps, labelled with
    /// the vertex's elevation.
    /// </summary>
    [Collection("Tools")]
    public class ShowCoordinatesTests
    {
        /// <summary>
        /// Writes the feature class as a tab-separated text file: a header line, a field line, then
        /// one row per WKT with OBJECTID counted from 1. It then opens that file through the
        /// file-geodatabase factory.
        /// </summary>
        private static IFeatureClass Lines(string gdb, string name, params string[] wkt)
        {
            Directory.CreateDirectory(gdb);
            File.WriteAllLines(Path.Combine(gdb, name + ".fc"), new[] { "#FEATURECLASS\tgeometry=Polyline\tsrid=28992\thasZ=1\tshape=Shape", "OBJECTID:OID\tShape:Geometry" }
                .Concat(wkt.Select((w, i) => (i + 1) + "\t" + w)));
            var workspace = (IFeatureWorkspace)new FileGDBWorkspaceFactoryClass().OpenFromFile(gdb, 0);
            return workspace.OpenFeatureClass(name);
        }

        private static string Line(IPoint a, IPoint b, params double[] z)
        {
            // Adds a middle vertex halfway between a and b, and writes with the invariant culture
            // so decimals use a point on any locale.
            return FormattableString.Invariant($"LINESTRING Z ({a.X} {a.Y} {z[0]}, {(a.X + b.X) / 2} {(a.Y + b.Y) / 2} {z[1]}, {b.X} {b.Y} {z[2]})");
        }

        [Fact]
        public void DraggedRectangleLabelsEachVertexOfTheVisible3DLinesItOverlaps()
        {
            var system = Stand.Start();
            var gdb = Path.Combine(Stand.Root, Guid.NewGuid().ToString("N").Substring(0, 8), "lines.gdb");
            var map = system.MapHelper;
            Func<int, int, IPoint> at = (x, y) => map.GetMapPoint(x, y);
            map.AddFeatureLayer(Lines(gdb, DataProtocol.Breaklines.DatasetName, Line(at(200, 300), at(400, 300), 1.5, 2.345, -0.5)), DataProtocol.Breaklines.DatasetName, true, true);
            map.AddFeatureLayer(Lines(gdb, DataProtocol.TerrainJumpsRoutes.DatasetName, Line(at(800, 800), at(900, 900), 7, 8, 9)), DataProtocol.TerrainJumpsRoutes.DatasetName, true, true);
            // Lies inside the rectangle at y 320, but is added with false where the others pass
            // true, and its elevation 3 must not appear among the labels.
            var hidden = map.AddFeatureLayer(Lines(gdb, "hidden", Line(at(200, 320), at(400, 320), 3, 3, 3)), DataProtocol.Breaklines.DatasetName, false, true);

            var tool = new ToolShowCoordinates();
            tool.OnCreate(Stand.Application);
            var boxes = MessageBoxes.Answer(() =>
            {
                tool.OnClick();
                // The drag spans pixels (100, 100) to (300, 500): it overlaps the break line at y
                // 300, x 200 to 400, and misses the route at 800 to 900.
                tool.OnMouseDown(1, 0, 100, 100);
                tool.OnMouseMove(1, 0, 300, 500);
                tool.OnMouseUp(1, 0, 300, 500);
            });
            Assert.Empty(boxes);

            var vertices = Assert.Single(map.ReturnLayers(new System.Collections.Generic.List<string> { "vertexCoordinates" })).FeatureClass;
            Assert.Equal(Path.Combine(GdbWorkspaceHelper.ReturnFileGdbDefaultScratchWorkspace().PathName, "vertexCoordinates"), FeatureClassHelper.GetPathName(vertices));
            var labels = new System.Collections.Generic.List<string>();
            var cursor = vertices.Search(null, false);
            for (var feature = cursor.NextFeature(); feature != null; feature = cursor.NextFeature())
            {
                labels.Add((string)feature.get_Value(vertices.FindField("label")));
                Assert.Equal(esriGeometryType.esriGeometryPoint, feature.Shape.GeometryType);
            }
            // Labels have two decimals in vertex order, so 2.345 gives 2.35; the vertex at x 400
            // is labelled even though it lies outside the rectangle.
            Assert.Equal(new[] { "1.50", "2.35", "-0.50" }, labels);
        }
    }
}
