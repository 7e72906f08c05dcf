/*
 * Drives the batch dialog, which collects variants of one area into a list, lets the user
 * configure and run each one, and remove entries. Execute loads any existing batch list for the
 * active variant, builds the form and wires the Add, Configure and Delete handlers. It returns the
 * collected values on OK. The handlers keep variantNames, the list control items and
 * variantsExecuted in step: the same order and the same names. Configuring temporarily switches
 * the shared active variant setting to the selected variant and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;

namespace Baseline
{
	public class FunctionBatchUi
	{
		private IApplication _application;
		private BaselineSystem baseline;
		private FolderControl variantControl;
		private ListControl variantsControl;
		private string areaPath;
		private string areaName;
		/// <summary>
		/// Batch variant names, in the same order as the list control items, so one list index
		/// addresses both; Execute returns this same list object.
		/// </summary>
		private List<string> variantNames;
		/// <summary>
		/// Per variant name, whether it has been run from this dialog; keys are added and removed
		/// together with variantNames.
		/// </summary>
		private Dictionary<string, bool> variantsExecuted;

		public Settings Settings;

		public FunctionBatchUi(IApplication application)
		{
			this._application = application;
			this.baseline = BaselineSystem.GetInstance();
			this.Settings = this.baseline.Settings;

			this.variantControl = null;
			this.variantsControl = null;
			this.areaPath = null;
			this.areaName = null;
			this.variantNames = new List<string>();
			this.variantsExecuted = new Dictionary<string, bool>();
		}

		/// <summary>
		/// True when every entry is true, and also when no variants are listed; for example,
		/// {V1:true, V2:false} gives false.
		/// </summary>
		public bool AllVariantsExecuted
		{
			get
			{
				foreach (KeyValuePair<string, bool> pair in this.variantsExecuted)
				{
					if (!pair.Value)
						return false;
				}

				return true;
			}
		}

		public object Execute()
		{
			List<object> results = null;

			VariantDataHelper.CheckActiveVariant(this.Settings.ActiveVariantPath);

			// Area path and name start from the active variant and are replaced when a variant is
			// added to an empty list.
			this.areaPath = VariantDataHelper.GetAreaDir(this.Settings.ActiveVariantPath);
			this.areaName = VariantDataHelper.GetAreaName(this.Settings.ActiveVariantPath);

			ButtonBarContents buttonbar = new ButtonBarContents(true, true, true);
			BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgBatchActions_Title, buttonbar, "dest_3_6");
			this.variantControl = form.AddFolderControl(Baseline.Localization.Baseline_UI.LblSelectVariant, this.Settings.ActiveVariantPath, true);
			form.AddButtonControl(Baseline.Localization.Baseline_UI.LblAdd, OnAddClick);

			// Fills variantNames from the active variant's batch file. On success each name is
			// shown with its area, so area "North" and variant "V1" become "North - V1", and is
			// marked as not executed.
			if (VariantDataHelper.ReadVariantBatchFile(this.Settings.ActiveVariantPath, this.variantNames))
			{
				List<string> variants = new List<string>();
				foreach (string variantName in this.variantNames)
				{
					variants.Add(this.areaName + " - " + variantName);
					this.variantsExecuted.Add(variantName, false);
				}
				this.variantsControl = form.AddListControl(variants);
			}
			else
				this.variantsControl = form.AddListControl();

			form.AddButtonControl(Baseline.Localization.Baseline_UI.LblConfigureBatch, OnConfigureBatchClick);
			form.AddButtonControl(Baseline.Localization.Baseline_UI.LblDelete, OnDeleteClick);

			bool default_save = false;
			// If the setting is missing or is not "true" or "false", TryParse leaves default_save
			// false.
			bool.TryParse(this.Settings.SaveBatchSettingsDefault, out default_save);
			CheckBoxControl onlySaveControl = form.AddCheckBoxControl(Baseline.Localization.Baseline_UI.LblOnlySaveSettings, default_save);
			form.ShowDialog();

			// On OK the result is [areaPath, areaName, variantNames, only-save flag]; on cancel
			// Execute returns null.
			if (form.DialogResult == DialogResult.OK)
			{
				results = new List<object>();
				results.Add(this.areaPath);
				results.Add(this.areaName);
				results.Add(this.variantNames);
				results.Add(onlySaveControl.ReturnValue);
			}

			form.Dispose();
			return results;
		}

		private void OnAddClick(object source, EventArgs e)
		{
			// Only existing variant folders can be added.
			if (VariantDataHelper.CheckStateVariantDir((string)variantControl.ReturnValue) == VariantDirState.Exists)
			{
				string variantPath = (string)variantControl.ReturnValue;
				string name = VariantDataHelper.GetVariantName(variantPath);

				// The first variant fixes the area for the whole batch and is selected, so
				// Configure can use it at once.
				if (variantsControl.ItemCount() == 0)
				{
					this.areaPath = VariantDataHelper.GetAreaDir(variantPath);
					this.areaName = VariantDataHelper.GetAreaName(variantPath);
					this.variantNames.Add(name);
					variantsControl.AddItem(this.areaName + " - " + name);
					variantsControl.SelectedIndex = 0;
					this.variantsExecuted.Add(name, false);
				}
				else
				{
					// Names must be unique, because they key variantsExecuted and are joined to
					// areaPath to locate the folder.
					if (this.variantNames.Contains(name))
					{
						BaselineMessageBox.ShowMessage(Baseline.Localization.Baseline_UI.MessageVariantAlreadyAddedToBatchList);
					}
					else
					{
						// Only variants whose area folder matches the batch area, compared
						// ignoring case, are accepted.
						if (String.Compare(VariantDataHelper.GetAreaDir(variantPath), this.areaPath, true) == 0)
						{
							this.variantNames.Add(name);
							variantsControl.AddItem(this.areaName + " - " + name);
							this.variantsExecuted.Add(name, false);
						}
						else
							BaselineMessageBox.ShowMessage(Baseline.Localization.Baseline_UI.MessageVariantSelectedFromDifferentArea);
					}
				}
			}
			else
				BaselineMessageBox.ShowMessage(Baseline.Localization.Baseline_UI.MessageNoVariantSelected);
		}

		private void OnConfigureBatchClick(object source, EventArgs e)
		{
			// The selected index picks the variant, so nothing can run without a selection.
			if (variantsControl.SelectedIndex == -1)
			{
				BaselineMessageBox.ShowMessage(Baseline.Localization.Baseline_UI.MessageNoVariantSelectedFromBatchList);
				return;
			}

			BaselineSystem baseline = BaselineSystem.GetInstance();
			string prevVariant = baseline.Settings.ActiveVariantPath;
			Progressor.Progressor progressor = null;
			try
			{
				baseline.Log.Info(EnumLogType.Basic, "Configure Batch activated");

				FunctionBatchVariantUi ui = new FunctionBatchVariantUi();
				// Points the active variant at the selected one, so area "D:\Areas\North" and "V1"
				// give "D:\Areas\North\V1", and FunctionBatchVariantUi reads that variant; finally
				// restores the previous path.
				baseline.Settings.ActiveVariantPath = Path.Combine(this.areaPath, this.variantNames[variantsControl.SelectedIndex]);
				object result = ui.Execute();

				if (result != null)
				{
					FunctionBatchVariant measure = new FunctionBatchVariant(result);
					// Settings are written to the batch file before validation, so they stay saved
					// even when validation fails or the run is declined.
					measure.WriteToBatchFile();

					string errormsg = String.Empty;
					int state = 0;
					state = measure.Validate();
					// A nonzero state means validation errors; the user is pointed to
					// FunctionBatch.log and errormsg goes into the finish log entry.
					if (state != 0)
					{
						BaselineMessageBox.ShowMessage(String.Format(Baseline.Localization.Baseline_UI.DlgBatchValidationNOK, "FunctionBatch.log"));
						errormsg = "Errors found during validation";
					}
					else if (measure.OnlySaveSettings == true)
					{
						BaselineMessageBox.ShowMessage(Baseline.Localization.Baseline_UI.DlgBatchValidationOK);
					}
					else
					{
						DialogResult dr = BaselineMessageBox.ShowYesNo(Baseline.Localization.Baseline_UI.DlgBatchValidationOK + "\n" + Baseline.Localization.Baseline_UI.DlgBatchStart);
						if (dr == DialogResult.Yes)
						{
							progressor = new Progressor.Progressor(false);
							progressor.Title = "Baseline";
							string strVariant = measure.AreaName + " - " + measure.VariantName;
							progressor.Message = String.Format(Baseline.Localization.Baseline_UI.ProgressMessageBatch, strVariant);
							progressor.MaxCount = measure.ProgressSteps;
							progressor.Show(new ApplicationWindow(_application.hWnd));

							measure.ProgressUpdate = delegate(int count)
							{ progressor.Count = count; };

							measure.Execute();
							// The variant is marked as run only after Execute returns without an
							// exception.
							this.variantsExecuted[this.variantNames[variantsControl.SelectedIndex]] = true;
						}
					}

					// Written for all three branches, with an empty message unless validation
					// failed.
					measure.WriteFinishedToLog(errormsg);
				}
				else
				{
					baseline.Log.Info(EnumLogType.Basic, "Function cancelled");
				}
			}
			catch (BaselineException bex)
			{
				BaselineMessageBox.ShowError(bex.Message);
				baseline.Log.Error(EnumLogType.Batch, bex.Message);

				baseline.Log.Error(EnumLogType.Basic, bex.Message);
			}

			catch (Exception ex)
			{
				// Other exceptions use a plain MessageBox and log their stack traces to both the
				// Batch and Basic logs.
				MessageBox.Show(ex.Message);
				baseline.Log.Error(EnumLogType.Batch, ex.Message);
				baseline.Log.Error(EnumLogType.Batch, ex.StackTrace);

				baseline.Log.Error(EnumLogType.Basic, ex.Message);
				baseline.Log.Error(EnumLogType.Basic, ex.StackTrace);
			}
			finally
			{
				baseline.Settings.ActiveVariantPath = prevVariant;
				baseline.Log.Info(EnumLogType.Basic, "Configure Batch finished");

				if (progressor != null)
					progressor.Hide();

				// Shown after every pass through the try block, including a cancelled dialog or an
				// exception.
				BaselineMessageBox.ShowMessage("Batch execution finished or saved. Check baseline log for more info.");
			}
		}

		private void OnDeleteClick(object source, EventArgs e)
		{
			if (variantsControl.SelectedIndex == -1)
			{
				BaselineMessageBox.ShowMessage(Baseline.Localization.Baseline_UI.MessageNoVariantSelectedFromBatchList);
				return;
			}

			// The name is read before RemoveAt so that the matching variantsExecuted key can be
			// removed afterwards.
			string label = variantNames[variantsControl.SelectedIndex];
			this.variantNames.RemoveAt(variantsControl.SelectedIndex);
			int selectedIndex = variantsControl.SelectedIndex;
			variantsControl.DeleteItem(selectedIndex);
			if (variantsControl.ItemCount() > 0)
				variantsControl.SelectedIndex = selectedIndex < variantsControl.ItemCount() ? selectedIndex : selectedIndex - 1;
			this.variantsExecuted.Remove(label);
		}
	}
}
