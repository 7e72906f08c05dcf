/*
 * Gathers four polygon feature classes and a SOBEK output folder for the active variant and
 * returns their paths under fixed keys. The pickers for sections, lakes, the WAQUA section grid
 * and SOBEK compartments each start at a location derived from the active variant. The folder
 * picker starts at the variant's SOBEK path. On OK, the chosen folder must pass IsSchematization
 * for the active variant as a SOBEK model, or a BaselineException is thrown. Otherwise the
 * dictionary gets section, grid, lakes, sobekvak and resultpath. Any other result returns null.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    public class FunctionRelationSobekWaquaUI
    {
        /// <summary>
        /// This field is set at the start of each Execute call and holds the instance fetched
        /// there.
        /// </summary>
        BaselineSystem baseline;
        public object Execute()
        {
            baseline = BaselineSystem.GetInstance();
            string activevariant = baseline.Settings.ActiveVariant;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgRelationSobekWaquaTitle, content, "dest_5_32");
            form.AddStringControl(Baseline.Localization.Baseline_UI.LblActiveVariant, activevariant, true);

            IGxObjectFilter polygonFilter = new GxFilterPolygonFeatureClassesClass();
            // The start location is the active variant path, then the baseline geodatabase file
            // name, then the Secties feature dataset name, joined with backslashes.
            OpenFeatureClassDialogControl sections = new OpenFeatureClassDialogControl(Baseline.Localization.Baseline_UI.LblSelectSections, baseline.Settings.ActiveVariant + "\\"
                + GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB + "\\" + GeoDatabaseHelper.DataProtocol.Secties.FeatureDatasetName, polygonFilter);
            form.AddCustomControl(sections);

            OpenFeatureClassDialogControl lakes;

                // The lakes picker starts in the Plassen feature dataset of the same geodatabase.
                // Unlike the other pickers, it is created with an extra true argument.
                lakes = new OpenFeatureClassDialogControl(Baseline.Localization.Baseline_UI.LblSelectLakes, baseline.Settings.ActiveVariant + "\\"
            + GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB + "\\" + GeoDatabaseHelper.DataProtocol.Plassen.FeatureDatasetName, polygonFilter, true);

            form.AddCustomControl(lakes);

            OpenFeatureClassDialogControl waquaSectionCells = new OpenFeatureClassDialogControl(Baseline.Localization.Baseline_UI.LblSelectSectionGridWaqua,
                GeoDatabaseHelper.WaquaPath(baseline.Settings.ActiveVariant), polygonFilter);
            form.AddCustomControl(waquaSectionCells);
            OpenFeatureClassDialogControl sobekCompartments = new OpenFeatureClassDialogControl(Baseline.Localization.Baseline_UI.LblSelectSobekCompartments, GeoDatabaseHelper.SobekPath(baseline.Settings.ActiveVariant), polygonFilter);
            form.AddCustomControl(sobekCompartments);
            FolderControl outputFolder = form.AddFolderControl(Baseline.Localization.Baseline_UI.LblSelectSobekFolder, GeoDatabaseHelper.SobekPath(baseline.Settings.ActiveVariant));

            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                string sobekFolder = outputFolder.ReturnValue as string;
                // Validation runs only after OK and before any entry is added. An invalid folder
                // therefore leaves Execute through the exception, with the folder named in the
                // message, instead of returning.
                if (!GeoDatabaseHelper.IsSchematization(sobekFolder, activevariant, ModelType.Sobek))
                {
                    throw new BaselineException(String.Format(Baseline.Localization.Baseline_UI.MessageSobekPathInvalid, sobekFolder));
                }
                // The result path points one level deeper, so a chosen folder D:\v1\sobek becomes
                // D:\v1\sobek\SOBEK_Database.
                sobekFolder = String.Format("{0}\\{1}", sobekFolder, "SOBEK_Database");
                // Each picker value is cast with as to IFeatureClass and turned into a path by
                // GetPathName. Each key is added once, so Add never meets a duplicate.
                parameters.Add("section", FeatureClassHelper.GetPathName(sections.ReturnValue as IFeatureClass));
                parameters.Add("grid", FeatureClassHelper.GetPathName(waquaSectionCells.ReturnValue as IFeatureClass));
                parameters.Add("lakes", FeatureClassHelper.GetPathName(lakes.ReturnValue as IFeatureClass));
                parameters.Add("sobekvak", FeatureClassHelper.GetPathName(sobekCompartments.ReturnValue as IFeatureClass));
                parameters.Add("resultpath", sobekFolder);
            }
            else
            {
                // The dictionary created at the start is replaced by null, so a cancelled dialog
                // returns null rather than an empty dictionary.
                parameters = null;
            }
            form.Dispose();
            return parameters;
        }
    }
}
