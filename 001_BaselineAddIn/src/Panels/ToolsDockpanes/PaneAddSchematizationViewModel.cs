/*
 * Dock pane view model that adds a SWAN or SFINCS schematization grid to an existing variant
 * folder. Show activates the pane registered under the ID constant. GetLogAsync creates a log
 * inside the chosen folder. RunAsync checks the grid name, then the folder, and only then creates
 * the grid. Each refusal is logged as an error and returns false. RunAsync does its work on the
 * calling thread, not on the ArcGIS queued worker thread.
 */
using System.IO;
using System.Threading.Tasks;

using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Logic;

using log4net;

using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;

using MessageType = ArcGIS.Desktop.Internal.Framework.Controls.MessageType;

namespace Baseline.AddIn.Panels.ToolsDockpanes;
internal class PaneAddSchematizationViewModel : BaselineToolViewModel, IRunFunction
{
    private const string _dockPaneID = "Baseline_AddIn_Panels_PaneAddSchematization";
    /// <summary>
    /// SWAN is chosen by default; clearing this flag selects SFINCS.
    /// </summary>
    private bool _isSwan = true;
    private string _gridName = string.Empty;
    private string _folderPath = string.Empty;

    /// <summary>
    ///     Initializes a new instance of the <see cref="PaneAddSchematizationViewModel" /> class.
    /// </summary>
    protected PaneAddSchematizationViewModel()
    {
        Heading = "Add schematization";
        HelpId = "H4_6_4";
    }

    /// <summary>
    /// Show the DockPane.
    /// </summary>
    internal static void Show()
    {
        // Find returns null when no pane with this ID is registered, and then nothing is shown.
        DockPane? pane = FrameworkApplication.DockPaneManager.Find(_dockPaneID);
        if (pane == null)
        {
            return;
        }

        pane.Activate();
    }

    public bool IsSwan { get => _isSwan; set => SetProperty(ref _isSwan, value); }
    public string GridName { get => _gridName; set => SetProperty(ref _gridName, value); }
    public string FolderPath { get => _folderPath; set => SetProperty(ref _folderPath, value); }

    public Task<ILog?> GetLogAsync()
    {
        // The log is created in the variant at FolderPath under the conversion model function
        // name, and may be null, as the return type allows.
        var log = LogLogic.CreateInVariant(FolderPath, "FunctionConversionModel");
        return Task.FromResult(log);
    }

    public Task<bool> RunAsync(ILog log)
    {
        log.Start("Add Schematization", FolderPath);
        // Only two model types can come out of this pane: true maps to SWAN, false to SFINCS.
        var type = IsSwan ? ModelType.SWAN : ModelType.SFINCS;
        // A null or empty grid name is rejected before the folder is validated, so the folder is
        // never touched in that case.
        if (string.IsNullOrEmpty(GridName))
        {
            log.Message("There is no Name Grid specified", MessageType.Error);
            return Task.FromResult(false);
        }

        // The folder must validate as an input variant, and the validation message is appended to
        // the logged error.
        var validation = ValidationLogic.ValidateDirectory(FolderPath, VariantType.Input);
        if (validation.Success == false)
        {
            log.Message("Input directory is not valid, " + validation.Message, MessageType.Error);
            return Task.FromResult(false);
        }

        var info = new DirectoryInfo(FolderPath);
        // Runs synchronously, so the returned task is already complete. An existing grid, or a type
        // the variant's folders have no place for, is refused.
        if (!VariantDataHelper.CreateSchematization(info, GridName, type))
        {
            log.Message($"{type} schematization named {GridName} could not be added for variant stored at {FolderPath}", MessageType.Error);
            return Task.FromResult(false);
        }
        // Success is logged with the default message type, and the result is true.
        log.Message($"{type} schematization named {GridName} added for variant stored at {FolderPath}");
        return Task.FromResult(true);
    }
}
