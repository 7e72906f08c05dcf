using System.Reflection;
using System.Runtime.CompilerServices;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Mapping.Events;
using Baseline.Logic.Util;
using Xunit;

/// <summary>The add-in module's start, as the framework calls Initialize when it loads the add-in.</summary>
public class ModuleTests
{
    [Fact]
    public void Start_InstallsTheUserDataThenSetsTheStatesWithOnlyTheBasicLicenceOn()
    {
        File.Copy(Path.Combine(AppContext.BaseDirectory, "executables.zip"), LocalSettings.Instance.InstalledExecutablesPath, true);
        Directory.Delete(LocalSettings.TemplatesPath, true);
        FrameworkApplication.State.Activate("BaselineSpatialAnalyst");

        // Made without its constructor, which only makes the WPF overlay showing the active variant.
        var type = TestHost.AddIn.GetType("Baseline.AddIn.BaselineModule", true)!;
        var module = RuntimeHelpers.GetUninitializedObject(type);
        Assert.True((bool)type.GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(module, null)!);
        Assert.True(FrameworkApplication.State.Contains("BaselineCompatibleProVersion"));

        // The user data is installed on a thread of its own; the states follow it, the extensions' last.
        for (var i = 0; i < 100 && FrameworkApplication.State.Contains("BaselineSpatialAnalyst"); i++)
            Thread.Sleep(100);
        Assert.True(FrameworkApplication.State.Contains("BaselineFilesCopied"));
        Assert.True(Directory.Exists(LocalSettings.Instance.InputModuleGdbPath));
        Assert.NotEmpty(Directory.GetFiles(LocalSettings.ExecutablesPath, "*", SearchOption.AllDirectories));
        Assert.True(FrameworkApplication.State.Contains("BaselineBasicLicense"));
        Assert.False(FrameworkApplication.State.Contains("BaselineStandardLicense"));
        Assert.False(FrameworkApplication.State.Contains("Baseline3DAnalyst"));

        // Removing the active variant's layer clears the active variant. The overlay's handler (WPF) is taken off.
        var overlay = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), module, "ProjectItemsChanged");
        ProjectItems.ActiveItemChanged -= overlay;
        ProjectItems.ActiveNameChanged -= overlay;
        ProjectItems.ActiveName = "variantA";
        LocalSettings.Instance.ActiveVariant = Path.Combine(TestHost.Root, "variantA");
        LayersRemovedEvent.Publish(new LayerEventsArgs { Layers = new[] { new FeatureLayer { Name = "Map - variantA" } } });
        Assert.Equal(string.Empty, LocalSettings.Instance.ActiveVariant);
    }
}
