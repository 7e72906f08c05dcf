using System.Runtime.CompilerServices;
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.DDL;
using ArcGIS.Core.Geometry;
using Baseline.Logic;
using Baseline.Logic.Enums;
using Baseline.Logic.Helpers;
using Baseline.Logic.Util;
using log4net;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The user's data folder (settings, log, templates) is a fresh temporary folder for the test run;
/// the variant and measure templates hold a few feature classes of the data protocol.
/// </summary>
internal static partial class TestData
{
    public static string Root { get; } = Path.Combine(Path.GetTempPath(), "baseline-logic-tests-" + Guid.NewGuid().ToString("N")[..8]);

    [ModuleInitializer]
    internal static void Init()
    {
        // The folder must exist: the special folder is empty otherwise.
        var localAppData = Directory.CreateDirectory(Path.Combine(Root, "localappdata")).FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", localAppData);
        // The installed toolbox (not in the repository): the Pro stand-in answers its tools with the parameters given.
        Directory.CreateDirectory(Path.GetDirectoryName(LocalSettings.Instance.ToolboxPath)!);
        File.WriteAllText(LocalSettings.Instance.ToolboxPath, "");
        // The installer puts templates.zip and executables.zip in the installation folder; the module start installs the user data from it.
        Directory.CreateDirectory(LocalSettings.Instance.InstallationPath);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "templates.zip"), LocalSettings.Instance.InstalledTemplatesPath, true);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "executables.zip"), LocalSettings.Instance.InstalledExecutablesPath, true);
        UserDataHelper.InstallUserData();
        // Measures get their erase classes from the lists tool; the tests' measures have one.
        using var gdb = new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(LocalSettings.Instance.GetTemplateDatasetPath(VariantType.Measure, SurfaceType.Land))));
        var sr = SpatialReferenceBuilder.CreateSpatialReference(28992);
        var builder = new SchemaBuilder(gdb);
        var fields = new List<FieldDescription> { FieldDescription.CreateObjectIDField(), FieldDescription.CreateStringField("NAME", 50) };
        builder.Create(new FeatureDatasetDescription("erase_polygons", sr), new FeatureClassDescription("erase_section_polygons", fields, new ShapeDescription(GeometryType.Polygon, sr)));
        Assert.True(builder.Build(), string.Join("; ", builder.ErrorMessages));
    }

    public static ILog Log => LogLogic.Instance;

    /// <summary>A new, not yet existing folder path under the test root.</summary>
    public static string NewPath(string name) => Path.Combine(Root, "work", Guid.NewGuid().ToString("N")[..8], name);

    /// <summary>The text of the log files in a variant's logs folder.</summary>
    public static string Logs(string variantPath) =>
        string.Join("\n", Directory.GetFiles(Path.Combine(variantPath, "metainfo", "logs")).Select(File.ReadAllText));
}
