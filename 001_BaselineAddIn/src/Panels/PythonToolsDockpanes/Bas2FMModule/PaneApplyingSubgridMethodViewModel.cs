/*
 * Gathers the paths for the Bas2FM tool "ApplyingSubgridMethod" and sends them as six positional
 * arguments. The terrain and subgrid-area inputs can come either from a map layer chosen in a
 * combo box or from a typed path. A chosen layer takes priority. GetLogPathAsync picks the log
 * target from OutputPath, so the log can sit beside the results once an output location is set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using ArcGIS.Desktop.Core.Geoprocessing;

using Baseline.Controls.Common.ViewModels;
using Baseline.Logic;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.Data;
using Baseline.Logic.PythonTools;

using log4net;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.Bas2FMModule;

internal class PaneApplyingSubgridMethodViewModel
    : PythonToolViewModel
{
    #region Fields

    private string? netCdfFilePath;
    private string? terrainPath;
    /// <summary>
    /// Paired with terrainPath: when this item yields a layer, the path is ignored in
    /// GetParameters.
    /// </summary>
    private BaselineComboItem? terrainInputLayer;
    private string? subgridAreaPath;
    /// <summary>
    /// Paired with subgridAreaPath in the same layer-first way as the terrain input.
    /// </summary>
    private BaselineComboItem? subgridAreaInputLayer;
    private string? outputPath;
    private string? exportCurrentMeshPoints;
    private string? exportUpdatedMeshPoints;
    #endregion

    #region Constructors

    public PaneApplyingSubgridMethodViewModel()
    {
        PythonTool = PythonTools.Instance.Get(PythonModule.Bas2FM, "ApplyingSubgridMethod");
    }
    #endregion

    public string? NetCdfFilePath
    {
        get => netCdfFilePath;
        set
        {
            SetProperty(ref netCdfFilePath, value);
        }
    }

    public string? TerrainPath
    {
        get => terrainPath;
        set
        {
            SetProperty(ref terrainPath, value);
        }
    }

    public BaselineComboItem? TerrainInputLayer
    {
        get => terrainInputLayer;
        set
        {
            SetProperty(ref terrainInputLayer, value);
        }
    }

    public string? SubgridAreaPath
    {
        get => subgridAreaPath;
        set
        {
            SetProperty(ref subgridAreaPath, value);
        }
    }

    public BaselineComboItem? SubgridAreaInputLayer
    {
        get => subgridAreaInputLayer;
        set
        {
            SetProperty(ref subgridAreaInputLayer, value);
        }
    }

    public string? OutputPath
    {
        get => outputPath;
        set
        {
            SetProperty(ref outputPath, value);
        }
    }

    public string? ExportCurrentMeshPoints
    {
        get => exportCurrentMeshPoints;
        set
        {
            SetProperty(ref exportCurrentMeshPoints, value);
        }
    }

    public string? ExportUpdatedMeshPoints
    {
        get => exportUpdatedMeshPoints;
        set
        {
            SetProperty(ref exportUpdatedMeshPoints, value);
        }
    }

    #region Methods

    public override IReadOnlyList<string> GetParameters()
    {
        // Argument order: NetCDF file, terrain, subgrid area, output, current mesh points export,
        // updated mesh points export. All six are nullable, and whatever they hold is passed on as
        // it is.
        return Geoprocessing.MakeValueArray(
          NetCdfFilePath,
          (object?)TerrainInputLayer?.GetItemAsLayer() ?? TerrainPath,
          (object?)SubgridAreaInputLayer?.GetItemAsLayer() ?? SubgridAreaPath,
          OutputPath,
          ExportCurrentMeshPoints,
          ExportUpdatedMeshPoints
       );
    }

    /// <summary>
    /// A set OutputPath gives a tool-specific log created through LogLogic.Create with the output
    /// path and the tool. With no output path, the shared LogLogic.Instance is returned. The result
    /// is wrapped in a completed Task because nothing here waits on I/O.
    /// </summary>
    public override Task<ILog> GetLogPathAsync()
    {
        if(OutputPath != null)
        {
            return Task.FromResult(LogLogic.Create( OutputPath, PythonTool.Tool, true));
        }

        // OutputPath stays null until the user sets it, so a run started before that logs to the
        // shared logger.
        return Task.FromResult<ILog>(LogLogic.Instance);
    }
    #endregion
}
