/*
 * Checks the LocalSettings singleton and the PythonTools catalogue. A property set on the
 * singleton must reach the settings file at once, where a new LocalSettings instance reads it
 * back. Without an installation the settings report default values and template paths. The
 * catalogue is looked up by module and tool name.
 */
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;
using Baseline.Logic.Util;
using Xunit;

public class SettingsAndCatalogueTests
{
    [Fact]
    public void LocalSettings_WritesValuesBackToTheSettingsFile()
    {
        var settings = LocalSettings.Instance;
        var folder = TestData.NewPath("data");

        settings.Projection = 4326;
        settings.DataDirectory = folder;

        // A second instance reads the settings from disk, so equal values show the setters wrote
        // them there.
        var reread = new LocalSettings();
        Assert.Equal(4326, reread.Projection);
        Assert.Equal(folder, reread.DataDirectory);
        Assert.Contains("Projection", File.ReadAllText(LocalSettings.SettingsPath));
        // Puts the projection back to 28992 for the tests that follow.
        settings.Projection = 28992;
    }

    [Fact]
    public void LocalSettings_WithoutInstallationUsesDefaults()
    {
        var settings = LocalSettings.Instance;

        Assert.Equal("Not installed", settings.Version);
        Assert.Equal(LocalSettings.UserInstallPath, settings.InstallationPath);
        // The template path depends on variant type and surface: a land variant uses
        // templates/variant and a sea measure templates/measure_sea, each ending in baseline.gdb.
        Assert.EndsWith(Path.Combine("templates", "variant", "baseline.gdb"), settings.GetTemplateDatasetPath(Baseline.Logic.VariantType.Variant, Baseline.Logic.Enums.SurfaceType.Land));
        Assert.EndsWith(Path.Combine("templates", "measure_sea", "baseline.gdb"), settings.GetTemplateDatasetPath(Baseline.Logic.VariantType.Measure, Baseline.Logic.Enums.SurfaceType.Sea));
    }

    [Fact]
    public void PythonTools_FindsToolsByModuleAndName()
    {
        var tools = PythonTools.Instance;

        Assert.Equal("protocolcheck", tools.Get(PythonModule.Validation, "protocolcheck").Tool);
        Assert.Equal("bas2fm2", tools.Get(PythonModule.Bas2FM, "bas2fm2").Tool);
        // An unknown name neither throws nor returns null: it gives an entry with an empty Tool
        // and the name Invalid Tool.
        var unknown = tools.Get(PythonModule.Validation, "nosuchtool");
        Assert.Equal("", unknown.Tool);
        Assert.Equal("Invalid Tool", unknown.Name);
        // bas2fm2 is also found under the Nhi module.
        Assert.Equal("bas2fm2", tools.Get(PythonModule.Nhi, "bas2fm2").Tool);
    }
}
