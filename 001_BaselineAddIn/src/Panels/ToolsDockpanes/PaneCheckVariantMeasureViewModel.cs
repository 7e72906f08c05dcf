/*
 * Dock pane view model that checks a variant or measure folder, with separate toggles for the
 * content check and the protocol check. Both checks are on by default. RunAsync passes the folder
 * and both toggles to CheckFunction and returns its success flag.
 */
using System;
using System.Threading.Tasks;

using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic;
using Baseline.Logic.Extensions;
using Baseline.Logic.Functions;

using log4net;

using ArcGIS.Core.Data;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Threading.Tasks;

namespace Baseline.AddIn.Panels.ToolsDockpanes;
internal class PaneCheckVariantMeasureViewModel : BaselineToolViewModel, IRunFunction
{
    private const string _dockPaneID = "Baseline_AddIn_Panels_PaneCheckVariantMeasure";
    /// <summary>
    /// Stays null until the view sets it, and is handed to CheckFunction unchanged.
    /// </summary>
    private string _inputVariant;
    private bool _contentCheck = true;
    private bool _protocolCheck = true;

    public PaneCheckVariantMeasureViewModel()
    {
        Heading = "Check variant or measure";
        HelpId = "AB";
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

    public bool ContentCheck
    {
        get => _contentCheck;
        set => SetProperty(ref _contentCheck, value);
    }

    public bool ProtocolCheck
    {
        get => _protocolCheck;
        set => SetProperty(ref _protocolCheck, value);
    }


    public Task<ILog?> GetLogAsync()
    {
        // The shared application log is returned, not a log stored in the variant.
        return Task.FromResult<ILog?>(LogLogic.Instance);
    }

    public async Task<bool> RunAsync(ILog log)
    {
        // The log argument is not passed to CheckFunction, and the work is not moved onto
        // QueuedTask; it runs on the caller's context. The protocol toggle comes before the
        // content toggle in the argument list.
        var function = new CheckFunction(InputVariant, ProtocolCheck, ContentCheck);
        var result = await function.Run();
        return result.Succesful;
    }
}
