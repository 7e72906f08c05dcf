/*
 * Passes three paths, the input grid, the input net geometry and the output, to the Bas2FM tool
 * "bas2fm2" in that order. All three start as empty strings and are bound from the view.
 * GetAsyncLogPath is not what runs here: GetLogPathAsync always returns the shared LogLogic
 * logger, so this tool never gets a log file next to its output.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using ArcGIS.Desktop.Core.Geoprocessing;

using Baseline.Controls.Common.ViewModels;
using Baseline.Logic;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

using log4net;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.Bas2FMModule;

internal class PaneNetCdfToBas2FMViewModel : PythonToolViewModel
{
    #region Fields

    private string _inGrid = string.Empty;

    private string _inNetGeom = string.Empty;

    private string _output = string.Empty;
    #endregion

    public PaneNetCdfToBas2FMViewModel()
    {
        PythonTool = PythonTools.Instance.Get(PythonModule.Bas2FM, "bas2fm2");
    }

    public string InGrid
    {
        get => _inGrid;
        set
        {
            SetProperty(ref _inGrid, value);
        }
    }

    public string InNetGeom
    {
        get => _inNetGeom;
        set
        {
            SetProperty(ref _inNetGeom, value);
        }
    }

    public string Output
    {
        get => _output;
        set
        {
            SetProperty(ref _output, value);
        }
    }

    #region Methods

    /// <summary>
    /// Unlike most sibling panes, this one does not put MainInputPath first. The tool receives
    /// exactly these three values.
    /// </summary>
    public override IReadOnlyList<string> GetParameters()
    {
        return Geoprocessing.MakeValueArray(
          InGrid,
          InNetGeom,
          Output
       );
    }

    /// <summary>
    /// Returns a completed Task holding LogLogic.Instance. Output is not used to build a dedicated
    /// log.
    /// </summary>
    public override Task<ILog> GetLogPathAsync()
    {
        return Task.FromResult<ILog>(LogLogic.Instance);
    }
    #endregion
}
