/*
 * Asks the user to confirm an ecotope clustering run on the active variant. The dialog shows the
 * variant path read-only plus a description. On OK, if the EcotopenRuwheid feature class already
 * exists in the variant's geodatabase, a Yes/No box asks whether to go on. Only OK followed by Yes
 * returns the variant path string. Every other outcome returns null.
 */
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    public class FunctionClusterEcotopesUI
    {
        public object Execute(bool batch)
        {
            object result = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            // The geodatabase is opened before the dialog so the existence check after OK can use
            // it.
            IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant);

            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgClusterEcotopes_Title, content, "dest_4_3");
            StringControl stringControl = form.AddStringControl(Baseline.Localization.Baseline_UI.LblActiveVariant, settings.ActiveVariant, true);
            form.AddLabelControl(Baseline.Localization.Baseline_UI.DlgClusterEcotopes_Description);

            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                DialogResult msgbox = DialogResult.Yes;
                if (FeatureClassHelper.ExistsFeatureClass(workspace,GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name))
                {
                    msgbox = BaselineMessageBox.ShowYesNo(Baseline.Localization.Baseline_UI.MessageEcotopenRuwheidExists);
                }

                if (msgbox == DialogResult.Yes)
                {
                    // The result is the text of the read-only control, which holds the active
                    // variant path it was given.
                    result = stringControl.ReturnValue.ToString();
                }
            }
            form.Dispose();
            return result;
        }
    }
}
