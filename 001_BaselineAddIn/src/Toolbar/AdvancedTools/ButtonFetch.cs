/*
 * Ribbon button that shows the dock pane of the Python tool "Strijklengtetool" in the CoSMoHydro
 * module, but only when the add-in module's pre-open check passes.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Controls.Common.Items;
using Baseline.Logic;
using Baseline.Logic.Constants;
using Python = Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Toolbar.AdvancedTools
{
    internal class ButtonFetch : PythonPaneButton
    {
        /// <summary>
        /// The pane is looked up in the shared PythonTools registry once, when the button is
        /// constructed.
        /// </summary>
        public ButtonFetch() : base(PythonTools.Instance.Get(Python.PythonModule.CoSMoHydro, "Strijklengtetool").Dockpane)
        { }

        protected override void OnClick()
        {
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                ShowPane();
        }
    }
}
