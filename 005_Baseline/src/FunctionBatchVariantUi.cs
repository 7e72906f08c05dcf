/*
 * Builds the batch dialog that chooses which of four processing steps run for the active variant.
 * Each step starts preselected according to the variant's batch file. Three of the steps carry a
 * parameters button that opens that step's own dialog in batch mode and writes the chosen values
 * to its list file. Execute returns six values in a fixed order when the user presses OK, and null
 * otherwise. The four step flags are instance state: Execute fills them and the controls read
 * them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Baseline.Functions;
using Baseline.Localization;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Framework;

namespace Baseline
{

    public class FunctionBatchVariantUi
    {
        private readonly Settings _settings;
        /// <summary>
        /// These flags start false and are only ever set to true inside Execute. Each one decides
        /// whether its step's selector starts selected.
        /// </summary>
        private bool _assimilateMeasures;
        private bool _bas2FmInput;
        private bool _bas2Fm;
        private bool _initialwaterlevel;

        public FunctionBatchVariantUi()
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();
            this._settings = baseline.Settings;
            this._assimilateMeasures = false;
            this._bas2FmInput = false;
            this._bas2Fm = false;
            this._initialwaterlevel = false;
        }

        public object Execute()
        {
            // This checks the active variant before anything is read from its folder.
            VariantDataHelper.CheckActiveVariant(this._settings.ActiveVariantPath);

            List<object> result = null;

            List<string> activatedFunctions;
            // Each name listed in the batch file is matched case-insensitively against the four
            // known parameter-list names, and a match switches that step on. Names that match none
            // of the four are ignored. A listed name switches its step on once, even if it appears
            // twice.
            if (VariantDataHelper.ReadBatchFile(this._settings.ActiveVariantPath, out activatedFunctions))
            {
                foreach (string function in activatedFunctions)
                {
                    if (string.Compare(function, DataProtocol.AssimilateMeasuresParameterListName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        this._assimilateMeasures = true;
                    }
                    else if (string.Compare(function, DataProtocol.Bas2FmInputParametersListName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        this._bas2FmInput = true;
                    }
                    else if (string.Compare(function, DataProtocol.Bas2FmParametersListName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        this._bas2Fm = true;
                    }
                    else if (string.Compare(function, DataProtocol.InitialWaterLevelListName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        this._initialwaterlevel = true;
                    }
                }
            }
            else
            {
                // When there is no readable batch file, every step starts selected.
                this._assimilateMeasures = true;
                this._bas2FmInput = true;
                this._bas2Fm = true;
                this._initialwaterlevel = true;
            }

            ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
            BaseForm baseForm = new BaseForm(Baseline_UI.DlgBatchActions_Title, buttonBarContents, "dest_3_6");

            StringControl activeVariant = baseForm.AddStringControl(Baseline_UI.LblActiveVariant,this._settings.ActiveVariantPath, true);

            // This selector pairs the step's checkbox with a parameters button wired to
            // OnAssimMeasuresButtonClick. The initial-waterlevel selector below is built without a
            // button.
            SelectBatchFunctionControl selectAssimilateMeasuresControl =
      new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, this.OnAssimMeasuresButtonClick,
                                     Baseline_UI.CommandAssimilationMeasure_Caption, this._assimilateMeasures);
            baseForm.AddCustomControl(selectAssimilateMeasuresControl);

            // This step has no parameters dialog, so only a caption and the starting selection are
            // passed.
            SelectBatchFunctionControl selectCreateInitialWaterlevelControl = new SelectBatchFunctionControl("Create initial waterlevel", this._initialwaterlevel);
            baseForm.AddCustomControl(selectCreateInitialWaterlevelControl);

            SelectBatchFunctionControl selectBas2FmInputControl = new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, this.OnBas2FmInputButtonClick, "convert netcdf to bas2fm", this._bas2FmInput);
            baseForm.AddCustomControl(selectBas2FmInputControl);

            SelectBatchFunctionControl selectBas2FmControl = new SelectBatchFunctionControl(Baseline_UI.CommandBatch_CaptionSetParameters, this.OnBas2FmButtonClick, "Conversion to D-Flow FM", this._bas2Fm);
            baseForm.AddCustomControl(selectBas2FmControl);

            bool defaultChoice;
            // If the setting is missing or is not a valid boolean, TryParse leaves defaultChoice
            // false, so the checkbox starts unticked.
            bool.TryParse(this._settings.SaveBatchSettingsDefault, out defaultChoice);

            CheckBoxControl saveBatchSettingsControl = baseForm.AddCheckBoxControl(Baseline_UI.LblOnlySaveSettings, defaultChoice);

            baseForm.ShowDialog();

            if (baseForm.DialogResult == DialogResult.OK)
            {
                // The order is fixed: variant path, then assimilate measures, initial waterlevel,
                // netcdf to bas2fm input, and conversion to D-Flow FM, then the save-settings-only
                // flag. Consumers index into this list by position.
                result = new List<object>();
                result.Add(activeVariant.ReturnValue);
                result.Add(selectAssimilateMeasuresControl.ReturnValue);
                result.Add(selectCreateInitialWaterlevelControl.ReturnValue);
                result.Add(selectBas2FmInputControl.ReturnValue);
                result.Add(selectBas2FmControl.ReturnValue);
                result.Add(saveBatchSettingsControl.ReturnValue);
            }

            baseForm.Dispose();

            return result;
        }

        /// <summary>
        /// This runs the assimilate-measures dialog in batch mode, so it can prefill from saved
        /// parameters. The result is written to the list file only if the user confirmed.
        /// </summary>
        private void OnAssimMeasuresButtonClick(object source, EventArgs e)
        {
            FunctionAssimilateMeasuresUI assimilateMeasuresUi = new FunctionAssimilateMeasuresUI();
            object parameters = assimilateMeasuresUi.Execute(true);
            if (parameters != null)
            {
                FunctionAssimilateMeasures assimilateMeasures = new FunctionAssimilateMeasures(parameters, false);
                assimilateMeasures.WriteToListFile();
            }
        }

        /// <summary>
        /// Any error while preparing or writing the D-Flow FM parameters is reported in a message
        /// box rather than allowed to escape the click handler.
        /// </summary>
        private void OnBas2FmButtonClick(object source, EventArgs e)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            try
            {
                FunctionBas2FmUi FunctionBas2FmUi = new FunctionBas2FmUi();
                List<string> parameters = FunctionBas2FmUi.Execute(true);
                if (parameters != null)
                {
                    FunctionBas2Fm FunctionBas2Fm = new FunctionBas2Fm(parameters);
                    FunctionBas2Fm.WriteToListFile(FunctionBas2FmUi.Labels);
                }
            }
            catch (FormatException)
            {
                BaselineMessageBox.ShowError("The current list of parameters " + DataProtocol.Files.Bas2FmParametersList + "\nis an old version and cannot be read in the current version.\ncheck the number (24) and type of parameters");
            }
            catch (Exception error)
            {
                // Other exceptions are written in full to the core log before a short message is
                // shown.
                baseline.Log.Error(EnumLogType.Core, error.ToString());
                BaselineMessageBox.ShowError("There was an error, check the batch log.");
            }
        }

        /// <summary>
        /// This handler mirrors the D-Flow FM one but has no exception handling of its own.
        /// </summary>
        private void OnBas2FmInputButtonClick(object source, EventArgs e)
        {
            FunctionBas2FmInputUi FunctionBas2FmInputUi = new FunctionBas2FmInputUi();
            List<string> parameters = FunctionBas2FmInputUi.Execute(true);
            if (parameters != null)
            {
                FunctionBas2FmInput bas2FmInputPreprocessor = new FunctionBas2FmInput(parameters);
                bas2FmInputPreprocessor.WriteToListFile(FunctionBas2FmInputUi.Labels);
            }
        }
    }
}
