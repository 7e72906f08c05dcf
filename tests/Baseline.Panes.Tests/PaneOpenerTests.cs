using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.Items;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.PythonTools;
using Xunit;

/// <summary>
/// The ribbon's Python-pane buttons and the preparation gallery open their panes through the tool catalogue:
/// each finds its tool under the module key it names, and the tool's dock-pane id (Config.daml) gives the pane
/// that runs that tool. Opened behind the gate, as the command does once CheckBeforeOpen passes.
/// </summary>
public class PaneOpenerTests
{
    private static PythonTool Catalogue(string tool)
    {
        var tools = PythonTools.Instance.Tools;
        return new[] { tools.Input, tools.Advanced, tools.Bas2FM, tools.Validation, tools.Converter }
            .SelectMany(list => list!).Single(t => t.Tool == tool);
    }

    /// <summary>Opens a pane and returns it, after checking that it was closed before and is shown now.</summary>
    private static DockPane Opened(string dockPaneId, Action open)
    {
        var pane = FrameworkApplication.DockPaneManager.Find(dockPaneId);
        Assert.NotNull(pane);
        pane!.Hide();
        open();
        Assert.True(pane.IsVisible);
        return pane;
    }

    [Theory]
    [InlineData("AdvancedTools.ButtonCreateInitialWaterlevelTerrain", "initialwaterlevel")]
    [InlineData("AdvancedTools.ButtonCreateSmoothTransitions", "calibrationsections")]
    [InlineData("AdvancedTools.ButtonCreateSpecialElevationModel", "specialelevmodel")]
    [InlineData("AdvancedTools.ButtonFetch", "Strijklengtetool")]
    [InlineData("AdvancedTools.ButtonRaster1ToPoints5", "raster1x1points5x5")]
    [InlineData("AdvancedTools.ButtonBaseline5To7Converter", "Baseline5To7")]
    [InlineData("Models.ButtonDflowFlexMesh", "bas2fm")]
    [InlineData("Models.ButtonNetCdfToBas2Fm", "bas2fm2")]
    [InlineData("Models.ButtonApplyingSubgridMethod", "ApplyingSubgridMethod")]
    public void Button_OpensThePaneThatRunsItsTool(string button, string tool)
    {
        var item = (PythonPaneButton)Activator.CreateInstance(TestHost.AddIn.GetType("Baseline.AddIn.Toolbar." + button, true)!, true)!;

        var pane = Opened(Catalogue(tool).Dockpane, item.ShowPane);

        Assert.Equal(tool, Assert.IsAssignableFrom<PythonToolViewModel>(pane).PythonTool.Tool);
    }

    [Fact]
    public void PreparationGallery_ListsTheScriptsBetweenCreateAndCheckAndOpensTheirPanes()
    {
        var gallery = (Gallery)Activator.CreateInstance(TestHost.AddIn.GetType("Baseline.AddIn.Toolbar.Preparation.InlineGalleryPreparation", true)!, true)!;
        var scripts = new[] { "routes2lines", "pointsonline", "pointsonbridge", "getcrest", "gettoe", "breaklineInsidePolygon", "lines2routes",
            "numberroutes", "restructurepoints", "createbounds", "updatekenmerk", "cleandatabase", "createlists", "createlanduse" };
        var items = gallery.ItemCollection;

        Assert.Equal(scripts.Length + 2, items.Count);
        Assert.Equal("PaneAddVariantMeasureViewModel", Opened("Baseline_AddIn_Panels_PaneAddVariantMeasure", ((IPaneGalleryItem)items[0]).ShowPane).GetType().Name);
        Assert.Equal("PaneCheckVariantMeasureViewModel", Opened("Baseline_AddIn_Panels_PaneCheckVariantMeasure", ((IPaneGalleryItem)items[^1]).ShowPane).GetType().Name);
        for (int i = 0; i < scripts.Length; i++)
        {
            var tool = Catalogue(scripts[i]);
            var item = items[i + 1];
            Assert.Equal(tool.Name, item.Text);
            var pane = Opened(tool.Dockpane, ((IPaneGalleryItem)item).ShowPane);
            Assert.Equal(tool.Tool, Assert.IsAssignableFrom<PythonToolViewModel>(pane).PythonTool.Tool);
        }
    }
}
