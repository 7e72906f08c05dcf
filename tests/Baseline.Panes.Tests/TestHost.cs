using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using ArcGIS.Desktop.Core.Geoprocessing;
using ArcGIS.Desktop.Mapping;
using Baseline.Controls.Common.ViewModels;
using Baseline.Controls.Controls.Items;
using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.Util;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The add-in on the Pro stand-in: a fresh temporary user folder (settings, log, templates), the installed
/// toolbox file where LocalSettings.ToolboxPath points (its tools answer with the parameters they were given),
/// and the add-in's panes made from their class names as the framework makes them from Config.daml.
/// </summary>
internal static class TestHost
{
    public static string Root { get; } = Path.Combine(Path.GetTempPath(), "baseline-panes-tests-" + Guid.NewGuid().ToString("N")[..8]);

    public static Assembly AddIn { get; } = typeof(Baseline.AddIn.Panels.PythonToolsDockpanes.BatchPane).Assembly;

    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Root, "localappdata")).FullName);
        InstallToolbox();
        Directory.CreateDirectory(LocalSettings.Instance.InstallationPath);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "templates.zip"), LocalSettings.Instance.InstalledTemplatesPath, true);
        UserDataHelper.InstallUserData();
    }

    public static void InstallToolbox()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(LocalSettings.Instance.ToolboxPath)!);
        File.WriteAllText(LocalSettings.Instance.ToolboxPath, "");
    }

    /// <summary>A new, not yet existing path under the test root.</summary>
    public static string NewPath(string name) => Path.Combine(Root, "work", Guid.NewGuid().ToString("N")[..8], name);

    public static Variant NewVariant() => DirectoryLogic.CreateVariantFromTemplate(LogLogic.Instance, NewPath("variant"), SurfaceType.Land);

    /// <summary>The pane's view model, made as the framework makes it (its constructor may be protected).</summary>
    public static PythonToolViewModel Pane(string name) =>
        (PythonToolViewModel)Activator.CreateInstance(AddIn.GetType("Baseline.AddIn.Panels.PythonToolsDockpanes." + name, true)!, true)!;

    /// <summary>
    /// Sets a pane input as its view binds it, from "Property=value": a list item as "Property[i]=value", a layer
    /// picked from the map's list as "Property=layer:name".
    /// </summary>
    public static void Set(object pane, string input)
    {
        var (name, value) = (input[..input.IndexOf('=')], input[(input.IndexOf('=') + 1)..]);
        if (name.EndsWith(']'))
        {
            var items = (List<CheckBoxItem>)pane.GetType().GetProperty(name[..name.IndexOf('[')])!.GetValue(pane)!;
            items[int.Parse(name[(name.IndexOf('[') + 1)..^1])].Enabled = bool.Parse(value);
            return;
        }
        var property = pane.GetType().GetProperty(name)!;
        var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        property.SetValue(pane, type == typeof(BaselineComboItem)
            ? new BaselineComboItem(value[6..], new FeatureLayer { Name = value[6..] })
            : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
    }

    /// <summary>The runs of the toolbox's tools that reached the host since the given count of runs.</summary>
    public static List<(string Tool, IReadOnlyList<string> Values)> ToolboxRuns(int since) =>
        Geoprocessing.History.Skip(since).Where(r => r.Tool.StartsWith(LocalSettings.Instance.ToolboxPath)).ToList();
}
