/*
 * Holds the settings for the advanced-module tool keyed "calibrationsections". Two optional
 * numbers and two flags are bound from the view. GetParameters forwards them, after the base
 * class's MainInputPath, in a fixed order that the tool reads by position.
 */
using System.Collections.Generic;

using ArcGIS.Desktop.Core.Geoprocessing;

using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule;

internal class PaneCreateSmoothTransitionsViewModel : PythonToolViewModel
{
    #region Fields

    /// <summary>
    /// Nullable so the field can stay empty until the user enters a distance. Whatever is stored,
    /// including null, is passed to MakeValueArray as it is.
    /// </summary>
    private double? transitionDistance;

    private double? intervals;

    /// <summary>
    /// Both flags start false. The tool receives them as its fourth and fifth arguments.
    /// </summary>
    private bool calibrationPolygons;

    private bool bedPolygons;
    #endregion

    #region Constructors

    public PaneCreateSmoothTransitionsViewModel()
    {
        PythonTool = PythonTools.Instance.Get(PythonModule.Advanced, "calibrationsections");
    }
    #endregion

    public double? TransitionDistance
    {
        get => transitionDistance;
        set
        {
            SetProperty(ref transitionDistance, value);
        }
    }

    public double? Intervals
    {
        get => intervals;
        set
        {
            SetProperty(ref intervals, value);
        }
    }

    public bool CalibrationPolygons
    {
        get => calibrationPolygons;
        set
        {
            SetProperty(ref calibrationPolygons, value);
        }
    }

    public bool BedPolygons
    {
        get => bedPolygons;
        set
        {
            SetProperty(ref bedPolygons, value);
        }
    }

    #region Methods

    public override IReadOnlyList<string> GetParameters()
    {
        // The order of the arguments is the contract with the tool: main input, transition
        // distance, intervals, calibration-polygon flag, bed-polygon flag. Reordering these lines
        // would feed the values into the wrong tool parameters.
        return Geoprocessing.MakeValueArray(
            MainInputPath,
            TransitionDistance,
            Intervals,
            CalibrationPolygons,
            BedPolygons
        );
    }
    #endregion
}
