/*
 * Gathers the inputs for converting the active variant's geodatabase into a SWAN model. It first
 * probes the geodatabase for the datasets each option needs, then shows a dialog where those
 * options are enabled. When the user picks a .SWN file, SelectSwanInputFile parses it and fills
 * the monospaced summary labels. On OK, Execute returns eight values: variant folder, model name,
 * the SWN file's directory, the SWN path, a map of dataset names to include, an elevation-model
 * string, the interpolation flag and the clip layer. The form and the summary labels are fields so
 * that this callback can reach them while the dialog is open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Baseline.Localization;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    public partial class FunctionConversionModelUI
    {
        /// <summary>
        /// These captions are also the keys used to look up checkboxes in the list control, so each
        /// caption must stay identical in both places.
        /// </summary>
        private const string _depthOption = "Depth from terr/raster";
        private const string _outputLocationsOption = "Output locs";
        private const string _elevationInterpolationOption = "elevation interpolation";

        private BaseForm _baseForm;

        private FileControl _rgfFileControl;
        private LabelControl _swanResumeControl;
        private LabelControl _swanGridTypeControl;
        private LabelControl _swanGridSizeControl;
        private LabelControl _swanGridFileControl;
        private LabelControl _swanOriginControl;
        private LabelControl _swanGridangleControl;
        private LabelControl _swanDeltaMnControl;

        public object Execute(bool batch)
        {
            List<object> result = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            string rbz = DataProtocol.RiverBedZones.DatasetName;
            string or = FunctionConversionModel.Overlaten;
            string wr = DataProtocol.WeirsRoutes.DatasetName;
            string wp = DataProtocol.WeirsEvents.DatasetName;
            string rcl = DataProtocol.RiverCenterLines.DatasetName;
            string fbl = DataProtocol.FlowblockingLines.DatasetName;
            string fbp = DataProtocol.FlowblockingPolygons.DatasetName;
            string variantDir;
            string modelName;
            string mdfFilename;
            // The descriptions dictionary is passed to the checkbox list but never filled here.
            Dictionary<string, KeyValuePair<bool, bool>> itemsWithHighlighting = new Dictionary<string, KeyValuePair<bool, bool>>();
            Dictionary<string, string> itemValuesWithDescription = new Dictionary<string, string>();
            List<string> availableDelft3DelevationmodelNames = new List<string>();
            List<string> availableDelft3DElevationmodelDescriptions = new List<string>();
            // Both lists start with a single None entry, and nothing else is added to them.
            availableDelft3DelevationmodelNames.Add(Baseline_UI.lblNone);
            availableDelft3DElevationmodelDescriptions.Add(DataProtocol.Elevationmodel.None);

            variantDir = settings.ActiveVariantPath;
            VariantDataHelper.CheckActiveVariant(variantDir);

            bool hasObstacles, hasKenmerkHWVrij, workHW;
            IWorkspace gdb = GdbWorkspaceHelper.OpenBaselineGdb(variantDir);
            modelName = "";
            mdfFilename = VariantDataHelper.SwanPath(variantDir);

            bool hasRbz = FeatureClassHelper.ExistsFeatureClass(gdb, rbz);
            // An elevation model counts as present if either the terrain inside its feature
            // dataset or a raster named elevation_raster exists.
            bool hasElevationModel =
                FeatureClassHelper.ExistsTerrain(gdb,DataProtocol.Elevationmodel.TerrainFeatureDatasetname, DataProtocol.Elevationmodel.TerrainElevationmodelName) ||
                GdbWorkspaceHelper.WorkspaceContainsRasterElevation(gdb,"elevation_raster");

            // This is true only when the flowblocking polygons dataset exists and has at least one
            // feature with the 'hwatvrij' characteristic.
            hasKenmerkHWVrij = HasKenmerkHoogwaterVrij(gdb);
            bool hasFbl = FeatureClassHelper.ExistsFeatureClass(gdb, fbl);
            workHW = FeatureClassHelper.ExistsFeatureClass(gdb, wr) && TableHelper.ExistsTable(gdb, wp); // soft dependency, not checked further down here
            hasObstacles = FeatureClassHelper.ExistsFeatureClass(gdb, rcl);

            // Select items
            ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
            _baseForm = new BaseForm(Baseline_UI.DlgConversionSwan_Title, buttonBarContents, "dest_5_1_2");

            _baseForm.AddLabelControl(Baseline_UI.DlgConversionSwan_Description);
            StringControl activeVariantDirControl = _baseForm.AddStringControl(Baseline_UI.LblActiveVariant, variantDir, true);
            StringControl modelNameControl = _baseForm.AddStringControl("Model name:", modelName, false);
            // SelectSwanInputFile is passed as the file control's callback, and it updates the
            // summary labels below whenever a file is chosen.
            _rgfFileControl = _baseForm.AddFileControl(Baseline_UI.LblSelectSwanGrid, mdfFilename, "Swan input files|*.SWN", SelectSwanInputFile);
            _swanResumeControl = _baseForm.AddLabelControl(Baseline_UI.LblSwanResume);
            _swanGridTypeControl = _baseForm.AddLabelControl(" ");
            // Monospaced text keeps the fixed-width captions, such as "Grid type        ", aligned
            // in a column.
            _swanGridTypeControl.Font = new Font(FontFamily.GenericMonospace, 8.0f);
            _swanGridSizeControl = _baseForm.AddLabelControl(" ");
            _swanGridSizeControl.Font = new Font(FontFamily.GenericMonospace, 8.0f);
            _swanGridFileControl = _baseForm.AddLabelControl(" ");
            _swanGridFileControl.Font = new Font(FontFamily.GenericMonospace, 8.0f);
            _swanOriginControl = _baseForm.AddLabelControl(" ");
            _swanOriginControl.Font = new Font(FontFamily.GenericMonospace, 8.0f);
            _swanGridangleControl = _baseForm.AddLabelControl(" ");
            _swanGridangleControl.Font = new Font(FontFamily.GenericMonospace, 8.0f);
            _swanDeltaMnControl = _baseForm.AddLabelControl(" ");
            _swanDeltaMnControl.Font = new Font(FontFamily.GenericMonospace, 8.0f);

            // The depth option needs river bed zones, an elevation model, and either hwatvrij
            // polygons or flowblocking lines. For example, zones=true, elevation=true,
            // hwatvrij=false and lines=true gives true && (false | true), which is true. Both
            // flags in the pair take that same value.
            bool enabled = hasRbz & hasElevationModel && (hasKenmerkHWVrij | hasFbl);
            itemsWithHighlighting.Add(_depthOption, new KeyValuePair<bool, bool>(enabled, enabled));
            bool enabled2 = hasRbz & hasObstacles;
            itemsWithHighlighting.Add("Obstacles", new KeyValuePair<bool, bool>(enabled2, enabled2));

            // Output locations and elevation interpolation do not depend on any dataset, so each
            // gets the fixed pair false, true.
            itemsWithHighlighting.Add(_outputLocationsOption, new KeyValuePair<bool, bool>(false, true));

            itemsWithHighlighting.Add(_elevationInterpolationOption, new KeyValuePair<bool, bool>(false, true));
            CheckBoxListControl typeList = _baseForm.AddCheckBoxListControl("", itemsWithHighlighting, itemValuesWithDescription, false, 2);

            // The clip layer picker is limited to polygon feature classes.
            IGxObjectFilter polygonOrLineFilter = new GxFilterPolygonFeatureClassesClass();
            OpenFeatureClassDialogControl lineClipLayerControl = new OpenFeatureClassDialogControl(Baseline_UI.LblSelectClippingLayer, "", polygonOrLineFilter, true);
            _baseForm.AddCustomControl(lineClipLayerControl);
            _baseForm.ShowDialog();

            if (_baseForm.DialogResult == DialogResult.OK)
            {
                // The third entry is the folder of the chosen SWN file, and the fourth is the full
                // path. Path.GetDirectoryName of an empty string throws, so a file must be chosen.
                result = new List<object>
                {
                    activeVariantDirControl.ReturnValue.ToString(),
                    modelNameControl.ReturnValue.ToString(),
                    Path.GetDirectoryName(_rgfFileControl.ReturnValue.ToString()),
                    _rgfFileControl.ReturnValue
                };

                Dictionary<string, bool> selectedItems = new Dictionary<string, bool>();
                // River bed zones are always included, whatever the user ticks.
                selectedItems.Add(rbz, true);

                if (typeList.CheckBox("Obstacles").Checked)
                {
                    selectedItems.Add(or, true);
                    selectedItems.Add(rcl, true);
                }

                // Depth adds only the datasets that were found. With no hwatvrij features, the
                // flowblocking polygons stay out even when depth is ticked.
                if (typeList.CheckBox(_depthOption).Checked)
                {
                    if (hasKenmerkHWVrij)
                    {
                        selectedItems.Add(fbp, true);
                    }

                    if (hasFbl)
                    {
                        selectedItems.Add(fbl, true);
                    }
                }

                if (typeList.CheckBox(_outputLocationsOption).Checked)
                {
                    selectedItems.Add(DataProtocol.OutputLocationsPoints.DatasetName, true);
                }

                result.Add(selectedItems);

                // The elevation entry is the terrain name joined to the terrain suffix when depth
                // is ticked.
                if (typeList.CheckBox(_depthOption).Checked)
                {
                    result.Add(DataProtocol.Elevationmodel.TerrainElevationmodelName + DataProtocol.Elevationmodel.Terrain);
                }
                else
                {
                    // The description list holds only the None entry, so taking its last element
                    // yields the None elevation model.
                    result.Add(availableDelft3DElevationmodelDescriptions[availableDelft3DElevationmodelDescriptions.Count - 1]);
                }

                result.Add(typeList.CheckBox(_elevationInterpolationOption).Checked);
                result.Add(lineClipLayerControl.ReturnValue);
            }
            _baseForm.Dispose();

            return result;
        }

        /// <summary>
        /// Every summary label is reset to a blank before parsing, so no text from a previously
        /// chosen file survives a failed or missing selection. The grid-file label also gets its
        /// normal colour and regular font back.
        /// </summary>
        public void SelectSwanInputFile(string value)
        {
            _swanGridTypeControl.Text = " ";
            _swanGridFileControl.ForeColor = SystemColors.ControlText;
            _swanGridFileControl.Font = new Font(_swanGridFileControl.Font, FontStyle.Regular);
            _swanGridFileControl.Text = " ";
            _swanGridSizeControl.Text = " ";
            _swanOriginControl.Text = " ";
            _swanGridangleControl.Text = " ";
            _swanDeltaMnControl.Text = " ";

            // If there is no file on disk, only the resume label changes and the rest stay blank.
            if (!File.Exists(value))
            {
                _swanResumeControl.Text = Baseline_UI.LblSwanResumeNoFileSelected;
                return;
            }

            SwanData swanData;
            try
            {
                swanData = new SwanData(value);
            }
            catch (BaselineException error)
            {
                _swanResumeControl.Text = Baseline_UI.LblSwanResumeInvalidSwanFile;
                BaselineMessageBox.ShowError(error.Message);
                return;
            }
            catch (Exception error)
            {
                throw new Exception(error.Message);
            }

            // A file that parses but fails validation is marked invalid, and its details are not
            // shown. The RGF filename is not part of this validation.
            if (!swanData.IsValidIgnoreRgfFilename())
            {
                _swanResumeControl.Text = Baseline_UI.LblSwanResumeInvalidSwanFile;
                return;
            }
            _swanResumeControl.Text = Baseline_UI.LblSwanResume;

            _swanGridTypeControl.Text = "Grid type        " + swanData.GridTypeDescription;
            
            // check only if file actually exists
            if (swanData.GridType.Equals("SwanGridTypeRGF"))
            {
                // For RGF grids, the grid-file line is shown in red bold when neither the .grd nor
                // the .rgf file exists. The line is still filled in below.
                if (!File.Exists(swanData.GridFilenameGrd) &&
                    !File.Exists(swanData.GridFilenameRgf))
                {
                    _swanGridFileControl.ForeColor = Color.Red;
                    _swanGridFileControl.Font = new Font(_swanGridFileControl.Font, FontStyle.Bold);
                }
            }
            _swanGridSizeControl.Text = "Gridsize (m, n)  " + swanData.GridsizeMnDescription;
            // An empty description leaves the label as a single space rather than showing a bare
            // caption.
            _swanGridFileControl.Text = swanData.GridFilenameDescription.Equals(string.Empty) ? " " : "Gridfile         " + swanData.GridFilenameDescription;
            _swanOriginControl.Text = swanData.OriginDescription.Equals(string.Empty) ? " " : "Origin           " + swanData.OriginDescription;
            _swanGridangleControl.Text = swanData.GridangleDescription.Equals(string.Empty) ? " " : "Gridangle        " + swanData.GridangleDescription;
            _swanDeltaMnControl.Text = swanData.DeltaMnDescription.Equals(string.Empty) ? " " : ("Delta_m, delta_n " + swanData.DeltaMnDescription);
        }

        /// <summary>
        /// This returns false without opening anything when the flowblocking polygons class is
        /// absent. Otherwise it counts the features whose CHARACTERISTICS field equals 'hwatvrij'.
        /// </summary>
        private static bool HasKenmerkHoogwaterVrij(IWorkspace workspace)
        {
            string flowblockingPolygonFile = DataProtocol.FlowblockingPolygons.DatasetName;
            if (!FeatureClassHelper.ExistsFeatureClass(workspace, flowblockingPolygonFile))
            {
                
                return false;
            }

            IFeatureClass hoogwatervrijFeatureclass = FeatureClassHelper.OpenFeatureClass(workspace, flowblockingPolygonFile);
            IQueryFilter queryFilter = new QueryFilterClass();
            queryFilter.WhereClause = "CHARACTERISTICS = 'hwatvrij'";
            return hoogwatervrijFeatureclass.FeatureCount(queryFilter) > 0;
        }
    }
}
