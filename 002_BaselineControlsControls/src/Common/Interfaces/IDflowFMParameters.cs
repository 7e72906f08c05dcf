using Baseline.Controls.Controls.Items;
using Baseline.Logic.Data;
using System.Collections.Generic;

namespace Baseline.Controls.Common.Interfaces
{
    /// <summary>
    /// The D-Flow FM conversion parameters, named as the dependency properties of
    /// DFlowFMParameters so that the control can be bound to any implementer.
    /// </summary>
    public interface IDflowFMParameters
    {
        string Model { get; set; }

        string NetCdf { get; set; }

        string GridNetCdf { get; set; }

        string ModelBoundary { get; set; }

        BaselineComboItem? SelectedModelBoundaryItem { get; set; }

        string CellElevation { get; set; }

        List<CheckBoxItem> Settings { get; set; }

        List<CheckBoxItem> Convert { get; set; }

        List<CheckBoxItem> ConvertAdditional { get; set; }
    }
}
