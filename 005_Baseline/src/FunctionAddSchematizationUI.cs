/*
 * Asks which model software a new schematization is for, which variant folder it goes in, and what
 * the grid is called. The dialog has a four-option radio list, a folder prefilled with the active
 * variant, and a name box that strips spaces through TextInputChanged. After ShowDialog, OK yields
 * a three-item list in that order, and any other result yields null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Baseline
{
    public class FunctionAddSchematizationUI
    {
        public object Execute()
        {
            List<string> parameters = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgAddSchematization_Title, content, "dest_2_5");

            // modelsoftware keuze
            List<string> modelSoftware = new List<string> { Baseline.Localization.Baseline_UI.Delft3D, 
                                                            Baseline.Localization.Baseline_UI.Sobek,
                                                            Baseline.Localization.Baseline_UI.Waqua,
                                                            Baseline.Localization.Baseline_UI.Swan };

            // The same list is passed as labels and as values, so the returned choice is the
            // localized label text itself. Index 2 preselects the third entry.
            RadioButtonListControl modelSoftwareRadiobutton = form.AddRadioButtonListControl(Baseline.Localization.Baseline_UI.DlgAddSchematization_Description,
                                                                         modelSoftware, modelSoftware, 2);

            FolderControl variantFolder = form.AddFolderControl(Baseline.Localization.Baseline_UI.LblSelectVariant, settings.ActiveVariant);
            StringControl schematization = form.AddStringControl(Baseline.Localization.Baseline_UI.LblGridName, "", false, TextInputChanged);

            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                // The order is positional: software first, then variant folder, then grid name.
                // Each value is turned into a string with ToString.
                parameters = new List<string>();
                parameters.Add(modelSoftwareRadiobutton.ReturnValue.ToString());
                parameters.Add(variantFolder.ReturnValue.ToString());
                parameters.Add(schematization.ReturnValue.ToString());
            }
            form.Dispose();
            return parameters;
        }

        /// <summary>
        /// Strips every space, so "grid 01" becomes "grid01". Null input returns null.
        /// </summary>
        public string TextInputChanged(string value)
        {
            if (value != null)
            {
                return value.Replace(" ", "");
            }
            return null;
        }
    }
}
