/*
 * Tests ConversionLogic.Convert for SWAN on a small variant. SwanVariant makes a variant from the
 * land template with one section polygon over the grid and a grid1 schematization whose grid.swn a
 * test may rewrite. Convert builds the rooster geodatabase in the .swn file's folder, writes each
 * pass file and the grid cells it reads back under that folder's geometry subfolder, and logs to
 * the variant log, which the tests read through TestData.Logs. Failure cases check the false
 * result, the logged reason and a rerun after a stop. Two more tests cover GetSwanInputInformation
 * and EsriGenerate.GenerateRoosPoint.
 */
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.DDL;
using ArcGIS.Core.Geometry;
using Baseline;
using Baseline.Logic;
using Baseline.Logic.Constants;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Logic;
using Baseline.Logic.Processing;
using Baseline.Logic.Util;
using Xunit;

/// <summary>
/// The SWAN conversion as its pane runs it (ConversionLogic.Convert): the rooster grid built by baswaq (the stand-in
/// installed from executables.zip, run through its batch file), the variant's data written as baswaq input and the
/// model files it makes read back; the bed levels stay empty, as Spatial Analyst refuses their interpolation on a
/// machine without its licence.
/// </summary>
public class SwanJobTests
{
    /// <summary>
    /// A regular grid at origin (1000, 2000), 300 by 200 metres in 3 by 2 meshes, so the cells are
    /// 100 m square. That gives 4 by 3 = 12 corner points and 6 cells. The bottom input grid
    /// repeats the same origin, counts and spacing.
    /// </summary>
    private const string Rectilinear = "PROJECT 'rhine' '01'\n\nCGRID REGULAR xpc=1000 ypc=2000 alpc=0. &\n 300 200 3 2 CIRCLE 36 0.05 1.0\nINPGRID BOTTOM REG 1000 2000 0 3 2 100 100\n";

    /// <summary>A variant with a section polygon over the grid and the SWAN schematization grid1 holding the input file.</summary>
    private static (Variant Variant, string Swn) SwanVariant()
    {
        var variant = DirectoryLogic.CreateVariantFromTemplate(TestData.Log, TestData.NewPath("variant"), SurfaceType.Land);
        // The section polygon spans x 900..1400 and y 1900..2300, so it covers the whole grid (x
        // 1000..1300, y 2000..2200) with a margin.
        TestData.AddRows(variant.GdbPath, "section_polygons", "POLYGON((900 1900,1400 1900,1400 2300,900 2300,900 1900))");
        // The schematization's folder models/swan/grid1 is where the .swn file is written; the
        // refusal test shows Convert checks that the file lies in it.
        Assert.True(VariantDataHelper.CreateSchematization(new DirectoryInfo(variant.Path), "grid1", ModelType.SWAN));
        var swn = Path.Combine(variant.Path, "models", "swan", "grid1", "grid.swn");
        File.WriteAllText(swn, Rectilinear);
        return (variant, swn);
    }

    [Fact]
    public async Task Convert_BuildsTheRoosterAndReadsBackBaswaqsModelFilesOfEachPassWithoutTheBedLevelsSpatialAnalystRefuses()
    {
        var (variant, swn) = SwanVariant();
        var log = LogLogic.CreateInVariant(variant.Path, "FunctionConversionModel");

        // The flag arguments are the same in most tests; only the obstacle test sets the second
        // flag to true.
        var result = await ConversionLogic.Convert(log, variant, new SwanData(swn), "grid1", swn, true, false, true, false, null, false, true);

        var folder = Path.GetDirectoryName(swn)!;
        var rooster = Path.Combine(folder, LocalSettings.Instance.BaswaqRgfTemplateGdb);
        // Twelve points, six cells and 4 + 3 grid lines follow from the 3 by 2 meshes: one line
        // per column of points and one per row.
        Assert.Equal(12, TestData.Shapes(rooster, "rooster_bp_punten").Count);
        Assert.Equal(6, TestData.Shapes(rooster, "rooster_ws_vlakken").Count);
        Assert.Equal(4 + 3, TestData.Shapes(rooster, "rooster_mn_lijnen").Count);
        // Files starting with roos, the kind GenerateRoosPoint reads in the last test, must not
        // remain in the schematization folder after the run.
        Assert.Empty(Directory.GetFiles(folder, "roos*"));
        // Each pass's run file is kept under the pass's name (a third pass needs flow-blocking lines); the grid cells
        // baswaq puts in the exported sections are read back into the input geodatabase.
        var geometry = Path.Combine(folder, "geometry");
        Assert.Equal(new[] { "grid1_embankment.fxw", "grid1_groyne.fxw" }, Directory.GetFiles(geometry, "*.fxw").Select(Path.GetFileName).OrderBy(n => n));
        // The six cells read back match the six grid cells, all of them inside the single section
        // polygon.
        Assert.Equal(6, TestData.Shapes(Path.Combine(geometry, "invoer.gdb"), "rekenroosterbegrenzing_vlakken").Count);
        var logs = TestData.Logs(variant.Path);
        Assert.Contains("Baswaq process successfully finished", logs);
        Assert.Contains("Observations2", logs);
        Assert.Contains("Spatial Analyst extension license is not available", logs);
        // The missing licence leaves bodemhoogte_punten empty without failing the conversion, so
        // the result is still true.
        Assert.Empty(TestData.Shapes(Path.Combine(geometry, "invoer.gdb"), "bodemhoogte_punten"));
        Assert.True(result);
    }

    [Fact]
    public async Task Convert_WithObstaclesOfAVariantWithoutElevatedLinesSkipsTheirLinesAndPoints()
    {
        var (variant, swn) = SwanVariant();
        // A 1D branch line across the middle of the grid, at y 2050 from x 950 to 1350.
        TestData.AddRows(variant.GdbPath, "branch_1d_lines", "LINESTRING(950 2050,1350 2050)");
        // routes2lines2 (a tool of the product's toolbox, only recorded here) makes no lines and points of no routes
        var elevation = Path.Combine(variant.GdbPath, "elevation");
        // Both elevated-line datasets are written as empty JSON datasets, with Rows [] and
        // NextObjectId 1. The lines carry NUMBER and TYPE; the points carry NUMBER, MEASURE and
        // the overflow event attributes as doubles.
        const string Head = "{\"Kind\":\"FeatureClass\",\"HasZ\":false,\"Wkid\":28992,\"Rows\":[],\"Indexes\":[],\"NextObjectId\":1,\"Fields\":[{\"Name\":\"OBJECTID\",\"Type\":\"OID\"},{\"Name\":\"Shape\",\"Type\":\"Geometry\"},{\"Name\":\"NUMBER\",\"Type\":\"Integer\"}";
        File.WriteAllText(Path.Combine(elevation, "elevated_line_lines.json"), Head + ",{\"Name\":\"TYPE\",\"Type\":\"Integer\"}],\"ShapeType\":\"Polyline\"}");
        File.WriteAllText(Path.Combine(elevation, "elevated_line_points.json"), Head
            + string.Concat(new[] { "MEASURE" }.Concat(ConversionTerms.OverlatenEventsAttributes).Select(a => ",{\"Name\":\"" + a + "\",\"Type\":\"Double\"}")) + "],\"ShapeType\":\"Point\"}");
        var log = LogLogic.CreateInVariant(variant.Path, "FunctionConversionModel");

        Assert.True(await ConversionLogic.Convert(log, variant, new SwanData(swn), "grid1", swn, true, true, true, false, null, false, true));

        // The empty point set makes Convert skip that baswaq step and log it instead of failing,
        // and the groyne pass file is still written.
        Assert.Contains("in_overlaat_p has 0 records. Invalid for baswaq. Skipping this step", TestData.Logs(variant.Path));
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(swn)!, "geometry", "grid1_groyne.fxw")));
    }

    [Fact]
    public async Task Convert_AfterAConversionThatStoppedExportsTheSectionsAgain()
    {
        var (variant, swn) = SwanVariant();
        // This second polygon, at x 2000..2100 and y 3000..3100, lies apart from the first, so
        // dissolving the sections gives two exterior rings.
        TestData.AddRows(variant.GdbPath, "section_polygons", "POLYGON((2000 3000,2100 3000,2100 3100,2000 3100,2000 3000))");
        var log = LogLogic.CreateInVariant(variant.Path, "FunctionConversionModel");

        // Two sections apart dissolve into two rings, which baswaq can't take: the conversion stops.
        Assert.False(await ConversionLogic.Convert(log, variant, new SwanData(swn), "grid1", swn, true, false, true, false, null, false, true));
        Assert.Contains("more than 1 exterior ring", TestData.Logs(variant.Path));
        // The section rows are cleared and the single covering polygon is added again, so the
        // rerun dissolves to one ring.
        GeoTools.DeleteRows(log, Path.Combine(variant.GdbPath, "models", "section_polygons"));
        TestData.AddRows(variant.GdbPath, "section_polygons", "POLYGON((900 1900,1400 1900,1400 2300,900 2300,900 1900))");

        Assert.True(await ConversionLogic.Convert(log, variant, new SwanData(swn), "grid1", swn, true, false, true, false, null, false, true));

        // Six cells in the read-back boundary show that the sections were exported again, not left
        // over from the stopped run.
        Assert.Equal(6, TestData.Shapes(Path.Combine(Path.GetDirectoryName(swn)!, "geometry", "invoer.gdb"), "rekenroosterbegrenzing_vlakken").Count);
    }

    [Fact]
    public async Task Convert_OfACurvilinearGridTurnsItsGrdFileIntoAnRgfFileBeforeTheRooster()
    {
        var (variant, swn) = SwanVariant();
        var folder = Path.GetDirectoryName(swn)!;
        // grid.grd holds the x values of the two point rows (three points each), then their y
        // values. That gives 6 points at x 1000..1200 and y 2000 and 2100, matching CGRID
        // CURVILINEAR 2 1.
        File.WriteAllText(Path.Combine(folder, "grid.grd"), "1000 1100 1200\n1000 1100 1200\n2000 2000 2000\n2100 2100 2100\n");
        File.WriteAllText(swn, "CGRID CURVILINEAR 2 1 CIRCLE 36\nREAD COOR 1. 'grid.grd' 4 0 1 FREE\n");
        var log = LogLogic.CreateInVariant(variant.Path, "FunctionConversionModel");

        await ConversionLogic.Convert(log, variant, new SwanData(swn), "grid1", swn, true, false, true, false, null, false, true);

        // grid.rgf appears beside the .swn file, and the rooster has (2 + 1) by (1 + 1) = 6
        // points.
        Assert.True(File.Exists(Path.Combine(folder, "grid.rgf")));
        Assert.Equal(6, TestData.Shapes(Path.Combine(folder, LocalSettings.Instance.BaswaqRgfTemplateGdb), "rooster_bp_punten").Count);
        Assert.Contains("Spatial Analyst extension license is not available", TestData.Logs(variant.Path));
    }

    [Fact]
    public async Task Convert_RefusesASwanFileOutsideItsSchematizationAndAMissingSchematization()
    {
        var (variant, swn) = SwanVariant();
        // A copy of grid.swn one level up, in models/swan, lies outside the grid1 schematization
        // folder.
        var outside = Path.Combine(variant.Path, "models", "swan", "grid.swn");
        File.Copy(swn, outside);
        var log = LogLogic.CreateInVariant(variant.Path, "FunctionConversionModel");

        Assert.False(await ConversionLogic.Convert(log, variant, new SwanData(outside), "grid1", outside, true, false, true, false, null, false, true));
        // grid2 was never created, so its schematization folder is missing.
        Assert.False(await ConversionLogic.Convert(log, variant, new SwanData(swn), "grid2", swn, true, false, true, false, null, false, true));

        var logs = TestData.Logs(variant.Path);
        Assert.Contains("SWAN file is not located in the model directory", logs);
        Assert.Contains("SWAN model grid2 directory structure does not exists", logs);
        // Neither refused run built a rooster geodatabase in grid1's folder.
        Assert.False(Directory.Exists(Path.Combine(Path.GetDirectoryName(swn)!, LocalSettings.Instance.BaswaqRgfTemplateGdb)));
    }

    [Fact]
    public void SwanInputInformation_SummarizesARectilinearGridAndTellsWhatIsInvalid()
    {
        var (_, swn) = SwanVariant();
        var bad = Path.Combine(Path.GetDirectoryName(swn)!, "bad.swn");
        // CGRID CURV followed by a single count gives only one grid dimension.
        File.WriteAllText(bad, "CGRID CURV 3\n");

        // The summary reports the rectilinear grid's mesh counts, 3 and 2, from its CGRID line.
        Assert.Contains("Gridsize (m, n): 3, 2", ConversionLogic.GetSwanInputInformation(new SwanData(swn)));
        Assert.Equal("No valid SWAN file selected", ConversionLogic.GetSwanInputInformation(null!));
        Assert.StartsWith("Invalid definition for curvilinear grid", ConversionLogic.GetSwanInputInformation(new SwanData(bad)));
    }

    [Fact]
    public void RoosterPoints_APointWithoutAnAttributeLineKeepsNoneOfThePreviousPointsValues()
    {
        var gdbPath = TestData.NewPath("rooster.gdb");
        Directory.CreateDirectory(Path.GetDirectoryName(gdbPath)!);
        using var gdb = SchemaBuilder.CreateGeodatabase(new FileGeodatabaseConnectionPath(new Uri(gdbPath)));
        var sr = SpatialReferenceBuilder.CreateSpatialReference(28992);
        var builder = new SchemaBuilder(gdb);
        var fields = new List<FieldDescription> { FieldDescription.CreateObjectIDField(), new("ID", FieldType.Integer), new("DEPTH", FieldType.Double) };
        builder.Create(new FeatureClassDescription("points", fields, new ShapeDescription(GeometryType.Point, sr)));
        Assert.True(builder.Build());
        var gen = Path.Combine(Path.GetDirectoryName(gdbPath)!, "roos-bp_p.gen");
        // Two points in generate form: id, x and y on each line, with END after the last.
        File.WriteAllText(gen, "1, 10, 10\n2, 20, 20\nEND\n");

        using var points = gdb.OpenDataset<FeatureClass>("points");
        // Attribute values are given for point 1 only, in the order of the field list (ID, DEPTH).
        EsriGenerate.GenerateRoosPoint(TestData.Log, gen, points, new Dictionary<int, string[]> { [1] = new[] { "1", "2.5" } }, new List<string> { "ID", "DEPTH" }, null);

        var data = FileStore.Read(FileStore.FindInWorkspace(FileStore.Normalize(gdbPath), "points")!);
        var depth = data.Fields.FindIndex(f => f.Name == "DEPTH");
        // Point 2 gets a null DEPTH, not the 2.5 of point 1 carried over.
        Assert.Equal(new[] { "2.5", null }, data.Rows.Select(r => r[depth]));
    }
}
