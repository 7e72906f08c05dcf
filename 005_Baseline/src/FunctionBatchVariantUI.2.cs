/*
 * Shows the batch-actions dialog for the active variant and returns the user's choices as a list
 * of ten values, or null when the dialog is not confirmed. Execute first sets one flag per batch
 * function. The flags come either from the names in the variant's batch file or from fixed
 * defaults, and they become the initial state of the dialog's rows. While the dialog is open,
 * checkbox handlers keep some flags in step with the user. Button handlers open each step's own
 * dialog in batch mode and write its confirmed settings with that step's WriteToListFile. The
 * model-conversion buttons pass the current flags on, so their dialogs see which earlier steps are
 * selected.
 */
namespace Baseline
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System;
    using Baseline.Localization;

    public class FunctionBatchVariantUI
    {
        /// <summary>
        /// Taken from the BaselineSystem singleton; only its Settings are read here.
        /// </summary>
        private BaselineSystem baseline;
        /// <summary>
        /// Supplies the active variant for the batch file lookup and the dialog, and the default
        /// for the save-only checkbox.
        /// </summary>
        private Settings settings;

        /// <summary>
        /// One flag per batch function. Execute sets them and hands them to the rows as initial
        /// checked states. Afterwards the checkbox handlers update the weirs, ecotopes, roughness,
        /// RGF and elevation model flags. The assimilation, Waqua and Delft3D rows have no checkbox
        /// handler, so those fields keep the value set in Execute.
        /// </summary>
        private bool assimilateMeasures;
        private bool createWeirs;
        private bool clusterEcotopes;
        private bool createRoughnessElements;
        private bool convertRGF;
        private bool computeElevationModel;
        private bool conversionModel;
        private bool conversionDelft3D;

        /// <summary>
        /// Every flag starts false (computeElevationModel by the field default), so when the batch
        /// file is read only the functions named in it become true.
        /// </summary>
        public FunctionBatchVariantUI()
        {
            this.baseline = BaselineSystem.GetInstance();
            this.settings = baseline.Settings;

            this.assimilateMeasures = false;
            this.createWeirs = false;
            this.clusterEcotopes = false;
            this.createRoughnessElements = false;
            this.convertRGF = false;
            this.conversionModel = false;
            this.conversionDelft3D = false;
        }

        /// <summary> Execute the func. Opens a dialog box where the user can change various parameters. (v5.3) </summary>
        /// <returns>Returns a list with the parameter values.</returns>
        public object Execute()
        {
            // Stays null unless the dialog is closed with OK, so a null return means the user
            // cancelled.
            List<Object> batchValue = null;

            // Check whether the variant exist
            GeoDatabaseHelper.CheckActiveVariant(settings.ActiveVariant);

            // Filled by ReadBatchFile with the function names listed for the variant; the fixed
            // defaults below are used only when the read reports false.
            List<string> batchFunctionList = new List<string>();
            if (GeoDatabaseHelper.ReadBatchFile(settings.ActiveVariant, batchFunctionList))
            {
                // Each name is compared case-insensitively with the list names from the data
                // protocol, so a name differing only in case still sets its flag. Names that match
                // none are ignored. Flags are only ever set to true in this loop, so a function
                // absent from the file keeps its current value.
                foreach (string batchFunction in batchFunctionList)
                {
                    if (string.Compare(batchFunction, GeoDatabaseHelper.DataProtocol.AssimilateMeasuresListName, true) == 0)
                    {
                        assimilateMeasures = true;
                    }
                    else if (string.Compare(batchFunction, GeoDatabaseHelper.DataProtocol.WeirsListName, true) == 0)
                    {
                        createWeirs = true;
                    }
                    else if (string.Compare(batchFunction, GeoDatabaseHelper.DataProtocol.EcotopesListName, true) == 0)
                    {
                        clusterEcotopes = true;
                    }
                    else if (string.Compare(batchFunction, GeoDatabaseHelper.DataProtocol.RoughnessElementsListName, true) == 0)
                    {
                        createRoughnessElements = true;
                    }
                    else if (string.Compare(batchFunction, GeoDatabaseHelper.DataProtocol.RgfListName, true) == 0)
                    {
                        convertRGF = true;
                    }
                    else if (string.Compare(batchFunction, GeoDatabaseHelper.DataProtocol.ElevationModelListName, true) == 0)
                    {
                        computeElevationModel = true;
                    }
                    else if (string.Compare(batchFunction, GeoDatabaseHelper.DataProtocol.WaquaListName, true) == 0)
                    {
                        conversionModel = true;
                    }
                    else if (string.Compare(batchFunction, GeoDatabaseHelper.DataProtocol.Delft3DListName, true) == 0)
                    {
                        conversionDelft3D = true;
                    }
                }
            }
            else
            {
                // ga met default verder
                this.assimilateMeasures = true;
                // Defaults when no batch file is read: every function except ecotope clustering
                // and RGF conversion starts selected.
                this.createWeirs = true;
                this.clusterEcotopes = false;
                this.createRoughnessElements = true;
                this.convertRGF = false;
                this.computeElevationModel = true;
                this.conversionModel = true;
                this.conversionDelft3D = true;
            }

            // display a dialog window with the corresponding parameters
            ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline_UI.DlgBatchActions_Title, buttonBarContents, "dest_3_6");
            // The variant row's ReturnValue becomes the first entry of the result list.
            StringControl activeVariantControl = form.AddStringControl(Baseline_UI.LblActiveVariant, settings.ActiveVariant, true);

            // Each SelectBatchFunctionControl receives the button caption and click handler, the
            // function caption, its initial checked state and, for some rows, a checkbox handler.
            // A row built without a checkbox handler never updates its field while the dialog is
            // open.
            SelectBatchFunctionControl assimilateMeasuresButtonControl = new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, OnAssimMeasuresButtonClick, Baseline_UI.CommandAssimilationMeasure_Caption, assimilateMeasures);
            form.AddCustomControl(assimilateMeasuresButtonControl);

            // Placed second on screen, but its value is the seventh entry of the result list.
            SelectBatchFunctionControl computeElevationModelButtonControl = new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, OnComputeElevationModelButtonClick, Baseline_UI.CommandComputeElevationmodel_Caption, computeElevationModel, OnComputeElevationModelCheckBoxClick);
            form.AddCustomControl(computeElevationModelButtonControl);

            SelectBatchFunctionControl createWeirsButtonControl = new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, OnCreateWeirsButtonClick, Baseline_UI.CommandCreateWeirs_Caption, createWeirs, OnCreateWeirsCheckBoxClick);
            form.AddCustomControl(createWeirsButtonControl);

            // Ecotope clustering has no parameter button, only a checkbox. Its flag is passed to
            // the roughness dialog when that row's button is clicked.
            SelectBatchFunctionControl clusterEcotopesButtonControl = new SelectBatchFunctionControl(Baseline_UI.CommandClusterEcotopes_Caption, clusterEcotopes, OnClusterEcotopesCheckBoxClick);
            form.AddCustomControl(clusterEcotopesButtonControl);

            SelectBatchFunctionControl createRoughnessElementsButtonControl = new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, OnCreateRoughnessElementsButtonClick, Baseline_UI.CommandCreateRoughnessElements_Caption, createRoughnessElements, OnCreateRoughnessElementsCheckBoxClick);
            form.AddCustomControl(createRoughnessElementsButtonControl);

            SelectBatchFunctionControl convertRGFButtonControl = new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, OnConvertRGFButtonClick, Baseline_UI.CommandConvertRGF_Caption, convertRGF, OnConvertRGFCheckBoxClick);
            form.AddCustomControl(convertRGFButtonControl);

            SelectBatchFunctionControl conversionWaquaButtonControl = new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, OnConversionWaquaButtonClick, Baseline_UI.CommandConversionWaqua_Caption, conversionModel);
            form.AddCustomControl(conversionWaquaButtonControl);

            SelectBatchFunctionControl conversionDelft3DButtonControl = new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, OnConversionDelft3DButtonClick, Baseline_UI.CommandConversionDelft3D_Caption, conversionDelft3D);
            form.AddCustomControl(conversionDelft3DButtonControl);

            bool boolSaveBatchSettingsDefault = false;
            // TryParse leaves the value false when the setting is not boolean text; for example
            // "True" gives true and "yes" gives false.
            bool.TryParse(settings.SaveBatchSettingsDefault, out boolSaveBatchSettingsDefault);
            CheckBoxControl checkBoxControlSaveOnly = form.AddCheckBoxControl(Baseline_UI.LblOnlySaveSettings, boolSaveBatchSettingsDefault);

            // Blocks until the dialog closes; the button and checkbox handlers below run during
            // this call.
            form.ShowDialog();

            if (form.DialogResult == DialogResult.OK)
            {
                // Entries are positional: variant, assimilation, weirs, ecotopes, roughness, RGF,
                // elevation model, Waqua, Delft3D, save-only. This order differs from the order of
                // the rows on the form.
                batchValue = new List<object>();
                batchValue.Add(activeVariantControl.ReturnValue);
                batchValue.Add(assimilateMeasuresButtonControl.ReturnValue);
                batchValue.Add(createWeirsButtonControl.ReturnValue);
                batchValue.Add(clusterEcotopesButtonControl.ReturnValue);
                batchValue.Add(createRoughnessElementsButtonControl.ReturnValue);
                batchValue.Add(convertRGFButtonControl.ReturnValue);
                batchValue.Add(computeElevationModelButtonControl.ReturnValue);
                batchValue.Add(conversionWaquaButtonControl.ReturnValue);
                batchValue.Add(conversionDelft3DButtonControl.ReturnValue);
                batchValue.Add(checkBoxControlSaveOnly.ReturnValue);
            }
             
            // Disposed only after every ReturnValue has been read, and on the cancel path as well.
            form.Dispose();

            return batchValue;
        }

        /// <summary>
        /// Opens the assimilation dialog in batch mode. When it returns values, they are wrapped in
        /// FunctionAssimilateMeasures and written with WriteToListFile. A cancelled dialog returns
        /// null, so nothing is written.
        /// </summary>
        private void OnAssimMeasuresButtonClick(object source, EventArgs e)
        {
            FunctionAssimilateMeasuresUI functionAssimilateMeasuresUI = new FunctionAssimilateMeasuresUI();
            object batchValueAssim = functionAssimilateMeasuresUI.Execute(true);
            if (batchValueAssim != null)
            {
                FunctionAssimilateMeasures functionAssimilateMeasures = new FunctionAssimilateMeasures(batchValueAssim);
                functionAssimilateMeasures.WriteToListFile();
            }
        }

        private void OnCreateWeirsCheckBoxClick(object source, EventArgs e)
        {
            // The source is cast to CheckBox, so a source of any other type throws
            // InvalidCastException.
            CheckBox checkBoxControl = (CheckBox)source;
            createWeirs = checkBoxControl.Checked;
        }

        /// <summary>
        /// Same pattern as the assimilation handler: batch-mode dialog, then WriteToListFile for a
        /// non-null result.
        /// </summary>
        private void OnCreateWeirsButtonClick(object source, EventArgs e)
        {
            FunctionAddWeirsUI functionAddWeirsUi = new FunctionAddWeirsUI();
            object batchValueAssim = functionAddWeirsUi.Execute(true);
            if (batchValueAssim != null)
            {
                FunctionAddWeirs functionAddWeirs = new FunctionAddWeirs(batchValueAssim);
                functionAddWeirs.WriteToListFile();
            }
        }

        private void OnClusterEcotopesCheckBoxClick(object source, EventArgs e)
        {
            // Keeps clusterEcotopes current, so the roughness button passes the state the user
            // sees.
            CheckBox checkBoxControl = (CheckBox)source;
            clusterEcotopes = checkBoxControl.Checked;
        }

        private void OnCreateRoughnessElementsCheckBoxClick(object source, EventArgs e)
        {
            CheckBox checkBoxControl = (CheckBox)source;
            // This flag is read by both model-conversion handlers.
            createRoughnessElements = checkBoxControl.Checked;
        }

        private void OnCreateRoughnessElementsButtonClick(object source, EventArgs e)
        {
            FunctionCreateRoughnessElementsUI functionCreateRoughnessElementsUI = new FunctionCreateRoughnessElementsUI();
            object batchValue = null;

            try
            {
                // Passing clusterEcotopes decides whether the roughness dialog accepts a missing
                // ecotope feature class. Execute may throw BaselineException before its dialog
                // appears, for instance when that class is missing and clustering is off.
                batchValue = functionCreateRoughnessElementsUI.Execute(true, this.clusterEcotopes);
            }
            catch (BaselineException ex)
            {
                // The message goes to a message box and to both the file and console logs.
                // batchValue stays null, so nothing is written for a failed run.
                BaselineMessageBox.ShowError(ex.Message);
                BaselineSystem baseline = BaselineSystem.GetInstance();
                baseline.Log.Error(EnumLogType.File, ex.Message);
                baseline.Log.Error(EnumLogType.Console, ex.Message);
            }
            
            if (batchValue != null)
            {
                FunctionCreateRoughnessElements functionCreateRoughnessElements = new FunctionCreateRoughnessElements(batchValue);
                functionCreateRoughnessElements.WriteToListFile();
            }
        }

        private void OnComputeElevationModelCheckBoxClick(object source, EventArgs e)
        {
            CheckBox checkBoxControl = (CheckBox)source;
            // This flag is read by both model-conversion handlers.
            computeElevationModel = checkBoxControl.Checked;
        }

        private void OnComputeElevationModelButtonClick(object source, EventArgs e)
        {
            FunctionComputeElevationModelUI functionComputeElevationModelUI = new FunctionComputeElevationModelUI();
            // A null result, from cancelling or declining an overwrite in that dialog, skips the
            // write.
            object batchValue = functionComputeElevationModelUI.Execute(true);
            if (batchValue != null)
            {
                FunctionComputeElevationModel functionComputeElevationModel = new FunctionComputeElevationModel(batchValue);
                functionComputeElevationModel.WriteToListFile();
            }
        }

        private void OnConvertRGFCheckBoxClick(object source, EventArgs e)
        {
            CheckBox checkBoxControl = (CheckBox)source;
            // This flag is read by both model-conversion handlers.
            convertRGF = checkBoxControl.Checked;
        }

        private void OnConvertRGFButtonClick(object source, EventArgs e)
        {
            FunctionConvertRGFUI functionConvertRGFUI = new FunctionConvertRGFUI();
            // Same pattern as the other parameter buttons: non-null values go to
            // FunctionConvertRgf.WriteToListFile.
            object batchValue = functionConvertRGFUI.Execute(true);
            if (batchValue != null)
            {
                FunctionConvertRgf functionConvertRgf = new FunctionConvertRgf(batchValue);
                functionConvertRgf.WriteToListFile();
            }
        }

        private void OnConversionWaquaButtonClick(object source, EventArgs e)
        {
            FunctionConversionModelUI functionConversionModelUI = new FunctionConversionModelUI(ModelType.Waqua);
            // The four flags tell the conversion dialog which preceding steps are selected. They
            // reflect checkbox changes made in this dialog up to the moment of the click.
            object batchValue = functionConversionModelUI.Execute(true, convertRGF, createWeirs, createRoughnessElements, computeElevationModel);
            if (batchValue != null)
            {
                FunctionConversionModel functionConversionModel = new FunctionConversionModel(ModelType.Waqua, batchValue);
                functionConversionModel.WriteToListFile();
            }
        }

        private void OnConversionDelft3DButtonClick(object source, EventArgs e)
        {
            FunctionConversionModelUI functionConversionModelUI = new FunctionConversionModelUI(ModelType.Delft3D);
            // Same as the Waqua handler, except that ModelType.Delft3D is given both to the dialog
            // and to FunctionConversionModel.
            object batchValue = functionConversionModelUI.Execute(true, convertRGF, createWeirs, createRoughnessElements, computeElevationModel);
            if (batchValue != null)
            {
                FunctionConversionModel functionConversionModel = new FunctionConversionModel(ModelType.Delft3D, batchValue);
                functionConversionModel.WriteToListFile();
            }
        }
    }
}
