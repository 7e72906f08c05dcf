/*
 * Ribbon button that shows the dock pane of the Python tool "bas2fm2" in the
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
    internal class ButtonNetCdfToBas2Fm : PythonPaneButton
    {
        /// <summary>
        /// The pane is looked up in the shared PythonTools registry once, when the button is
        /// constructed.
        /// </summary>
        public ButtonNetCdfToBas2Fm() : base(PythonTools.Instance.Get(Python.PythonModule.InitialConditionsUsers, "bas2fm2").Dockpane)
        { }

        protected override void OnClick()
        {
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                ShowPane();
        }
    }
}
