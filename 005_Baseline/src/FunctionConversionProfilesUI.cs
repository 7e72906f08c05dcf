/*
 * Collects the settings for converting the active variant's SOBEK schematization to profiles
 * through a dialog, and returns them as an ordered argument list. Execute builds the form,
 * including two buttons whose handlers open option and levels-per-section dialogs on a shared
 * FunctionConversionSobekSettingsUi instance, and after OK passes the entered values to Validate.
 * Validate gathers every problem into one message and throws a BaselineException, so invalid input
 * stops Execute before it returns any arguments. The settings object must be created in Execute
 * before the form is shown, since both button handlers and the final argument list use it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Baseline.Core;
using ESRI.ArcGIS.Geodatabase;
using log4net;
namespace Baseline
{
    /// <summary>
    /// User interface for conversion to profiles. Implements <see cref="IFunctionProvider"/>
    /// </summary>
    public class FunctionConversionProfilesUI
    {
        private BaselineSystem baseline;
        /// <summary>
        /// Created anew on each Execute call; the button handlers edit it while the form is open,
        /// and its Options and LevelsPerSection are read after OK, so choices made in one call do
        /// not carry over to the next.
        /// </summary>
        private FunctionConversionSobekSettingsUi functionConversionSobekSettingsUi;

        #region Validation
        /// <summary>
        /// Checks all conditions instead of stopping at the first, appending one localized message
        /// per failure after a title, and throws a single BaselineException if any check failed; it
        /// returns normally when everything passes.
        /// </summary>
        private void Validate(string variantPath, string sobekPath, string sdsFile, int beginvakNumber, int eindvakNumber)
        {
            bool error = false; //state variable
            bool subError = false; //path may not exists

            StringBuilder errorMsg = new StringBuilder();
            errorMsg.Insert(0, string.Format("{0}{1}", Localization.Baseline_UI.MessageValidationTitle, "\n\n"));

            // When the chosen folder is not a SOBEK schematization of the variant, subError also
            // skips the file checks below, since their paths are built from that folder.
            if (!GeoDatabaseHelper.IsSchematization(sobekPath, variantPath, ModelType.Sobek))
            {
                errorMsg.AppendFormat(string.Format("{0}{1}", string.Format(Localization.Baseline_UI.MessageSobekPathInvalid, sobekPath), "\n\n"));
                error = subError = true;
            }

            // Equal numbers pass, so a single compartment such as 1 to 1 (the form's defaults) is
            // allowed, while 5 to 3 fails.
            if (beginvakNumber > eindvakNumber)
            {
                errorMsg.AppendFormat(string.Format("{0}{1}", string.Format(Localization.Baseline_UI.MessageCompartmentNumbersInvalid, beginvakNumber, eindvakNumber), "\n\n"));
                error = true;
            }

            //sobek schematization files must exists
            if (!subError)
            {
                // The results CSV, the schematization CSV and the SDS file are all expected in the
                // invoer subfolder of the chosen SOBEK folder.
                string sobekInvoerPath = System.IO.Path.Combine(sobekPath, GeoDatabaseHelper.DataProtocol.DirectoryNames.Invoer);

                string sobekResultsCsv = System.IO.Path.Combine(sobekInvoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekResultsCsvFile);
                if (!IOHelper.FileExists(sobekResultsCsv))
                {
                    errorMsg.AppendFormat(string.Format("{0}{1}", string.Format(Localization.Baseline_UI.MessageSobekFileInvalid, GeoDatabaseHelper.DataProtocol.FileNames.SobekResultsCsvFile, sobekResultsCsv), "\n\n"));
                    error = true;
                }

                string selectedSds = IOHelper.FilePath(sdsFile);
                // Compares IOHelper.FilePath of the chosen SDS file with that invoer folder,
                // ignoring case; the message shows where the file was expected by combining the
                // invoer folder with the chosen file name.
                if (string.Compare(selectedSds, sobekInvoerPath, true) != 0)
                {
                    errorMsg.AppendFormat(string.Format("{0}{1}", string.Format(Localization.Baseline_UI.MessageSobekSdsFileInvalid, sdsFile, System.IO.Path.Combine(sobekInvoerPath, System.IO.Path.GetFileName(sdsFile))), "\n\n"));
                    error = true;
                }

                string sobekSchematizationCsv = System.IO.Path.Combine(sobekInvoerPath, GeoDatabaseHelper.DataProtocol.FileNames.SobekSchematizationCsvFile);
                if (!IOHelper.FileExists(sobekSchematizationCsv))
                {
                    errorMsg.AppendFormat(string.Format("{0}{1}", string.Format(Localization.Baseline_UI.MessageSobekFileInvalid, GeoDatabaseHelper.DataProtocol.FileNames.SobekSchematizationCsvFile, sobekSchematizationCsv), "\n\n"));
                    error = true;
                }
            }

            if (error)
            {
                // The message lists every failure found, each followed by a blank line.
                throw new BaselineException(errorMsg.ToString());
            }
        }
        #endregion Validation

        /// <summary>
        /// This method executes the functionality.
        /// Opens a <see cref="BaseForm">form</see> where the user can make some choices concerning which 
        /// <see cref="FunctionBasconUI.Execute">Baseline files</see> are used in the conversion from schema to profiles
        /// </summary>
        /// <returns>A <see cref="List{T}"/> as a State-Object to Function.Execute(object).</returns>
        public object Execute()
        {
            baseline = BaselineSystem.GetInstance();
            // Must be assigned before ShowDialog, because OnOptionsClick and
            // OnLevelsPerSectionClick use this field when their buttons are pressed.
            functionConversionSobekSettingsUi = new FunctionConversionSobekSettingsUi();

            Settings settings = baseline.Settings;

            string activeVariant = settings.ActiveVariant;
            string sobekPath = GeoDatabaseHelper.SobekPath(activeVariant);

            List<object> functionArgs = null;
            var buttonContents = new ButtonBarContents(true, true, true);
            using (var baseForm = new BaseForm(Localization.Baseline_UI.DlgConversionToProfilesTitle, buttonContents, "dest_5_33"))
            {
                baseForm.AddStringControl(Baseline.Localization.Baseline_UI.LblActiveVariant, activeVariant, true);

                // The folder and file controls both start at the variant's SOBEK path; the SDS
                // filter accepts any file, and Validate later checks where it lies.
                var sobekControl = baseForm.AddFolderControl(Baseline.Localization.Baseline_UI.LblSelectSobekFolder, GeoDatabaseHelper.SobekPath(settings.ActiveVariant));
                var sdsFileControl = baseForm.AddFileControl(Baseline.Localization.Baseline_UI.LblSelectSDSFile, sobekPath, "All Files|*.*");

                // Both compartment numbers default to 1, which passes the begin-not-above-end
                // check.
                var beginvakControl = baseForm.AddIntegerControl(Localization.Baseline_UI.LblStartCompartmentNumber, 1);
                var eindvakControl = baseForm.AddIntegerControl(Localization.Baseline_UI.LblEndCompartmentNumber, 1);

                //parameter settings extra
                baseForm.AddButtonControl(Baseline.Localization.Baseline_UI.LblSobekOptions, OnOptionsClick);
                baseForm.AddButtonControl(Baseline.Localization.Baseline_UI.LblSobekLevelsPerSection, OnLevelsPerSectionClick);

                baseForm.ShowDialog();

                DialogResult result = baseForm.DialogResult;
                functionArgs = new List<object>();
                if (result == DialogResult.OK)
                {
                    // If Validate throws, the exception leaves this method through the using
                    // block, which disposes the form, and no arguments are returned.
                    Validate(activeVariant, sobekControl.ReturnValue.ToString(), sdsFileControl.ReturnValue.ToString(), Convert.ToInt32(beginvakControl.ReturnValue), Convert.ToInt32(eindvakControl.ReturnValue));

                    // Argument order: SOBEK folder, SDS file, begin and end compartment numbers,
                    // then the options and levels-per-section values from the settings object.
                    functionArgs.Add(sobekControl.ReturnValue);
                    functionArgs.Add(sdsFileControl.ReturnValue);
                    functionArgs.Add(beginvakControl.ReturnValue);
                    functionArgs.Add(eindvakControl.ReturnValue);

                    functionArgs.Add(functionConversionSobekSettingsUi.Options); //also return as it contains defaultvalues based on application variables
                    functionArgs.Add(functionConversionSobekSettingsUi.LevelsPerSection); //also return as it contains defaultvalues based on application variables
                }
                else
                {
                    // Any result other than OK discards the list created above, so the caller
                    // receives null.
                    functionArgs = null;
                }
            }
            return functionArgs;
        }

        private void OnOptionsClick(object source, EventArgs e)
        {
            // Opens the options dialog on the shared settings object, passing a string that
            // extends the main form's "dest_5_33"; the changes stay in that object until the
            // argument list is built.
            functionConversionSobekSettingsUi.ExecuteOptions("dest_5_33_1");
        }

        private void OnLevelsPerSectionClick(object source, EventArgs e)
        {
            // Same pattern as OnOptionsClick, for the levels-per-section dialog.
            functionConversionSobekSettingsUi.ExecuteLevels("dest_5_33_2");
        }

    }

}
