/*
 * Dock pane view model that creates a new variant or measure folder from a template, using the
 * bound name, variant type and surface type. The new folder's path is Directory joined with
 * VariantName. GetLogAsync returns the shared application log rather than one stored in a variant.
 * RunAsync does the work on the ArcGIS Pro queued worker thread. It turns a null template or any
 * exception into a false result, with an error message in the log.
 */
using System;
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
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;

using Baseline.Logic.Enums;

using MessageType = ArcGIS.Desktop.Internal.Framework.Controls.MessageType;

namespace Baseline.AddIn.Panels.ToolsDockpanes;
internal class PaneAddVariantMeasureViewModel : BaselineToolViewModel, IRunFunction
{
    private const string _dockPaneID = "Baseline_AddIn_Panels_PaneAddVariantMeasure";
    private SurfaceType _variantSurface;
    private string _variantName = string.Empty;
    /// <summary>
    /// New folders are input variants unless the user picks another type.
    /// </summary>
    private VariantType _variantType = VariantType.Input;
    private string _directory = string.Empty;

    public PaneAddVariantMeasureViewModel()
    {
        Heading = "Create Variant/Measure";
        HelpId = "H4_3_1";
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

    public string VariantName
    {
        get => _variantName;
        set => SetProperty(ref _variantName, value);
    }

    public VariantType VariantType
    {
        get => _variantType;
        set => SetProperty(ref _variantType, value);
    }

    public SurfaceType VariantSurface
    {
        get => _variantSurface;
        set => SetProperty(ref _variantSurface, value);
    }

    public string Directory
    {
        get => _directory;
        set => SetProperty(ref _directory, value);
    }

    public Task<ILog?> GetLogAsync()
    {
        // The shared application log is used, so messages from this pane are not written into any
        // variant folder.
        return Task.FromResult<ILog?>(LogLogic.Instance);
    }

    public Task<bool> RunAsync(ILog log)
    {
        // QueuedTask.Run moves the work to the ArcGIS Pro worker thread, and the returned task
        // completes with the lambda's bool.
        return QueuedTask.Run(() =>
        {
            log.Start("Add variant", Directory, VariantName, VariantType, VariantSurface);
            try
            {
                // For example, Directory "C:\work" and VariantName "V1" give "C:\work\V1".
                // Template creation writes its details to LogLogic.Instance, not to log, which is
                // why the failure message points to the log.
                var template = DirectoryLogic.CreateTemplate(LogLogic.Instance, Path.Join(Directory, VariantName), VariantType, VariantSurface, true, false);
                if (template == null)
                {
                    log.Message("Failed to create template, see log for more info", MessageType.Error);
                    return false;
                }

                // The message names the parent Directory, not the full path of the new folder.
                log.Message($"Created new {VariantSurface} {VariantType} at {Directory}", MessageType.Information);

                return (true);
            }
            catch (Exception ex)
            {
                // A short message goes out first, and the full exception is then written through
                // log.Error.
                log.Message("Failed to execute add variant, see log for more information", MessageType.Error);
                log.Error(ex);
                return false;
            }
        });
    }
}
