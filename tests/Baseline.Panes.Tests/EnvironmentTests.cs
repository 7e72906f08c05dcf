using Baseline.Logic;
using Baseline.Logic.PythonTools;
using Baseline.Logic.Util;
using Xunit;

/// <summary>
/// The Python environment jobs of the install pane (install, update, activate): Pro's conda and cmd.exe are their
/// stand-ins (stubs/ArcGISProPython), found on the PATH, with their environments in a folder of the test run.
/// The wheel is an empty file of the wheel's name, put in the installation folder as the installer does.
/// </summary>
public class EnvironmentTests
{
    private static readonly string Envs = Path.Combine(TestHost.Root, "conda", "envs");

    static EnvironmentTests()
    {
        var programs = Path.Combine(AppContext.BaseDirectory, "ArcGISProPython");
        Environment.SetEnvironmentVariable("PATH", programs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("CONDA_ENVS_PATH", Envs);
    }

    private static void PlaceWheels(params string[] versions)
    {
        foreach (var old in Directory.GetFiles(LocalSettings.Instance.InstallationPath, "*.whl"))
            File.Delete(old);
        foreach (var version in versions)
            File.WriteAllText(Path.Combine(LocalSettings.Instance.InstallationPath, $"baseline_tools-{version}-py3-none-any.whl"), "");
    }

    [Fact]
    public async Task Install_ClonesProsEnvironmentInstallsTheNewestWheelAndSwapsToIt()
    {
        PlaceWheels("7.9.0", "7.10.0");
        var log = LogLogic.Instance;
        Assert.True(await PythonEnvironment.CloneEnvironment(log));
        Assert.False(await PythonEnvironment.HasBaselineTools(log));

        // The install pane's run: with the Baseline tools missing from the cloned environment it asks for an update,
        // which installs.
        var pane = new Baseline.AddIn.Panels.GeneralDockpanes.PaneInstallEnvironmentViewModel();
        await pane.CheckPythonEnvrionment(new Version(3, 0, 0));
        Assert.Equal("Update", pane.InstallAction);
        Assert.True(await pane.RunAsync(log));

        Assert.True(await PythonEnvironment.HasBaselineTools(log));
        Assert.Equal(new Version(3, 0, 0), await PythonEnvironment.GetVersion(log));
        Assert.Contains("baseline-tools            7.10.0", File.ReadAllText(Path.Combine(Envs, "arcgispro-py3-baseline", "packages")));
        Assert.Equal("arcgispro-py3-baseline", File.ReadAllText(Path.Combine(Envs, "..", "active")).Trim());
        Assert.True(await PythonEnvironment.Activate(log));
    }

    [Fact]
    public async Task Install_WithoutAWheelFailsAndLogsWhereItLooked()
    {
        PlaceWheels();
        var folder = Directory.CreateDirectory(TestHost.NewPath("logs")).FullName;
        var log = LogLogic.Create(folder, "InstallEnvironment");

        Assert.False(await PythonEnvironment.InstallEnvironment(log));

        var text = File.ReadAllText(Path.Combine(folder, "InstallEnvironment.log"));
        Assert.Contains("Could not install Baseline wheel", text);
        Assert.Contains("could not install baseline wheel", text);
    }
}
