/*
 * Ribbon button that shows the dock pane of the Python tool "ApplyingSubgridMethod" in the
 * InitialConditionsUsers module, but only when the pre-open check passes.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Controls.Common.Items;
using Baseline.Logic;
using Baseline.Logic.Constants;
using Python = Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Toolbar.Models
{
    internal class ButtonApplyingSubgridMethod : PythonPaneButton
    {
        /// <summary>
        /// The pane is looked up in the shared PythonTools registry once, when the button is
        /// constructed.
        /// </summary>
        public ButtonApplyingSubgridMethod() : base(PythonTools.Instance.Get(Python.PythonModule.InitialConditionsUsers, "ApplyingSubgridMethod").Dockpane)
        { }

        protected override void OnClick()
        {
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                ShowPane();
        }
    }
}
