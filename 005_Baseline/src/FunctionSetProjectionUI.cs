/*
 * Shows a modal dialog holding one spatial reference picker, seeded from the stored projection
 * setting, and returns the chosen ISpatialReference or null. OK returns whatever the control
 * holds. That may be the reference parsed from the setting if the user picked nothing.
 */
using System.Windows.Forms;

namespace Baseline
{
    public class FunctionSetProjectionUI
    {
        private Settings settings;

        public object Execute()
        {
            ESRI.ArcGIS.Geometry.ISpatialReference spatialReference = null;

            var baselineSystem = BaselineSystem.GetInstance();
            settings = baselineSystem.Settings;

            var buttonBarInmation = new ButtonBarContents(true, true, true);
            var form = new BaseForm(Localization.Baseline_UI.DlgSetProjection_Title, buttonBarInmation, "dest_2_6");

            SpatialReferenceControl control1 = new SpatialReferenceControl(settings.Projection, Localization.Baseline_UI.LblSetProjection);
            form.AddCustomControl(control1);

            form.ShowDialog();
            // Only OK reads the control's value. Any other result, including Cancel, leaves the
            // null default, which is what the caller gets.
            switch (form.DialogResult)
            {
                case DialogResult.OK:
                    spatialReference = control1.ReturnValue as ESRI.ArcGIS.Geometry.ISpatialReference;
                    break;
                case DialogResult.Cancel:
                    break;
            }

            form.Dispose();
            return spatialReference;
        }
    }
}
