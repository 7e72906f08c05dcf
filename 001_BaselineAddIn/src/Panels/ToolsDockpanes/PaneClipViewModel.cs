/*
 * Dock pane view model that clips an input variant by a feature class and writes the result under
 * an output path and name. The clip features come from a map layer picked in a combo box, or else
 * from a path typed into ClipFeature. RunAsync opens that feature class on the ArcGIS Pro worker
 * thread and runs ClipFunction with it. It disposes the feature class afterward, whether the run
 * succeeds or throws.
 */
using System;
using System.Threading.Tasks;

using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Functions;
using Baseline.Logic.Helpers;

using log4net;

using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;

namespace Baseline.AddIn.Panels.ToolsDockpanes;
internal class PaneClipViewModel : BaselineToolViewModel, IRunFunction
{
    private const string _dockPaneID = "Baseline_AddIn_Panels_PaneClip";

    /// <summary>
    /// Initializes a new instance of the <see cref="PaneClipViewModel" /> class.
    /// </summary>
    public PaneClipViewModel()
    {
        Heading = "Clip variant/measure";
        HelpId = "H4_2_2";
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

    public string InputVariant { get => _inputVariant; set => SetProperty(ref _inputVariant, value); }
    public string ClipFeature { get => _clipFeature; set => SetProperty(ref _clipFeature, value); }
    public BaselineComboItem? ClipFeatureItem { get => _clipFeatureItem; set => SetProperty(ref _clipFeatureItem, value); }
    public string OutputPath { get => _outputPath; set => SetProperty(ref _outputPath, value); }
    public string OutputName { get => _outputName; set => SetProperty(ref _outputName, value); }

    private BaselineComboItem? _clipFeatureItem;
    private string _inputVariant = "";
    private string _clipFeature = "";
    private string _outputPath = "";
    private string _outputName = "";

    private ArcGIS.Core.Data.FeatureClass? GetFeatureClass()
    {
        // A picked feature layer wins over the typed path. If the picked item is not a feature
        // layer, or nothing is picked, the path is used.
        var mapLayer = ClipFeatureItem?.Item as ArcGIS.Desktop.Mapping.FeatureLayer;
        if (mapLayer is not null)
        {
            // Reading a layer's feature class needs the ArcGIS Pro worker thread, which is why
            // this method is called inside QueuedTask.Run.
            return mapLayer.GetFeatureClass();
        }

        // The result may be null, and ClipFunction then receives a null feature class.
        return FeatureClassHelper.OpenFromPath(ClipFeature);
    }

    public Task<ILog?> GetLogAsync()
    {
        var log = LogLogic.CreateInVariant(InputVariant, "FunctionClip");
        return Task.FromResult(log);
    }

    public Task<bool> RunAsync(ILog log)
    {
        return ArcGIS.Desktop.Framework.Threading.Tasks.QueuedTask.Run(async () =>
        {
            // The feature class is opened before the try, so if opening throws there is nothing to
            // dispose.
            var clipFeatureclass = GetFeatureClass();
            try
            {
                var function = new ClipFunction(log, InputVariant, clipFeatureclass, OutputPath, OutputName);
                var result = await function.Run();
                return result.Succesful;
            }
            finally
            {
                // This releases the feature class handle after the run, including when Run throws;
                // nothing is done when none was opened.
                clipFeatureclass?.Dispose();
            }
        });
    }
}
