/*
 * Ribbon button that shows the dock pane of the Python tool "raster1x1points5x5" in the CoSMoHydro
 * module, but only when the pre-open check passes.
 */
using ArcGIS.Desktop.Framework.Contracts;

using Baseline.Controls.Common.Items;
using Baseline.Logic;
using Baseline.Logic.Constants;
using Python = Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Toolbar.AdvancedTools
{
    internal class ButtonRaster1ToPoints5 : PythonPaneButton
    {
        /// <summary>
        /// The pane is looked up in the shared PythonTools registry once, when the button is
        /// constructed.
        /// </summary>
        public ButtonRaster1ToPoints5() : base(PythonTools.Instance.Get(Python.PythonModule.CoSMoHydro, "raster1x1points5x5").Dockpane)
        { }

        protected override void OnClick()
        {
            if (AddIn.BaselineModule.CheckBeforeOpen(true, true))
                ShowPane();
        }
    }
}
