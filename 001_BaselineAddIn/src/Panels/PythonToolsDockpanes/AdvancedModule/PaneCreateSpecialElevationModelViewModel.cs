/*
 * Builds the argument list for the advanced-module tool keyed "specialelevmodel". The main input
 * is followed by six on/off choices shown as a checkbox list. Every option starts checked.
 * GetParameters reads the options by position, so the list's order is what links each checkbox to
 * a tool argument.
 */
using System.Collections.Generic;

using ArcGIS.Desktop.Core.Geoprocessing;

using Baseline.Controls.Common.ViewModels;
using Baseline.Controls.Controls.Items;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes.AdvancedModule;

internal class PaneCreateSpecialElevationModelViewModel : PythonToolViewModel
{
    #region Constructors

    public PaneCreateSpecialElevationModelViewModel()
    {
        PythonTool = PythonTools.Instance.Get(PythonModule.Advanced, "specialelevmodel");
    }
    #endregion

    #region Fields

    /// <summary>
    /// Entry order must match the index reads in GetParameters: entry 0 is edge lines through entry
    /// 5 is bed level points. Inserting or removing an entry shifts every argument after it.
    /// </summary>
    private List<CheckBoxItem> items = new()
    {
        new CheckBoxItem("Terrain edge lines", true),
        new CheckBoxItem("Terrain jump lines", true),
        new CheckBoxItem("Elevated line lines", true),
        new CheckBoxItem("Channel elevation points", true),
        new CheckBoxItem("Surface level points", true),
        new CheckBoxItem("Waterbody bedlevel points", true)
    };
    #endregion

    /// <summary>
    /// A replacement list assigned here must still have at least six entries in the same order, or
    /// the index reads below will fail or send the wrong flags.
    /// </summary>
    public List<CheckBoxItem> Items
    {
        get => items;
        set
        {
            SetProperty(ref items, value);
        }
    }

    #region Methods

    public override IReadOnlyList<string> GetParameters()
    {
        // Each Enabled flag is read from the backing field by index 0 to 5, giving seven values in
        // total with MainInputPath first.
        return Geoprocessing.MakeValueArray(
            MainInputPath,
            items[0].Enabled,
            items[1].Enabled,
            items[2].Enabled,
            items[3].Enabled,
            items[4].Enabled,
            items[5].Enabled
        );
    }
    #endregion
}
