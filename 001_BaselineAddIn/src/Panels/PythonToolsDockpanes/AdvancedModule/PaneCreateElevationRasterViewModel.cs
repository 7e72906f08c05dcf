/*
 * Collects the inputs for the advanced-module Python tool registered as "elevationraster" and
 * turns them into that tool's argument list. ClipPolygon and SelectedClipItem are bound through
 * SetProperty, so the view is notified of changes. GetParameters sends MainInputPath from the base
 * class first, then a single clip argument.
 */
using System.Collections.Generic;

using ArcGIS.Desktop.Core.Geoprocessing;

using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.Data;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule;

internal class PaneCreateElevationRasterViewModel
    : PythonToolViewModel
{
    #region Fields

    private BaselineComboItem? _selectedClipItem;

    private string clipPolygon = "";
    #endregion

    public PaneCreateElevationRasterViewModel()
    {
        PythonTool = PythonTools.Instance.Get(PythonModule.Advanced, "elevationraster");
    }

    public string ClipPolygon
    {
        get => clipPolygon;
        set
        {
            SetProperty(ref clipPolygon, value);
        }
    }

    public BaselineComboItem? SelectedClipItem
    {
        get => _selectedClipItem;
        set
        {
            SetProperty(ref _selectedClipItem, value);
        }
    }

    public override IReadOnlyList<string> GetParameters()
    {
        // A selected map layer wins over the typed ClipPolygon text. If the combo item is null or
        // holds anything other than a Layer, the text is sent instead, so the tool receives two
        // values in both cases.
        if(SelectedClipItem?.Item is ArcGIS.Desktop.Mapping.Layer ClipItem)
        {
            return Geoprocessing.MakeValueArray(
               MainInputPath,
               ClipItem
            );
        }
        else
        {
            // The ClipPolygon text falls back to "" from its field initializer, so an untouched
            // pane still passes a string in second place.
            return
                Geoprocessing.MakeValueArray(
                   MainInputPath,
                   ClipPolygon
                );
        }
    }
}
