/*
 * Collects the inputs for a clip: an input folder that starts at the active variant, a polygon
 * feature class picked through a catalog browser, and an output directory name. After ShowDialog,
 * OK yields a three-item list of the controls' raw ReturnValue objects in that order. Any other
 * result yields null.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using ESRI.ArcGIS.Catalog;

namespace Baseline
{
    public class FunctionClipUI
    {
        public object Execute()
        {
            List<object> result = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgClip_Title, content, "dest_3_1");
            FolderControl direcotory = form.AddFolderControl(Baseline.Localization.Baseline_UI.LblSelectInputDirectory, settings.ActiveVariant);

            // The filter limits the browse dialog to polygon feature classes.
            IGxObjectFilter polygonFilter = new GxFilterPolygonFeatureClassesClass();
            OpenFeatureClassDialogControl toGeometry = new OpenFeatureClassDialogControl(Baseline.Localization.Baseline_UI.LblSelectClippingLayer, "", polygonFilter);
            form.AddCustomControl(toGeometry);

            StringControl outputClipName = form.AddStringControl(Baseline.Localization.Baseline_UI.LblOutputDirName, "");

            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                result = new List<object>();
                // Items are stored uncast, so the caller must know each item's type by position.
                result.Add(direcotory.ReturnValue);
                result.Add(toGeometry.ReturnValue);
                result.Add(outputClipName.ReturnValue);
            }
            form.Dispose();
            return result;
        }
    }
}
