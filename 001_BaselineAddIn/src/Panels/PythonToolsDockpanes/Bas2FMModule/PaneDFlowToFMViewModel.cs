/*
 * Gathers every input for the Bas2FM tool "bas2fm": model, NetCDF and grid NetCDF paths, a model
 * boundary, a cell elevation mode and three checkbox groups. The view edits the properties through
 * SetProperty. GetParameters then flattens everything into 24 strings in the exact positional
 * order the tool expects. That order does not follow the on-screen order of the checkboxes, so
 * GetInput is the single place that maps UI entries to tool arguments.
 */
using System.Collections.Generic;

using ArcGIS.Desktop.Core.Geoprocessing;

using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Controls.Controls.Items;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.Data;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.Bas2FMModule;

internal class PaneDFlowToFMViewModel
    : PythonToolViewModel, IDflowFMParameters
{
    #region Fields

    /// <summary>
    /// When this item holds a Layer it takes priority over the typed _modelBoundary string in
    /// GetInput.
    /// </summary>
    private BaselineComboItem? _selectedModelBoundaryItem;

    private string _model = string.Empty;

    private string _netCdf = string.Empty;

    private string _gridNetCdf = string.Empty;

    private string _modelBoundary = string.Empty;

    /// <summary>
    /// Starts as "Nodes" and is passed as the tool argument in the tenth position, without a check.
    /// </summary>
    private string _cellElevation = "Nodes";

    /// <summary>
    /// Entries are read by index in GetInput, so their order here is part of the argument mapping.
    /// Index 3, the CDF enclosure option, is sent before indexes 0, 1 and 2.
    /// </summary>
    private List<CheckBoxItem> _settings = new()
    {
        new CheckBoxItem("Convert Baseline section outline to enclosure polygon", true),
        new CheckBoxItem("Update elevation in grid netCDF", true),
        new CheckBoxItem("Use elevation interpolation", false),
        new CheckBoxItem("Use CDF enclosure (if present)", false),
    };

    /// <summary>
    /// Indexes 0 to 5 fill tool positions 11 to 16. Index 6, bed characteristics, is placed after
    /// the first additional item, not next to its group.
    /// </summary>
    private List<CheckBoxItem> _convert = new()
    {
        new CheckBoxItem("Fixed weirs", true),
        new CheckBoxItem("Flow blocking polygons", true),
        new CheckBoxItem("Flow blocking lines", true),
        new CheckBoxItem("Land use polygons", true),
        new CheckBoxItem("Land use lines", true),
        new CheckBoxItem("Land use points", true),
        new CheckBoxItem("Bed characteristics", false)
    };

    /// <summary>
    /// Indexes 0 to 6 are read in GetInput. Index 0, calibration section polygons, goes out before
    /// Convert[6]; the rest follow in order.
    /// </summary>
    private List<CheckBoxItem> _convertAdditional = new()
    {
        new CheckBoxItem("Calibration section polygons", true),
        new CheckBoxItem("Bridges", true),
        new CheckBoxItem("Sources/sinks", true),
        new CheckBoxItem("Structures", true),
        new CheckBoxItem("Output locations", true),
        new CheckBoxItem("Cross sections", true),
        new CheckBoxItem("Initial water level", true)
    };
    #endregion

    public PaneDFlowToFMViewModel()
    {
        PythonTool = PythonTools.Instance.Get(PythonModule.Bas2FM, "bas2fm");
    }

    public string Model
    {
        get => _model;
        set
        {
            SetProperty(ref _model, value);
        }
    }

    public string NetCdf
    {
        get => _netCdf;
        set
        {
            SetProperty(ref _netCdf, value);
        }
    }

    public string GridNetCdf
    {
        get => _gridNetCdf;
        set
        {
            SetProperty(ref _gridNetCdf, value);
        }
    }

    public string ModelBoundary
    {
        get => _modelBoundary;
        set
        {
            SetProperty(ref _modelBoundary, value);
        }
    }

    public BaselineComboItem? SelectedModelBoundaryItem
    {
        get => _selectedModelBoundaryItem;
        set
        {
            SetProperty(ref _selectedModelBoundaryItem, value);
        }
    }

    public string CellElevation
    {
        get => _cellElevation;
        set
        {
            SetProperty(ref _cellElevation, value);
        }
    }

    public List<CheckBoxItem> Settings
    {
        get => _settings;
        set
        {
            SetProperty(ref _settings, value);
        }
    }

    public List<CheckBoxItem> Convert
    {
        get => _convert;
        set
        {
            SetProperty(ref _convert, value);
        }
    }

    public List<CheckBoxItem> ConvertAdditional
    {
        get => _convertAdditional;
        set
        {
            SetProperty(ref _convertAdditional, value);
        }
    }

    #region Methods

    private List<string> GetInput()
    {
        // The layer is turned into a geoprocessing value string by MakeValueString. For any other
        // item, or no selection, the typed ModelBoundary text is used. Either way, the fifth
        // argument is a string.
        var SelectedModelBoundaryInput = SelectedModelBoundaryItem?.Item is ArcGIS.Desktop.Mapping.Layer layer ? Geoprocessing.MakeValueString(layer) : ModelBoundary;

        // Order is the tool's contract: paths, boundary, Settings 3,0,1,2, CellElevation, Convert
        // 0-5, ConvertAdditional 0, Convert 6, ConvertAdditional 1-6. Booleans become "True" or
        // "False" through bool.ToString. The lists must keep at least 4, 7 and 7 entries, or the
        // index reads throw.
        return new List<string>
        {
            MainInputPath,
            Model,
            NetCdf,
            GridNetCdf,
            SelectedModelBoundaryInput,
            Settings[3].Enabled.ToString(),
            Settings[0].Enabled.ToString(),
            Settings[1].Enabled.ToString(),
            Settings[2].Enabled.ToString(),
            CellElevation,
            Convert[0].Enabled.ToString(),
            Convert[1].Enabled.ToString(),
            Convert[2].Enabled.ToString(),
            Convert[3].Enabled.ToString(),
            Convert[4].Enabled.ToString(),
            Convert[5].Enabled.ToString(),
            ConvertAdditional[0].Enabled.ToString(),
            Convert[6].Enabled.ToString(),
            ConvertAdditional[1].Enabled.ToString(),
            ConvertAdditional[2].Enabled.ToString(),
            ConvertAdditional[3].Enabled.ToString(),
            ConvertAdditional[4].Enabled.ToString(),
            ConvertAdditional[5].Enabled.ToString(),
            ConvertAdditional[6].Enabled.ToString(),
        };
    }

    /// <summary>
    /// Builds the list without MakeValueArray. The layer was already converted in GetInput, and
    /// every other value here is a plain string.
    /// </summary>
    public override IReadOnlyList<string> GetParameters()
    {
        return GetInput();
    }
    #endregion
}
