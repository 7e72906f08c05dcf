/*
 * Checks the help wiring. Every pane's help id, from the Python tool lists and from the C# pane
 * view models, must appear as a named destination in the shipped help PDF. The two help buttons
 * and OpenHelpPdf must hand file URLs of the installed PDFs to the browser. That browser is a
 * shell script named msedge put first on PATH, which appends each argument it gets to a file; the
 * test restores PATH and then polls that file.
 */
using System.Reflection;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Logic;
using Baseline.Logic.PythonTools;
using Baseline.Logic.Util;
using Xunit;

/// <summary>
/// Help and data protocol: the documents HelpLogic opens from the installation's Help folder, the help at the named
/// destination of the pane's help id (the browser that shows them is the host's).
/// </summary>
public class HelpTests
{
    /// <summary>
    /// View model names under the ToolsDockpanes namespace; the batch pane carries its subnamespace
    /// prefix.
    /// </summary>
    private static readonly string[] CSharpPanes =
    {
        "PaneAddSchematizationViewModel", "PaneAddVariantMeasureViewModel", "PaneAssimilateMeasureViewModel", "PaneCheckVariantMeasureViewModel",
        "PaneClipViewModel", "PaneConversionToSwanViewModel", "PaneMergeLandSeaViewModel", "PaneSelectVariantViewModel",
        "PaneSetProjectionViewModel", "BatchDockpanes.PaneBatchFunctionsViewModel",
    };

    [Fact]
    public void EveryPanesHelpIdIsANamedDestinationOfTheShippedHelp()
    {
        // The PDF is read as text, so destination names can be searched for as plain strings.
        var help = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Help", "Baseline7_Help.pdf"));
        var tools = PythonTools.Instance.Tools;
        // Help ids of all five Python tool lists, followed by those of the C# panes, each created
        // and read as a BaselineToolViewModel.
        var ids = new[] { tools.Input, tools.Advanced, tools.Bas2FM, tools.Validation, tools.Converter }.SelectMany(list => list!).Select(t => t.HelpId)
            .Concat(CSharpPanes.Select(name => TestHost.AddIn.GetType("Baseline.AddIn.Panels.ToolsDockpanes." + name, true)!)
                .Select(t => ((BaselineToolViewModel)Activator.CreateInstance(t, true)!).HelpId))
            .ToList();

        // Requiring more than 30 ids keeps empty lists from letting the next check pass with
        // nothing to check.
        Assert.True(ids.Count > 30);
        // A named destination appears in the PDF text as a slash, the id, a space and an opening
        // bracket.
        Assert.All(ids, id => Assert.Contains("/" + id + " [", help));
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "Help", "Baseline7_Dataprotocol.pdf")));
    }

    [Fact]
    public void HelpButtonsAndAPanesHelpHandTheInstalledDocumentsToTheBrowser()
    {
        // The browser is this test's own msedge, which notes what it is handed.
        var browser = Directory.CreateDirectory(TestHost.NewPath("browser")).FullName;
        var opened = Path.Combine(browser, "opened.txt");
        // The script appends its first argument as one line to opened.txt; it is made executable
        // so the PATH lookup can run it.
        File.WriteAllText(Path.Combine(browser, "msedge"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
        File.SetUnixFileMode(Path.Combine(browser, "msedge"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + path);
        try
        {
            foreach (var button in new[] { "ButtonHelp", "ButtonDataProtocol" })
            {
                var click = TestHost.AddIn.GetType("Baseline.AddIn.Toolbar.Help." + button, true)!;
                // OnClick is nonpublic, so it is invoked by reflection on a newly created button.
                click.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(Activator.CreateInstance(click, true), null);
            }
            // A pane's help button (BaselineRunFunction) opens the help at the pane's help id.
            HelpLogic.OpenHelpPdf("Baseline7_Help.pdf", "dest_5_1_2");
        }
        finally { Environment.SetEnvironmentVariable("PATH", path); }

        // Polls up to 100 times at 100 ms, about 10 seconds in all, until opened.txt holds all
        // three lines.
        for (var i = 0; i < 100 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 3); i++)
            Thread.Sleep(100);
        var help = Path.Join(LocalSettings.Instance.InstallationPath, "Help");
        // Order() sorts the lines, so the launches may write them in any order; the help id is
        // passed as #nameddest= after the file URL.
        Assert.Equal(new[] { "file://" + help + "/Baseline7_Dataprotocol.pdf", "file://" + help + "/Baseline7_Help.pdf",
            "file://" + help + "/Baseline7_Help.pdf#nameddest=dest_5_1_2" }, File.ReadAllLines(opened).Order());
    }
}
