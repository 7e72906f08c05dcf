/*
 * Ribbon button that shows the dock pane of the Python tool "Baseline5To7" in the
 * CoSMoHydroCoefficients module, but only when the add-in module's pre-open check passes.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Controls.Common.Items;
using Baseline.Logic;
using Baseline.Logic.Constants;
using Python = Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Toolbar.AdvancedTools
{
    internal class ButtonBaseline5To7Converter : PythonPaneButton
    {
        /// <summary>
        /// The pane is looked up in the shared PythonTools registry once, when the button is
        /// constructed.
        /// </summary>
        public ButtonBaseline5To7Converter() : base(PythonTools.Instance.Get(Python.PythonModule.CoSMoHydroCoefficients, "Baseline5To7").Dockpane)
        { }

        protected override void OnClick()
        {
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                ShowPane();
        }
    }
}
