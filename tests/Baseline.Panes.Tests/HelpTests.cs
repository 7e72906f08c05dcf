using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.PythonTools;
using Baseline.Logic.Util;
using Xunit;

/// <summary>
/// Help and data protocol: the documents HelpLogic opens from the installation's Help folder, the help at the named
/// destination of the pane's help id (the browser that shows them is the host's).
/// </summary>
public class HelpTests
{
    private static readonly string[] CSharpPanes =
    {
        "PaneAddSchematizationViewModel", "PaneAddVariantMeasureViewModel", "PaneAssimilateMeasureViewModel", "PaneCheckVariantMeasureViewModel",
        "PaneClipViewModel", "PaneConversionToSwanViewModel", "PaneMergeLandSeaViewModel", "PaneSelectVariantViewModel",
        "PaneSetProjectionViewModel", "BatchDockpanes.PaneBatchFunctionsViewModel",
    };

    [Fact]
    public void EveryPanesHelpIdIsANamedDestinationOfTheShippedHelp()
    {
        var help = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Help", "Baseline7_Help.pdf"));
        var tools = PythonTools.Instance.Tools;
        var ids = new[] { tools.Input, tools.Advanced, tools.Bas2FM, tools.Validation, tools.Converter }.SelectMany(list => list!).Select(t => t.HelpId)
            .Concat(CSharpPanes.Select(name => TestHost.AddIn.GetType("Baseline.AddIn.Panels.ToolsDockpanes." + name, true)!)
                .Select(t => ((BaselineToolViewModel)Activator.CreateInstance(t, true)!).HelpId))
            .ToList();

        Assert.True(ids.Count > 30);
        Assert.All(ids, id => Assert.Contains("/" + id + " [", help));
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "Help", "Baseline7_Dataprotocol.pdf")));
    }
}
