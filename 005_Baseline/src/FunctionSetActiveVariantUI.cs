/*
 * Asks for the variant folder to make active, plus three options, and returns them all as strings.
 * The folder starts at the current active variant. Refresh and compact start unchecked, and set
 * indices starts checked. After ShowDialog, OK yields a four-item list of folder, refresh, compact
 * and indices, each produced by ToString on its control's ReturnValue. Any other result yields
 * null.
 */
using System.Windows.Forms;
using System.Collections.Generic;

namespace Baseline
{
    public class FunctionSetActiveVariantUI
    {
        public object Execute()
        {
            List<string> parameters = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgSelectActiveVariant_Title, content, "dest_2_2");
            FolderControl folderControl = form.AddFolderControl(Baseline.Localization.Baseline_UI.DlgSelectActiveVariant_Description, settings.ActiveVariant);

            CheckBoxControl cbRefreshData = form.AddCheckBoxControl(Baseline.Localization.Baseline_UI.DlgAddVariant_LblRefresh, false);
            CheckBoxControl cbCompactDB = form.AddCheckBoxControl(Baseline.Localization.Baseline_UI.DlgAddVariant_LblCompact, false);
            CheckBoxControl cbSetIndices = form.AddCheckBoxControl(Baseline.Localization.Baseline_UI.DlgAddVariant_LblSetIndices, true);

            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                parameters = new List<string>();
                // The order is positional, so whoever reads the list must follow the same order:
                // folder, refresh, compact, set indices.
                parameters.Add(folderControl.ReturnValue.ToString());
                parameters.Add(cbRefreshData.ReturnValue.ToString());
                parameters.Add(cbCompactDB.ReturnValue.ToString());
                parameters.Add(cbSetIndices.ReturnValue.ToString());
            }
            form.Dispose();
            return parameters;
        }
    }
}
