/*
 * Sends the inputs for the Input-module tool "gettoe": an input layer or path, an elevation
 * source, a maximum distance, a maximum-elevation flag and an optional elevation-change value. The
 * elevation source is the selected combo layer when there is one, otherwise the typed
 * ElevationPath. The constructor sets RefreshActiveVariant on the base class for this tool.
 */
using System.Collections.Generic;

using ArcGIS.Desktop.Core.Geoprocessing;

using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.Data;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule;

public class PaneSetToeElevationViewModel
    : PythonToolViewModel
{
    #region Fields

    private string inputPath = "";

    /// <summary>
    /// When this item yields a layer through GetItemAsLayer, the layer replaces elevationPath as
    /// the second argument.
    /// </summary>
    private BaselineComboItem? _selectElevationItem;

    private string elevationPath = "";

    /// <summary>
    /// Nullable, as is onlyChangeElevation, so both can be left empty. They are passed as they are,
    /// in third and fifth place.
    /// </summary>
    private double? maxDistance;

    private bool maxElevation;

    private double? onlyChangeElevation;
    #endregion

    #region Contructors

    public PaneSetToeElevationViewModel()
    {
        PythonTool = PythonTools.Instance.Get(PythonModule.Input, "gettoe");
        // Set in the constructor, together with the tool lookup, so the base class sees it for
        // every run of this pane.
        RefreshActiveVariant = true;
    }
    #endregion

    public string InputPath
    {
        get => inputPath;
        set
        {
            SetProperty(ref inputPath, value);
        }
    }

    public string ElevationPath
    {
        get => elevationPath;
        set
        {
            SetProperty(ref elevationPath, value);
        }
    }

    public BaselineComboItem? SelectedElevationItem
    {
        get => _selectElevationItem;
        set
        {
            SetProperty(ref _selectElevationItem, value);
        }
    }

    public double? MaxDistance
    {
        get => maxDistance;
        set
        {
            SetProperty(ref maxDistance, value);
        }
    }

    public bool MaxElevation
    {
        get => maxElevation;
        set
        {
            SetProperty(ref maxElevation, value);
        }
    }

    public double? OnlyChangeElevation
    {
        get => onlyChangeElevation;
        set
        {
            SetProperty(ref onlyChangeElevation, value);
        }
    }

    #region Methods

    public override IReadOnlyList<string> GetParameters()
    {
        // The first argument comes from the base class's GetInputLayerOrPath, not from the
        // InputPath property on this class. The second uses the same layer-first fallback as the
        // other panes: for example, no selection and ElevationPath "dem.tif" sends "dem.tif".
        return Geoprocessing.MakeValueArray(
            GetInputLayerOrPath(),
             (object?)_selectElevationItem?.GetItemAsLayer() ?? ElevationPath,
             MaxDistance,
             MaxElevation,
             OnlyChangeElevation
        );
    }
    #endregion
}
