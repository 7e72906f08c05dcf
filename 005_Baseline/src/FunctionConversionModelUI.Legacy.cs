using System.Collections.Generic;
using System.Windows.Forms;
using Baseline.Localization;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    /// <summary>
    /// The WAQUA and Delft3D conversion dialog that the older commands open (the older copy of this
    /// class, FunctionConversionModel_UI.cs, stays out of the build): same controls and result as
    /// that copy's interactive path. On OK the list holds: variant, run id, grid folder, RGF file,
    /// elements (Dictionary of name to checked), elevation model, bed-level type, water levels
    /// (bool) and water-level model name.
    /// </summary>
    public partial class FunctionConversionModelUI
    {
        private readonly ModelType _modelType = ModelType.Swan;

        public FunctionConversionModelUI()
        {
        }

        public FunctionConversionModelUI(ModelType modelType)
        {
            _modelType = modelType;
        }

        public object Execute(bool batch, bool functionConvertRgfActivated, bool functionAddWeirsActivated,
            bool functionCreateRoughnessElementsActivated, bool functionComputeElevationModelActivated)
        {
            if (_modelType != ModelType.Waqua && _modelType != ModelType.Delft3D)
                throw new BaselineException(Baseline_UI.ErrorUINotImplementedForModel);
            LegacyDataProtocol dp = GeoDatabaseHelper.DataProtocol;
            string variantPath = BaselineSystem.GetInstance().Settings.ActiveVariant;
            GeoDatabaseHelper.CheckActiveVariant(variantPath);
            IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(variantPath);
            bool delft3D = _modelType == ModelType.Delft3D;
            string path = delft3D ? GeoDatabaseHelper.Delft3DPath(variantPath) : GeoDatabaseHelper.WaquaPath(variantPath);

            // Sections are offered unchecked, the rest checked when present; structures not for Delft3D;
            // weirs need routes and events, high-water-free polygons a feature marked 'hwatvrij'.
            var items = new Dictionary<string, KeyValuePair<bool, bool>>();
            items.Add(dp.Secties.Name, new KeyValuePair<bool, bool>(FeatureClassHelper.ExistsFeatureClass(workspace, dp.Secties.Name, true), false));
            foreach (DatasetProperties d in new[] { dp.Meetpunten, dp.Uitvoerlocaties, dp.BronnenPutten, dp.RivierKilometerLijnen, dp.RivierKilometerPunten, dp.Kunstwerken })
            {
                bool exists = !(delft3D && d.Name == dp.Kunstwerken.Name) && FeatureClassHelper.ExistsFeatureClass(workspace, d.Name, true);
                items.Add(d.Name, new KeyValuePair<bool, bool>(exists, exists));
            }
            bool overlaten = FeatureClassHelper.ExistsFeatureClass(workspace, dp.OverlatenRoutes.Name, true) && TableHelper.ExistsTable(workspace, dp.OverlatenEvents.Name, true);
            items.Add("overlaten", new KeyValuePair<bool, bool>(overlaten, overlaten));
            foreach (DatasetProperties d in new[] { dp.RivierAssen, dp.RuwheidPunten, dp.RuwheidLijnen, dp.RuwheidVlakken, dp.HoogwatervrijLijnen })
            {
                bool exists = FeatureClassHelper.ExistsFeatureClass(workspace, d.Name, true);
                items.Add(d.Name, new KeyValuePair<bool, bool>(exists, exists));
            }
            bool hwatvrij = FeatureClassHelper.ExistsFeatureClass(workspace, dp.HoogwatervrijVlakken.Name, true)
                && FeatureClassHelper.OpenFeatureClass(workspace, dp.HoogwatervrijVlakken.Name).FeatureCount(new QueryFilterClass { WhereClause = "KENMERK = 'hwatvrij'" }) > 0;
            items.Add(dp.HoogwatervrijVlakken.Name, new KeyValuePair<bool, bool>(hwatvrij, hwatvrij));

            var radioLabels = new List<string> { Baseline_UI.lblNone };
            var radioValues = new List<string> { dp.Elevationmodels.None };
            if (FeatureClassHelper.ExistsTerrain(workspace, dp.Elevationmodels.TerrainFeatureDatasetname, dp.Elevationmodels.BodemHoogteElevationmodelName))
            {
                radioLabels.Add(Baseline_UI.LblElevationmodelTypeTerrain);
                radioValues.Add(dp.Elevationmodels.BodemHoogteElevationmodelName + dp.Elevationmodels.Terrain);
            }
            bool waterlevels = GeoDatabaseHelper.ExistsWaterLevelModels(variantPath);
            var modelNames = new List<string>(GeoDatabaseHelper.WaterlevelModelNames(variantPath));

            List<object> retval = null;
            var baseForm = new BaseForm(delft3D ? Baseline_UI.DlgConversionDelft3D_Title : Baseline_UI.DlgConversionWaqua_Title, new ButtonBarContents(true, true, true), delft3D ? "dest_5_2" : "dest_5_1");
            baseForm.AddLabelControl(delft3D ? Baseline_UI.DlgConversionDelft3D_Description : Baseline_UI.DlgConversionWaqua_Description);
            StringControl variant = baseForm.AddStringControl(Baseline_UI.LblActiveVariant, variantPath, true);
            StringControl runid = baseForm.AddStringControl(Baseline_UI.LblRunId, "");
            FolderControl modelFolder = baseForm.AddFolderControl(delft3D ? Baseline_UI.LblSelectDelft3DGrid : Baseline_UI.LblSelectWaquaGrid, path);
            FileControl rgfFile = baseForm.AddFileControl(Baseline_UI.LblSelectRGFFile, path, "RGF Files (*.rgf, *.grd)|*.rgf;*.grd");
            CheckBoxListControl checkBoxList = baseForm.AddCheckBoxListControl("", items, null, false, 2);
            RadioButtonListControl elevationModel = baseForm.AddRadioButtonListControl(Baseline_UI.LblUseElevationModelDescription, radioLabels, radioValues, radioLabels.Count - 1);
            RadioButtonListControl bodemhoogteType = baseForm.AddRadioButtonListControl("", new List<string> { Baseline_UI.LblElevationGround, Baseline_UI.LblElevationWater }, dp.BodemhoogteTypes, 0);
            CheckBoxControl waterlevelCheckBox = baseForm.AddCheckBoxControl(Baseline_UI.LblWaterlevels, waterlevels, waterlevels);
            RadioButtonListControl waterlevelModel = baseForm.AddRadioButtonListControl(Baseline_UI.LblModelName, modelNames, modelNames, 0);
            baseForm.ShowDialog();
            bool ok = baseForm.DialogResult == DialogResult.OK;
            // Choosing the terrain needs the 3D Analyst licence; without it the result is dropped.
            if (ok && radioValues.IndexOf((string)elevationModel.ReturnValue) > 0 && !LicenseManager.Check3DAnalystLicense)
            {
                BaselineMessageBox.ShowWarning(Baseline_UI.Message3DAnalystNotActivated);
                ok = false;
            }
            if (ok)
            {
                // Weirs depend on the river axes, so ticking weirs forces the axes on as well.
                if (checkBoxList.CheckBox("overlaten").Checked)
                    checkBoxList.CheckBox(dp.RivierAssen.Name).Checked = true;
                retval = new List<object>
                {
                    variant.ReturnValue.ToString(), runid.ReturnValue.ToString(), modelFolder.ReturnValue.ToString(), rgfFile.ReturnValue,
                    checkBoxList.ReturnValue, elevationModel.ReturnValue, bodemhoogteType.ReturnValue, waterlevelCheckBox.ReturnValue, waterlevelModel.ReturnValue
                };
            }
            baseForm.Dispose();
            return retval;
        }
    }
}
