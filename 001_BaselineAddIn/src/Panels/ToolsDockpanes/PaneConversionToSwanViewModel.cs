/*
 * Dock pane view model that converts an input variant into SWAN model input, driven by a SWAN
 * input file. OnSwanFileChanged parses a file into SwanData and refreshes the summary shown in the
 * pane; RunAsync later uses that parsed data. RunAsync runs on the ArcGIS Pro worker thread. It
 * validates the variant, forces a protocol check and checks the SWAN data. It then asks two yes/no
 * questions about existing RGF and rooster geodatabase files, and hands everything to
 * ConversionLogic.Convert. An optional clipping feature class comes from a picked map layer or a
 * typed path, and is disposed after the run.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Data;
using Baseline.Logic;
using Baseline.Logic.Extensions;
using Baseline.Logic.Logic;

using log4net;

using ArcGIS.Core.Data;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Logic.Util;

using MessageBox = System.Windows.MessageBox;
using MessageType = ArcGIS.Desktop.Internal.Framework.Controls.MessageType;

namespace Baseline.AddIn.Panels.ToolsDockpanes;

/// <summary>
/// The ViewModel of the DockPane.
/// </summary>
public class PaneConversionToSwanViewModel : BaselineToolViewModel, IRunFunction
{
    private const string _dockPaneID = "Baseline_AddIn_Panels_PaneConversionToSwan";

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

    public string ModelName { get => _modelName; set => SetProperty(ref _modelName, value); }
    public string InputVariant { get => _inputVariant; set => SetProperty(ref _inputVariant, value); }
    public bool ConvertDepth { get => _convertDepth; set => SetProperty(ref _convertDepth, value); }
    public bool ConvertObstacles { get => _convertObstacles; set => SetProperty(ref _convertObstacles, value); }
    public bool ConvertLocs { get => _convertLocs; set => SetProperty(ref _convertLocs, value); }
    public bool ConvertElevation { get => _convertElevation; set => SetProperty(ref _convertElevation, value); }
    public string SelectClipping { get => _selectClipping; set => SetProperty(ref _selectClipping, value); }
    public BaselineComboItem? SelectedClippingItem { get => _selectedClippingItem; set => SetProperty(ref _selectedClippingItem, value); }
    /// <summary>
    /// The file contents used by the run come from _swanData. This path is used only to place the
    /// rooster geodatabase and to pass to Convert.
    /// </summary>
    public string SwanInputfile { get => _swanInputfile; set => SetProperty(ref _swanInputfile, value); }
    public string SwanInputInformation { get => _swanInputInformation; set => SetProperty(ref _swanInputInformation, value); }


    private string _modelName = string.Empty;
    private string _inputVariant = string.Empty;
    private bool _convertDepth = true;
    private bool _convertObstacles = true;
    private bool _convertLocs = true;
    /// <summary>
    /// Depth, obstacles and locations are converted by default; elevation is not.
    /// </summary>
    private bool _convertElevation = false;
    private string _selectClipping = string.Empty;
    private BaselineComboItem? _selectedClippingItem;
    /// <summary>
    /// Null until OnSwanFileChanged parses a file successfully. RunAsync refuses to run while it is
    /// null.
    /// </summary>
    private SwanData _swanData;

    private string _swanInputfile = string.Empty;
    /// <summary>
    /// Placeholder shown until a file has been parsed and summarized.
    /// </summary>
    private string _swanInputInformation = "No SWAN inputfile selected...";


    /// <summary>
    /// Initializes a new instance of the <see cref="PaneConversionToSwanViewModel" /> class.
    /// </summary>
    public PaneConversionToSwanViewModel()
    {
        Heading = "Conversion to SWAN";
        HelpId = "H4_6_5";
    }

    public void OnSwanFileChanged(string swanInputFile)
    {
        try
        {
            // If the constructor throws, the assignment never happens. The error is logged, and
            // both _swanData and the summary keep their earlier values.
            _swanData = new SwanData(swanInputFile);
            UpdateSwanInformation();
        }
        catch (Exception e)
        {
            LogLogic.Instance.Error($"An unexpected error occured while updaint the swan input: {e}");
        }
    }

    public void UpdateSwanInformation()
    {
        // Setting the property raises change notification, so the pane shows the new summary.
        SwanInputInformation = ConversionLogic.GetSwanInputInformation(_swanData);
    }

    public Task<ILog?> GetLogAsync()
    {
        // The log is created inside the input variant and may be null, as the return type allows.
        var log = LogLogic.CreateInVariant(InputVariant, "FunctionConversionModel");
        return Task.FromResult(log);
    }

    private FeatureClass? GetClipFeatureClass()
    {
        // With neither a picked item nor a typed path there is no clipping; null here lets Convert
        // run unclipped.
        if (SelectedClippingItem == null && string.IsNullOrEmpty(SelectClipping))
        {
            return null;
        }

        // A picked feature layer wins over the typed path, as in the clip pane.
        var mapLayer = SelectedClippingItem?.Item as FeatureLayer;
        if (mapLayer is not null)
        {
            return mapLayer.GetFeatureClass();
        }

        return Baseline.Logic.Helpers.FeatureClassHelper.OpenFromPath(SelectClipping);
    }

    public Task<bool> RunAsync(ILog log) => QueuedTask.Run(async () =>
    {
        // The variant is validated before the clip feature class is opened, so this early return
        // has nothing to dispose.
        var inputVariantValidation = ValidationLogic.ValidateDirectory(InputVariant, VariantType.Input);
        if (inputVariantValidation.Success == false)
        {
            log.Message("Input variant is not a valid variant, " + inputVariantValidation.Message, MessageType.Error);
            return false;
        }

        var clipFeatureClass = GetClipFeatureClass();
        try
        {
            log.Message($"Executing Protocol check for input variant");
            // The protocol check is forced, its output goes to the active log, and its failure
            // message is appended to the logged error.
            var resultProtocol = await ValidationLogic.ExecuteProtocolIfRequired(log, InputVariant, forceCheck: true, isActiveLog: true);
            if (resultProtocol.Success == false)
            {
                log.Message("Protocol check for input variant failed, " + resultProtocol.Message, MessageType.Error);
                return false;
            }

            // A missing clip feature only produces an information message; the conversion goes on
            // unclipped.
            if (clipFeatureClass == null)
            {
                log.Message($"No clipping feature selected");
            }

            // No successful parse has happened yet, for example because no file was chosen or
            // parsing threw.
            if (_swanData == null)
            {
                log.Message("SWAN file not found, the file is missing/invalid", MessageType.Error);
                return false;
            }

            // A file can parse and still carry a failure message; any non-empty message stops the
            // run.
            if (!string.IsNullOrEmpty(_swanData.FailedMessage))
            {
                log.Message("SWAN file is invalid, " + _swanData.FailedMessage, MessageType.Error);
                return false;
            }

            // True only when SwanData found an RGF file name and the user answers Yes. No RGF, or
            // the answer No, leaves it false.
            var deleteRgf = false;
            if (!string.IsNullOrEmpty(_swanData.GridFilenameRgf))
            {
                deleteRgf = MessageBox.Show("SWAN file references a .GRD file, but a file with the same name with .RGF extension also exists: " + _swanData.GridFilenameRgf + ". Baseline will use this file. Are you sure you want to proceed with this RGF file?",
                    "SWAN file reference",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            }

            // Stays true when no rooster geodatabase exists. If one exists, answering No (do not
            // use the existing one) keeps it true, and Yes sets it false.
            bool recreateRooster = true;

            // The geodatabase is looked for next to the SWAN input file, under the name held in
            // LocalSettings. Directory.Exists is used because a file geodatabase is a folder.
            var outputDir = Path.GetDirectoryName(SwanInputfile);
            var outputGeodatabaseFilename = Path.Join(outputDir, LocalSettings.Instance.BaswaqRgfTemplateGdb);
            if (Directory.Exists(outputGeodatabaseFilename))
            {
                recreateRooster = MessageBox.Show(
                    "Rooster geodatabase already exists (" + outputGeodatabaseFilename + "). " +
                    "Do you want to use this existing geodatabase for conversion Swan? " +
                    "If not ('No'): a new rooster geodatabase will be created based on selected SWAN input file",
                    "Recreate Rooster geodatabase",
                    MessageBoxButton.YesNo) == MessageBoxResult.No;
            }

            // Convert gets a Variant built from the input path, the parsed SWAN data, the model
            // name and file path, and the four conversion toggles. It also gets the possibly null
            // clip feature class and both user answers, and its bool becomes the pane's result.
            return await ConversionLogic.Convert(log, new Variant(InputVariant), _swanData, ModelName, SwanInputfile, ConvertDepth, ConvertObstacles, ConvertLocs, ConvertElevation, clipFeatureClass, deleteRgf, recreateRooster);
        }
        finally
        {
            // This runs after Convert, after any early return inside the try, and when an
            // exception escapes.
            clipFeatureClass?.Dispose();
        }
    });

}
