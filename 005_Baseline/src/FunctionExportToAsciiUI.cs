/*
 * Asks for a feature class to export and an output folder, which has no default. After ShowDialog,
 * OK returns a two-item list: the picked IFeatureClass and the folder as a string. Any other
 * result returns null.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.ArcMapUI;

namespace Baseline
{
    public class FunctionExportToAsciiUI
    {
        public object Execute()
        {
            List<object> result = null;
            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgExportToAscii_Title, content, "dest_3_8");

            // This filter accepts feature classes in general, not only polygon ones.
            IGxObjectFilter polygonFilter = new GxFilterFeatureClassesClass();
            OpenFeatureClassDialogControl featureclass = new OpenFeatureClassDialogControl(Baseline.Localization.Baseline_UI.LblSelectExportLayer, "", polygonFilter);
            form.AddCustomControl(featureclass);

            FolderControl folderControl = form.AddFolderControl(Baseline.Localization.Baseline_UI.LblSelectOutputDirectory, "");

            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                result = new List<object>();
                // The explicit cast throws InvalidCastException if the control returns a non-null
                // value that is not an IFeatureClass.
                result.Add((IFeatureClass)featureclass.ReturnValue);
                result.Add(folderControl.ReturnValue.ToString());
            }
            form.Dispose();
            return result;
        }
    }
}
