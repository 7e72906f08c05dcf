/*
 * Passes the Baseline 5 source directory, the Baseline 7 target directory and two conversion flags
 * to the converter tool "Baseline5To7". Both flags start true. The directories start empty until
 * the user picks them. The log is created in the target directory, so a run's log ends up with the
 * converted data. The constructor also sets ShouldMarkAsEdited to false on the base class for this
 * tool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using ArcGIS.Desktop.Core.Geoprocessing;

using Baseline.Controls.Common.ViewModels;
using Baseline.Logic;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

using log4net;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.ConverterModule;

internal class PaneBaseline5To7ViewModel
    : PythonToolViewModel
{
    #region Fields

    private string baseline5Dir = "";

    private string baseline7Dir = "";

    /// <summary>
    /// Defaults to true, so conversion of references is on unless the user clears it.
    /// </summary>
    private bool convertReference = true;

    private bool convertMeasure = true;
    #endregion

    #region Constructor

    public PaneBaseline5To7ViewModel()
    {
        PythonTool = PythonTools.Instance.Get(PythonModule.Converter, "Baseline5To7");
        // Must be set after the tool is assigned, in the constructor, so it is in place before any
        // run.
        ShouldMarkAsEdited = false;
    }
    #endregion

    public string Baseline5Dir
    {
        get => baseline5Dir;
        set
        {
            SetProperty(ref baseline5Dir, value);
        }
    }

    public string Baseline7Dir
    {
        get => baseline7Dir;
        set
        {
            SetProperty(ref baseline7Dir, value);
        }
    }

    public bool ConvertReference
    {
        get => convertReference;
        set
        {
            SetProperty(ref convertReference, value);
        }
    }

    public bool ConvertMeasure
    {
        get => convertMeasure;
        set
        {
            SetProperty(ref convertMeasure, value);
        }
    }

    #region Methods

    public override IReadOnlyList<string> GetParameters()
    {
        // Reads the backing fields directly. The result is the same as reading the properties,
        // because the setters only store the value. The order is source directory, target
        // directory, reference flag, measure flag.
        return Geoprocessing.MakeValueArray(
           baseline5Dir,
           baseline7Dir,
           convertReference,
           convertMeasure
        );
    }

    public override Task<ILog> GetLogPathAsync()
    {
        // The log location comes from baseline7Dir at the moment of the call. Choose the target
        // directory before this runs, or the log is created from the empty initial value.
        return Task.FromResult(LogLogic.Create(baseline7Dir, PythonTool.Tool, true));
    }
    #endregion
}
