/*
 * Asks whether to create a variant or a measure, in which parent folder, and under what name. A
 * radio list gives the kind, and the folder starts from a location derived from the active
 * variant's directory state. On OK, Execute returns a three-item list: kind, folder, name. Any
 * other result returns null. TextInputChanged is the name control's callback and removes spaces.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

namespace Baseline
{
    public class FunctionAddVariantOrMeasureUI
    {
        public object Execute()
        {
            List<string> parameters = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.CommandAddVariant_Caption, content, "dest_2_4");

            List<string> setAsMeasure = new List<string> { Baseline.Localization.Baseline_UI.LblVariant, Baseline.Localization.Baseline_UI.LblMeasure };
            // Labels are localized, but the values are the VariantType names. The returned kind is
            // therefore "Variant" or "Measure" whatever the UI language, and index 0 preselects
            // Variant.
            List<string> setAsMeasureEnum = new List<string> { VariantType.Variant.ToString(), VariantType.Measure.ToString() };
            RadioButtonListControl setAsMeasureRadiobutton = form.AddRadioButtonListControl(Baseline.Localization.Baseline_UI.DlgAddSchematization_Description,
                                                                         setAsMeasure, setAsMeasureEnum, 0);

            // get the directory from active variant
            VariantDirState variantDirState = GeoDatabaseHelper.CheckStateVariantDir(settings.ActiveVariant);
            string dir;
            // When CheckStateVariantDir reports any of these three states, the folder starts
            // empty. Any other state starts it at the parent of the active variant, so an active
            // variant at D:\work\v1 gives D:\work.
            if (variantDirState == VariantDirState.VariantDir ||
                variantDirState == VariantDirState.AmbiguousDir ||
                variantDirState == VariantDirState.InvalidDir)
            {
                dir = "";
            }
            else
            {
                dir = new DirectoryInfo(settings.ActiveVariant).Parent.FullName;
            }
            // add folder and variant name
            FolderControl variantFolder = form.AddFolderControl(Baseline.Localization.Baseline_UI.DlgAddVariant_Description, dir);
            StringControl variantName = form.AddStringControl(Baseline.Localization.Baseline_UI.LblVariantName, "", false, TextInputChanged);

            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                parameters = new List<string>();
                // The order is positional: kind, folder, name.
                parameters.Add(setAsMeasureRadiobutton.ReturnValue.ToString());
                parameters.Add(variantFolder.ReturnValue.ToString());
                parameters.Add(variantName.ReturnValue.ToString());
            }
            form.Dispose();
            return parameters;
        }

        /// <summary>
        /// Removes only the space character, so "new variant" becomes "newvariant". Null returns
        /// null.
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
