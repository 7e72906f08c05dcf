/*
 * Dock pane view model that runs the measure assimilation function on one input variant folder,
 * with an option to skip the protocol step. GetLogAsync creates a log inside that variant.
 * RunAsync builds AssimilateFunction with that log and the two settings. It runs the function on
 * the ArcGIS Pro worker thread and returns the function's success flag.
 */
using System;
using System.Threading.Tasks;

using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Functions;
using Baseline.Logic.Logic;

using log4net;

using ArcGIS.Core.Data;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;

namespace Baseline.AddIn.Panels.ToolsDockpanes;
internal class PaneAssimilateMeasureViewModel : BaselineToolViewModel, IRunFunction
{
    private const string _dockPaneID = "Baseline_AddIn_Panels_PaneAssimilateMeasure";
    private string _inputVariant = string.Empty;
    /// <summary>
    /// The protocol step is skipped by default.
    /// </summary>
    private bool _skipProtocol = true;

    public PaneAssimilateMeasureViewModel()
    {
        Heading = "Assimilate measures";
        HelpId = "H4_4_2";
    }

    /// <summary>
    /// Show the DockPane.
    /// </summary>
    internal static void Show()
    {
        DockPane? pane = FrameworkApplication.DockPaneManager.Find(_dockPaneID);
        if (pane == null)
        {
            return;
        }

        pane.Activate();
    }

    public string InputVariant
    {
        get => _inputVariant;
        set => SetProperty(ref _inputVariant, value);
    }

    public bool SkipProtocol
    {
        get => _skipProtocol;
        set => SetProperty(ref _skipProtocol, value);
    }

    public Task<ILog?> GetLogAsync()
    {
        // The log lives in the variant named by InputVariant and may be null, as the return type
        // allows.
        var log = LogLogic.CreateInVariant(InputVariant, "FunctionAssimilateMeasures");
        return Task.FromResult(log);
    }

    public Task<bool> RunAsync(ILog log)
    {
        // The lambda is async, so QueuedTask.Run unwraps it and its task completes only when the
        // function's Run has finished.
        return QueuedTask.Run(async () =>
        {
            var function = new AssimilateFunction(log, InputVariant, SkipProtocol);
            var result = await function.Run();
            return result.Succesful;
        });
    }
}
