/*
 * Shows a modal form with a spatial reference picker seeded from the projection setting, and
 * returns the chosen ISpatialReference or null.
 */
using System.Windows.Forms;
using ESRI.ArcGIS.Geometry;
using Baseline.Localization;

namespace Baseline
{
    public class FunctionSetProjectionUI
    {
        /// <summary>
        /// Refreshed from the shared system on every Execute call.
        /// </summary>
        private Settings settings;

        /// <summary>
        /// Execute the user interface for setting projection
        /// </summary>
        /// <returns>The new spatial reference system</returns>
        public object Execute()
        {
            ISpatialReference spatialReferenceSystem = null;

            var baseline = BaselineSystem.GetInstance();
            settings = baseline.Settings;

            var buttonBarContents = new ButtonBarContents(true, true, true);
            var baseForm = new BaseForm(Baseline_UI.DlgSetProjection_Title, buttonBarContents, "dest_2_6");

            var srsControl = new SpatialReferenceControl(settings.Projection, Baseline_UI.LblSetProjection)
            {
            };

            baseForm.AddCustomControl(srsControl);

            baseForm.ShowDialog();

            // Any result other than OK returns null; on OK the value may still be null if no valid
            // reference was ever set.
            switch (baseForm.DialogResult)
            {
                case DialogResult.OK:
                    spatialReferenceSystem = srsControl.ReturnValue as ISpatialReference;
                    break;

                case DialogResult.Cancel:
                    break;
            }

            // Disposed only after the control's value has been read.
            baseForm.Dispose();

            return spatialReferenceSystem;
        }
    }
}
