/*
 * Collects the parameters for assimilating measures into the active variant through a modal
 * dialog. In batch mode it first tries to prefill the variant folder and the skip-check flag from
 * the variant's saved parameters file. Otherwise it uses the active variant path with the check
 * skipped. It returns a two-element array (variant folder, skip flag) when the user presses OK,
 * and null when they do not.
 */
using System.Windows.Forms;

using Baseline.Localization;

using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    public class FunctionAssimilateMeasuresUI
    {
        public object Execute(bool batch)
        {
            object[] result = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            string newActiveVariantDirectory;
            bool skipCurveCheck;
            string[] ar;

            // The saved parameter file is used only in batch mode, and only when it can be read.
            // Its first entry is the variant folder and its second the skip flag. bool.Parse
            // throws unless that entry reads true or false.
            if (batch && VariantDataHelper.ReadAssimilateMeasuresParametersFile(settings.ActiveVariantPath, out ar))
            {
                newActiveVariantDirectory = ar[0];
                skipCurveCheck = bool.Parse(ar[1]);
            }
            else
            {
                newActiveVariantDirectory = settings.ActiveVariantPath;
                skipCurveCheck = true;
            }

            // The chosen folder must be non-empty and must not be a measure. Either condition
            // throws before any dialog is built.
            if (newActiveVariantDirectory != string.Empty)
            {
                bool isMeasureType = VariantDataHelper.DetermineVariantType(newActiveVariantDirectory) == VariantType.Measure;
                if (isMeasureType)
                    throw new BaselineException(Baseline_Core.ErrorActiveVariantIsMeasure);
            }
            else
            {
                throw new BaselineException("Active variant is empty, choose an active Variant and try again");
            }

            // Select items
            ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
            BaseForm baseForm = new BaseForm(Baseline_UI.DlgAssimilateMeasures_Title, buttonBarContents, "dest_3_7");

            baseForm.AddLabelControl(Baseline_UI.DlgAssimilateMeasures_Description);
            StringControl activeVariantDirControl = baseForm.AddStringControl(Baseline_UI.LblActiveVariant, newActiveVariantDirectory, true);
            baseForm.AddLabelControl(Baseline_UI.LblCheckDataProtocol);
            CheckBoxControl skipCurveCheckControl = baseForm.AddCheckBoxControl(Baseline_UI.LblSkipCheck, skipCurveCheck);

            baseForm.ShowDialog();

            // Any result other than OK leaves result as null, which callers read as a cancel.
            if (baseForm.DialogResult == DialogResult.OK)
            {
                result = new object[]
                {
                    activeVariantDirControl.ReturnValue, 
                    skipCurveCheckControl.ReturnValue
                };
            }

            baseForm.Dispose();

            return result;
        }
    }
}
