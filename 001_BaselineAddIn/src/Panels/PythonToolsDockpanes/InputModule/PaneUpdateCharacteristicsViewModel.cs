/*
 * Sends the main input and two text values, a characteristic and a measure, to the Input-module
 * tool "updatekenmerk". Both texts start empty and are bound through SetProperty.
 */
using System.Collections.Generic;

using ArcGIS.Desktop.Core.Geoprocessing;

using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.InputModule;

internal class PaneUpdateCharacteristicsViewModel
    : PythonToolViewModel
{
    #region Fields

    private string charValue = "";

    private string measureValue = "";
    #endregion

    public PaneUpdateCharacteristicsViewModel()
    {
        PythonTool = PythonTools.Instance.Get(PythonModule.Input, "updatekenmerk");
    }

    public string CharValue
    {
        get => charValue;
        set
        {
            SetProperty(ref charValue, value);
        }
    }

    public string MeasureValue
    {
        get => measureValue;
        set
        {
            SetProperty(ref measureValue, value);
        }
    }

    public override IReadOnlyList<string> GetParameters()
    {
        // Argument order is main input, characteristic, measure. Empty strings are passed on as
        // they are, not left out.
        return Geoprocessing.MakeValueArray(
            MainInputPath,
            charValue,
            measureValue
        );
    }
}
