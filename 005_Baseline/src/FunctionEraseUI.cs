/*
 * Collects the inputs for an erase: an input folder that starts at the active variant, a polygon
 * feature class picked as the erase layer, and an output directory name. After ShowDialog, OK
 * yields a three-item list of the controls' raw ReturnValue objects in that order. Any other
 * result yields null.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.ArcMapUI;

namespace Baseline
{
    public class FunctionEraseUI
    {
        public object Execute()
        {
            List<object> result = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgErase_Title, content, "dest_3_2");
            FolderControl fcFrom = form.AddFolderControl(Baseline.Localization.Baseline_UI.LblSelectInputDirectory, settings.ActiveVariant);

            // The catalog filter lets the browser list only polygon feature classes.
            IGxObjectFilter polygonFilter = new GxFilterPolygonFeatureClassesClass();
            OpenFeatureClassDialogControl toGeometry = new OpenFeatureClassDialogControl(Baseline.Localization.Baseline_UI.LblSelectEraseLayer, "", polygonFilter);
            form.AddCustomControl(toGeometry);

            StringControl outputEraseName = form.AddStringControl(Baseline.Localization.Baseline_UI.LblOutputDirName, "");

            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                result = new List<object>();
                // Nothing is converted here, so each item keeps whatever type its control returns.
                result.Add(fcFrom.ReturnValue);
                result.Add(toGeometry.ReturnValue);
                result.Add(outputEraseName.ReturnValue);
            }
            form.Dispose();
            return result;
        }
    }
}
