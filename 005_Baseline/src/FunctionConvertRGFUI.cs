namespace Baseline
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Forms.Progressor;
    using System;
    using Baseline.Localization;

    /// <summary> Opens a dialog window, where the user can change various import output settings. </summary>
    public class FunctionConvertRGFUI
    {
        /// <summary> Opens a dialog box where the user can change various import output settings. </summary>
        /// <returns>Returns a list with the parameter values.</returns>
        public object Execute(bool batch)
        {
            // Null unless the dialog ends with OK.
            List<Object> batchValue = null;

            Settings settings = BaselineSystem.GetInstance().Settings;

            // Initialize the dialog window with default settings
            string rgfCopyToVariant;
            string rgfFile;
            bool rgfOnlyGroundLevel;

            string[] rgfArray;

            if (batch && GeoDatabaseHelper.ReadRgfListFile(settings.ActiveVariant, out rgfArray))
            {
                // overschrijf defaults
                rgfCopyToVariant = rgfArray[0];
                // The stored file is combined with the first entry as a prefix, so the saved file
                // entry is relative to that value.
                rgfFile = rgfCopyToVariant + rgfArray[1];
                // Throws FormatException if the third entry is not "True" or "False" in some
                // casing.
                rgfOnlyGroundLevel = System.Convert.ToBoolean(rgfArray[2]);
            }
            else
            {
                // ga met default verder
                rgfCopyToVariant = settings.ActiveVariant;
                // Default file path starts as the variant name, the same prefix used when reading
                // the list file.
                rgfFile = settings.ActiveVariant;
                rgfOnlyGroundLevel = false;
            }

            // display a dialog window with the corresponding parameters
            ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline_UI.DlgConvertRgf_Title, buttonBarContents, "dest_4_7");
            StringControl copyToVariantControl = form.AddStringControl(Baseline_UI.LblActiveVariant, rgfCopyToVariant, true);
            FileControl fileControl = form.AddFileControl(Baseline_UI.LblSelectRGFFile,
                                                            rgfFile,
                                                            "RGF Files (*.rgf, *.grd)|*.rgf;*.grd");

            Dictionary<string, bool> csvOptions = new Dictionary<string, bool>();
            csvOptions.Add(Baseline_UI.LblOnlyRoosmnl, rgfOnlyGroundLevel);
            CheckBoxListControl csvOptionsControl = form.AddCheckBoxListControl("", csvOptions);

            form.ShowDialog();

            if (form.DialogResult == DialogResult.OK)
            {
                batchValue = new List<object>();
                batchValue.Add(copyToVariantControl.ReturnValue);
                batchValue.Add(fileControl.ReturnValue);
                // Order is fixed: variant, file path, options checklist with the single
                // ground-level option.
                batchValue.Add(csvOptionsControl.ReturnValue);
            }

            form.Dispose();

            return batchValue;
        }
    }
}
