using ArcGIS.Core.Data;
using ArcGIS.Core.Data.DDL;
using ArcGIS.Core.Geometry;
using Xunit;

/// <summary>Rows of the Pro stand-in's store, written and read as the tests' data (shared with the panes' tests).</summary>
internal static partial class TestData
{
    public static void CreateTemplate(string gdbPath, params (string Dataset, string FeatureClass)[] featureClasses)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(gdbPath)!);
        using var gdb = SchemaBuilder.CreateGeodatabase(new FileGeodatabaseConnectionPath(new Uri(gdbPath)));
        var sr = SpatialReferenceBuilder.CreateSpatialReference(28992);
        var builder = new SchemaBuilder(gdb);
        foreach (var group in featureClasses.GroupBy(f => f.Dataset))
        {
            var dataset = new FeatureDatasetDescription(group.Key, sr);
            builder.Create(dataset);
            foreach (var (_, name) in group)
            {
                var fields = new List<FieldDescription> { FieldDescription.CreateObjectIDField(), FieldDescription.CreateStringField("NAME", 50) };
                builder.Create(dataset, new FeatureClassDescription(name, fields, new ShapeDescription(GeometryType.Polygon, sr)));
            }
        }
        Assert.True(builder.Build(), string.Join("; ", builder.ErrorMessages));
    }

    /// <summary>Adds rows with the given shapes (WKT) to a feature class of the store; text fields get "n" + object id.</summary>
    public static void AddRows(string gdbPath, string featureClass, params string[] shapes)
    {
        var file = FileStore.FindInWorkspace(FileStore.Normalize(gdbPath), featureClass)!;
        var data = FileStore.Read(file);
        foreach (var shape in shapes)
        {
            var id = data.NextObjectId++;
            data.Rows.Add(data.Fields.Select(f => f.Type == FieldType.OID ? id.ToString() : f.Type == FieldType.Geometry ? shape : "n" + id).ToList());
        }
        FileStore.Write(file, data);
    }

    /// <summary>The shapes of a feature class, as NetTopologySuite geometries.</summary>
    public static List<NetTopologySuite.Geometries.Geometry> Shapes(string gdbPath, string featureClass)
    {
        var data = FileStore.Read(FileStore.FindInWorkspace(FileStore.Normalize(gdbPath), featureClass)!);
        int shape = data.Fields.FindIndex(f => f.Type == FieldType.Geometry);
        return data.Rows.Select(r => new NetTopologySuite.IO.WKTReader().Read(r[shape])).ToList();
    }
}
