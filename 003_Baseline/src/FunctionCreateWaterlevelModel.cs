/*
 * Builds a water level terrain model from a water-free area text file and the grid feature classes
 * of a WAQUA rooster geodatabase. The constructor takes the file path, the rooster folder and the
 * model name, and Execute runs the steps in a fixed order. The file is loaded into a temporary
 * table in the baseline geodatabase, and that table is joined by id to the rooster polygons and
 * points. Rows whose height is -999999 become dry polygons, and all other rows become water level
 * points; both results are written to IN_MEMORY under fixed class names. CreateTerrain later
 * copies them by those names into the terrain feature dataset, so it must run after both Create
 * methods. The temporary table is deleted and the logger closed in a finally block, whether the
 * run succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Baseline.Localization;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    /// <summary>
    /// Function to create a waterlevel model
    /// </summary>
    public class FunctionCreateWaterlevelModel : BaselineFunction
    {
        #region Field declarations

        /// <summary>
        /// These six names are used to create the temporary table columns and again as the column
        /// list for GenerateWaqviewAttributes, so the two uses must match.
        /// </summary>
        private const string xCoordFieldName = "x";
        private const string yCoordFieldName = "y";
        private const string heightFieldName = "hoogte";
        private const string mCoordFieldName = "m";
        private const string nCoordFieldName = "n";
        private const string idFieldName = "id";
        private const string waterFreeAreaTableName = "Watervrij_gebied";
        /// <summary>
        /// This evaluates to "Watervrij_gebied_hoogte". It serves as the dissolve field and as the
        /// terrain height field of the copied points, while the selections filter on the plain
        /// "hoogte".
        /// </summary>
        private readonly string WaterFreeHeightFieldName = waterFreeAreaTableName + "_" + heightFieldName;
        private const string dryPolygonsSelectedLayerFileName = "Droge_vlakken";
        private const string dryPolygonsSelectedFeatureClassName = "Droge_vlakken_geselecteerd";
        private const string dryPolygonsDissolvedFeatureClassName = "Droge_vlakken_opgelost";
        /// <summary>
        /// Terrain target names are prefixed with the model name; for model "M1" this gives
        /// "M1_drogevlakken".
        /// </summary>
        private const string dryPolygonsName = "drogevlakken";
        private const string waterLevelPointsSelectedLayerFileName = "Waterhoogte_punten";
        /// <summary>
        /// For model "M1" the copied points class is named "M1_waterhoogtepunten".
        /// </summary>
        private const string waterLevelPointsName = "waterhoogtepunten";
        private const string waterLevelPointsSelectedFeatureClassName = "Waterhoogte_punten_geselecteerd";
        /// <summary>
        /// Both section names are readonly and are set only in the constructor. They name the
        /// source sections class and the suffix of its dissolved copy in the terrain dataset.
        /// </summary>
        private readonly string Secties;
        private readonly string SectiesDissolved;

        /// <summary>
        /// The three input values are set from the wizard result only when one is given.
        /// </summary>
        private string waterFreeAreaFileFullName;
        private string waquaRoosterPath;
        private string modelName;

        private IWorkspace baselineWorkspace;

        #endregion Field declarations

        #region Constructor

        /// <summary>
        /// Creates an instance of the FunctionCreateWaterlevelModel function
        /// </summary>
        /// <param name="uiResult">Input from user</param>
        public FunctionCreateWaterlevelModel(object uiResult)
            : base(Localization.Baseline_Core.FunctionCreateWaterlevelModel, 5)
        {
            // The section names are set before the null check, so an instance built without input
            // still has them.
            DatasetProperties Secties2 = GeoDatabaseHelper.DataProtocol.Secties;
            Secties = Secties2.Name;
            SectiesDissolved = "Secties_dissolved";

            // A null result, used for the compatibility check, leaves the three input fields null.
            if (uiResult == null) { return; } // check for compatibility
            // The wizard list is positional: 0 is the water-free area file, 1 the rooster folder
            // and 2 the model name.
            List<string> uiResultList = (List<string>)uiResult;

            waterFreeAreaFileFullName = uiResultList[0];
            waquaRoosterPath = uiResultList[1];
            modelName = uiResultList[2];
        }

        /// <summary>
        /// Executes the function
        /// </summary>
        public override void Execute()
        {
            if (ProgressUpdate != null) { ProgressUpdate(Progress++); }

            // initialize logger
            baseline.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType.Name, GeoDatabaseHelper.LogPath(settings.ActiveVariant));
            baseline.Log.Info(EnumLogType.Functional, string.Format("Function activated at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));

            // Open workspaces
            baselineWorkspace = GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant);
            // The rooster geodatabase is looked up inside the chosen rooster folder. When it is
            // missing, the function throws before the temporary table exists, so there is nothing
            // to clean up.
            IWorkspace roosterWorkspace = GeoDatabaseHelper.OpenGDB(Path.Combine(waquaRoosterPath, settings.BaswaqRgfTemplateGeoDatabase));
            if (roosterWorkspace == null) { throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorRoosterGdbNotPresent, (System.IO.Path.Combine(waquaRoosterPath, settings.BaswaqRgfTemplateGeoDatabase)))); }

            // Create temporary waterfree area table and load the waterfree area file into the temporary watefree area table
            ITable waterFreeAreaTable = CreateWaterFreeAreaTable(baselineWorkspace);
            if (ProgressUpdate != null) { ProgressUpdate(Progress++); }
            try
            {
                // The file columns are loaded into the fields named in this list, which are the
                // same names created in CreateWaterFreeAreaTable.
                ESRI_generate.GenerateWaqviewAttributes(waterFreeAreaFileFullName, waterFreeAreaTable, new List<string>() { xCoordFieldName, yCoordFieldName, heightFieldName, mCoordFieldName, nCoordFieldName, idFieldName });
                if (ProgressUpdate != null) { ProgressUpdate(Progress++); }

                // Create dry polygon feature class
                CreateDryPolygonsFeatureClass(baselineWorkspace, roosterWorkspace, waterFreeAreaTable);
                if (ProgressUpdate != null) { ProgressUpdate(Progress++); }

                // Create point feature class
                IFeatureClass waterLevelPointsFeatureClass = CreateWaterLevelPointsFeatureClass(baselineWorkspace, roosterWorkspace, waterFreeAreaTable);
                if (ProgressUpdate != null) { ProgressUpdate(Progress++); }

                // A run without any water level points stops here with an error. The finally block
                // still deletes the temporary table.
                if (waterLevelPointsFeatureClass.FeatureCount(null) == 0)
                {
                    throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorFeatureClassHasNoFeatures, (waterLevelPointsFeatureClass as IDataset).Name));
                }

                // Create terrain
                CreateTerrain(baselineWorkspace);
                if (ProgressUpdate != null) { ProgressUpdate(Progress++); }

                // Assign datasources to layers
                baseline.MapHelper.AssignDatasourcesToLayers(baselineWorkspace, settings.ActiveVariant, settings.WaterLevelTemplateLayerPath, ModelType.WaterLevel, modelName);
            }
            finally
            {
                // Delete temporary table
                TableHelper.DeleteTable(waterFreeAreaTable);
                baseline.Log.Info(EnumLogType.Functional, string.Format("Table {0} deleted in {1}", waterFreeAreaTableName, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB));

                // tell the user that the function was succesfully completed and logging stops
                baseline.Log.Info(EnumLogType.Functional, string.Format("Function finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.FinishFunctionLogger();
            }
        }

        /// <summary>
        /// Creates a water free area table based on a water free area file
        /// </summary>
        /// <param name="baselineWorkspace">Baseline workspace</param>
        /// <returns>The water free area table</returns>
        private ITable CreateWaterFreeAreaTable(IWorkspace baselineWorkspace)
        {
            // The full table path is needed because AddFieldToTable addresses the table by path.
            // The coordinates and height are FLOAT fields, and m, n and the join key id are LONG
            // fields.
            string fullWaterFreeAreaTablePath = System.IO.Path.Combine(baselineWorkspace.PathName, waterFreeAreaTableName);

            // create temporary table
            ITable waterFreeAreaTable = baseline.GeoProcessor.CreateTable(baselineWorkspace.PathName, waterFreeAreaTableName);
            baseline.GeoProcessor.AddFieldToTable(fullWaterFreeAreaTablePath, xCoordFieldName, "FLOAT");
            baseline.GeoProcessor.AddFieldToTable(fullWaterFreeAreaTablePath, yCoordFieldName, "FLOAT");
            baseline.GeoProcessor.AddFieldToTable(fullWaterFreeAreaTablePath, heightFieldName, "FLOAT");
            baseline.GeoProcessor.AddFieldToTable(fullWaterFreeAreaTablePath, mCoordFieldName, "LONG");
            baseline.GeoProcessor.AddFieldToTable(fullWaterFreeAreaTablePath, nCoordFieldName, "LONG");
            baseline.GeoProcessor.AddFieldToTable(fullWaterFreeAreaTablePath, idFieldName, "LONG");

            baseline.Log.Info(EnumLogType.Functional, string.Format("Table {0} created in {1}", waterFreeAreaTableName, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB));

            return waterFreeAreaTable;
        }

        /// <summary>
        /// Creates the dry polygons feature class
        /// </summary>
        /// <param name="baselineWorkspace">Baseline workspace</param>
        /// <param name="roosterWorkspace">Waqua rooster workspace</param>
        /// <param name="waterFreeAreaTable">Watervree area table</param>
        /// <returns>The dry polygons feature class</returns>
        private IFeatureClass CreateDryPolygonsFeatureClass(IWorkspace baselineWorkspace, IWorkspace roosterWorkspace, ITable waterFreeAreaTable)
        {
            // Open feature class 'rooster_ws_vlakken' in rooster workspace
            IFeatureClass waqDrempelPlasVlakken = FeatureClassHelper.OpenFeatureClass(roosterWorkspace, "rooster_ws_vlakken");

            // Join waterfree area table to feature class
            IFeatureLayer featureLayer = JoinTableToFeatureLayer(baselineWorkspace, roosterWorkspace, waterFreeAreaTable, waqDrempelPlasVlakken);

            // Create temporary layer file
            string dryPolygonsSelectionLayerPath = Path.Combine(waquaRoosterPath, string.Format("{0}.lyr", dryPolygonsSelectedLayerFileName));
            // The joined layer is saved as a .lyr file in the rooster folder, and the selection
            // below reads the layer through that path. The file is deleted again at the end of
            // this method.
            LayerHelper.CreateLayerFile(dryPolygonsSelectionLayerPath, featureLayer);
            baseline.Log.Info(EnumLogType.Functional, string.Format("Temporary layer file {0} created for layer {1}", string.Format("{0}.lyr", dryPolygonsSelectedLayerFileName), dryPolygonsSelectedLayerFileName));

            // Create selection in layer
            string selectedDryPolygonsFeatureClassFullName = System.IO.Path.Combine("IN_MEMORY", dryPolygonsSelectedFeatureClassName);
            // Cells whose height is exactly -999999 are treated as dry. They are copied to an
            // in-memory class, which keeps the selection result after the join is removed.
            IFeatureClass selectedDryPolygonsFeatureClass = baseline.GeoProcessor.Select(dryPolygonsSelectionLayerPath, selectedDryPolygonsFeatureClassFullName, string.Format("{0} = -999999", heightFieldName));
            int selectionCount = selectedDryPolygonsFeatureClass.FeatureCount(null);
            baseline.Log.Info(EnumLogType.Functional, String.Format("Selected features ({0} records) from layer {1} with {2}", selectionCount.ToString(), dryPolygonsSelectedLayerFileName, string.Format("{0} = -999999", heightFieldName)));
            baseline.Log.Info(EnumLogType.Functional, string.Format("Result is put in feature class {0}", dryPolygonsSelectedFeatureClassName));

            // Dissolve dry polygons (will be used for terrain)
            string dryPolygonsDissolvedFeatureClassFullName = System.IO.Path.Combine("IN_MEMORY", dryPolygonsDissolvedFeatureClassName);
            IFeatureClass dryPolygonsDissolvedFeatureClass = null;
            // Dissolve runs only when something was selected. Otherwise an empty-filter Select
            // copies the empty selection to the dissolved name, so that CreateTerrain still finds
            // a class under IN_MEMORY with that name.
            if (selectionCount > 0)
            {
                dryPolygonsDissolvedFeatureClass = baseline.GeoProcessor.Dissolve(selectedDryPolygonsFeatureClassFullName, WaterFreeHeightFieldName, dryPolygonsDissolvedFeatureClassFullName);
                baseline.Log.Info(EnumLogType.Functional, string.Format("Dissolved features from feature class {0} based on field {1}", dryPolygonsSelectedFeatureClassName, WaterFreeHeightFieldName));
                baseline.Log.Info(EnumLogType.Functional, string.Format("Result is put in feature class {0}", dryPolygonsDissolvedFeatureClassName));
            }
            else
            {
                baseline.Log.Warn(EnumLogType.Functional, "No records in dry polygons layer");
                dryPolygonsDissolvedFeatureClass = baseline.GeoProcessor.Select(selectedDryPolygonsFeatureClassFullName, dryPolygonsDissolvedFeatureClassFullName, "");
            }

            // Unjoin table
            UnJoinTableFromFeatureLayer(featureLayer, waterFreeAreaTable, waqDrempelPlasVlakken);

            // Delete temporary layer file
            IOHelper.DeleteFile(dryPolygonsSelectionLayerPath);
            // The log names the layer file, not its full path in the rooster folder.
            baseline.Log.Info(EnumLogType.Functional, string.Format("Temporary layer file {0} deleted", string.Format("{0}.lyr", dryPolygonsSelectedLayerFileName)));

            return dryPolygonsDissolvedFeatureClass;
        }

        /// <summary>
        /// Creates the waterlevel points feature class
        /// </summary>
        /// <param name="baselineWorkspace">Baseline workspace</param>
        /// <param name="roosterWorkspace">Rooster workspace</param>
        /// <param name="waterFreeAreaTable">The watervrije gebied table</param>
        /// <returns></returns>
        private IFeatureClass CreateWaterLevelPointsFeatureClass(IWorkspace baselineWorkspace, IWorkspace roosterWorkspace, ITable waterFreeAreaTable)
        {
            // Open feature class 'rooster_ws_punten' in rooster workspace
            IFeatureClass waqDrempelPlasPunten = FeatureClassHelper.OpenFeatureClass(roosterWorkspace, "rooster_ws_punten");

            // Join waterfree area table to feature class
            IFeatureLayer featureLayer = JoinTableToFeatureLayer(baselineWorkspace, roosterWorkspace, waterFreeAreaTable, waqDrempelPlasPunten);

            // Create temporary layer file
            string waterLevelPointsSelectionPath = Path.Combine(waquaRoosterPath, string.Format("{0}.lyr", waterLevelPointsSelectedLayerFileName));
            // As for the dry polygons, the joined point layer is saved to a .lyr file in the
            // rooster folder so the selection can read it by path.
            LayerHelper.CreateLayerFile(waterLevelPointsSelectionPath, featureLayer);
            baseline.Log.Info(EnumLogType.Functional, string.Format("Temporary layer file {0} created for layer {1}", string.Format("{0}.lyr", waterLevelPointsSelectedLayerFileName), waterLevelPointsSelectedLayerFileName));

            // Just select the values that are NOT -999999
            string selectedWaterlevelPointsFeatureClassFullName = Path.Combine("IN_MEMORY", waterLevelPointsSelectedFeatureClassName);
            // This filter is the complement of the dry polygon filter: every point whose height is
            // not -999999 is kept as a water level point.
            IFeatureClass selectedWaterlevelPointsFeatureClass = baseline.GeoProcessor.Select(waterLevelPointsSelectionPath, selectedWaterlevelPointsFeatureClassFullName, string.Format("{0} <> -999999", heightFieldName));
            baseline.Log.Info(EnumLogType.Functional, String.Format("Selected features from layer {0} with {1}", waterLevelPointsSelectedLayerFileName, string.Format("{0} <> -999999", heightFieldName)));
            baseline.Log.Info(EnumLogType.Functional, string.Format("Result is put in feature class {0}", waterLevelPointsSelectedFeatureClassName));
            // Execute checks the feature count of this result and stops when it is zero.
            return selectedWaterlevelPointsFeatureClass;
        }

        /// <summary>
        /// Creates a terrain
        /// </summary>
        /// <param name="baselineWorkspace">Baseline workspace</param>
        private void CreateTerrain(IWorkspace baselineWorkspace)
        {
            // A separate GeoProcessor built on the map helper performs the terrain operations,
            // while the dissolve and field operations use baseline.GeoProcessor. The terrain
            // dataset path is the baseline workspace path, a separator and the dataset name; the
            // terrain name is the prefix followed by the model name.
            GeoProcessor geoProcessor = new GeoProcessor(baseline.MapHelper);
            string terrainFeatureClassFullName = string.Format("{0}{1}{2}", this.baselineWorkspace.PathName, Path.DirectorySeparatorChar, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname);
            string terrainFullName = Path.Combine(terrainFeatureClassFullName, GeoDatabaseHelper.DataProtocol.Elevationmodels.WaterLevelModelPrefix + modelName);

            // keep track of order of items added to the terrain. Items added later have priority
            int terrainPrecedence = 1;

            // Check some things
            if (LicenseManager.CheckArcGISVersion("9.2"))
            {
                throw new BaselineException(Localization.Baseline_Core.ErrorTerrainsArcGIS92);
            }

            // Create the terrain
            geoProcessor.CreateTerrain(terrainFeatureClassFullName, GeoDatabaseHelper.DataProtocol.Elevationmodels.WaterLevelModelPrefix + modelName, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainAveragePointSpacing);
            baseline.Log.Info(EnumLogType.Functional, string.Format("{0} Terrain created in {1}", (GeoDatabaseHelper.DataProtocol.Elevationmodels.WaterLevelModelPrefix + modelName), terrainFeatureClassFullName));

            // Add pyramids to terrain
            geoProcessor.AddTerrainPyramidLevels(terrainFullName, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainWindowSizePyramidLevels);
            baseline.Log.Info(EnumLogType.Functional, string.Format("Window Size type pyramid levels added to the terrain ({0})", GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainWindowSizePyramidLevels));

            baseline.Log.Info(EnumLogType.Functional, "Creating parameterlist for adding featureclasses to the Terrain");
            List<GeoProcessor.TerrainAddFeatureclassInputParameters> terrainFeatureclassParams = new List<GeoProcessor.TerrainAddFeatureclassInputParameters>();

            // Waterlevel points
            string fromFullWaterlevelPointsFeatureclassName = @"IN_MEMORY\" + waterLevelPointsSelectedFeatureClassName;
            string toWaterlevelPointsFeatureclassName = string.Format("{0}_{1}", modelName, waterLevelPointsName);
            string toFullWaterlevelPointsFeatureclassName = string.Format("{0}\\{1}", terrainFeatureClassFullName, toWaterlevelPointsFeatureclassName);
            try
            {
                FeatureClassHelper.CopyFeatures(baselineWorkspace, fromFullWaterlevelPointsFeatureclassName, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname + @"\" + toWaterlevelPointsFeatureclassName, true);
                baseline.Log.Info(EnumLogType.Functional, string.Format("Point featureclass {0} copied to terrain featuredataset {1}", fromFullWaterlevelPointsFeatureclassName, toFullWaterlevelPointsFeatureclassName));
            }
            catch (Exception ex)
            {
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorCannotCopy, fromFullWaterlevelPointsFeatureclassName, toFullWaterlevelPointsFeatureclassName, ex.ToString()));
            }
            // The points are mass points, and their height comes from the joined height field.
            GeoProcessor.TerrainAddFeatureclassInputParameters inp = new GeoProcessor.TerrainAddFeatureclassInputParameters(toFullWaterlevelPointsFeatureclassName, WaterFreeHeightFieldName, GeoProcessor.SfTypeType.Masspoints, terrainPrecedence, GeoDatabaseHelper.DataProtocol.Elevationmodels.MaxResolutionWindowSize, true);
            terrainFeatureclassParams.Add(inp);
            terrainPrecedence++;

            // Drypolygons
            fromFullWaterlevelPointsFeatureclassName = @"IN_MEMORY\" + dryPolygonsDissolvedFeatureClassName;
            string toDryPolygonsFeatureclassName = string.Format("{0}_{1}", modelName, dryPolygonsName);
            toFullWaterlevelPointsFeatureclassName = string.Format("{0}\\{1}", terrainFeatureClassFullName, toDryPolygonsFeatureclassName);
            try
            {
                FeatureClassHelper.CopyFeatures(baselineWorkspace, fromFullWaterlevelPointsFeatureclassName, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname + @"\" + toDryPolygonsFeatureclassName, true);
                baseline.Log.Info(EnumLogType.Functional, string.Format("Dry polygons featureclass {0} copied to terrain featuredataset {1}", fromFullWaterlevelPointsFeatureclassName, toFullWaterlevelPointsFeatureclassName));
            }
            catch (Exception ex)
            {
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorCannotCopy, fromFullWaterlevelPointsFeatureclassName, toFullWaterlevelPointsFeatureclassName, ex.ToString()));
            }
            // The dry polygons are a hard erase with no height field, which cuts the dry area out
            // of the surface.
            inp = new GeoProcessor.TerrainAddFeatureclassInputParameters(toFullWaterlevelPointsFeatureclassName, null, GeoProcessor.SfTypeType.Harderase, terrainPrecedence, GeoDatabaseHelper.DataProtocol.Elevationmodels.MaxResolutionWindowSize, true);
            terrainFeatureclassParams.Add(inp);
            terrainPrecedence++;

            // Baseline secties
            try
            {
                // The sections are dissolved with no dissolve field, and the result is written
                // directly into the terrain dataset. Every row then gets ACTIEF set to 1, and the
                // class becomes the hard clip boundary with precedence 3.
                IFeatureClass baseLineSections = FeatureClassHelper.OpenFeatureClass(baselineWorkspace, Secties);
                string targetDissolvedBaselineSectionsFeatureclassFullName = string.Format("{0}\\{1}_{2}", terrainFeatureClassFullName, modelName, SectiesDissolved);
                toFullWaterlevelPointsFeatureclassName = targetDissolvedBaselineSectionsFeatureclassFullName;
                baseline.GeoProcessor.Dissolve(baseLineSections, null, targetDissolvedBaselineSectionsFeatureclassFullName);
                baseline.GeoProcessor.AddFieldToFeatureClass(targetDissolvedBaselineSectionsFeatureclassFullName, "ACTIEF", "LONG");
                baseline.GeoProcessor.CalculateField(targetDissolvedBaselineSectionsFeatureclassFullName, "ACTIEF", "1");
                baseline.Log.Info(EnumLogType.Functional, string.Format("{0} featureclass dissolved to terrain featuredataset {1}", Secties, toFullWaterlevelPointsFeatureclassName));
            }
            catch (Exception ex)
            {
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorCannotCopy, Secties, toFullWaterlevelPointsFeatureclassName, ex.ToString()));
            }
            inp = new GeoProcessor.TerrainAddFeatureclassInputParameters(toFullWaterlevelPointsFeatureclassName, null, GeoProcessor.SfTypeType.Hardclip, terrainPrecedence, GeoDatabaseHelper.DataProtocol.Elevationmodels.MaxResolutionWindowSize, true);
            terrainFeatureclassParams.Add(inp);
            terrainPrecedence++;

            // Dots in the field alias names of the copied points class become underscores; for
            // example, an alias "x.y" becomes "x_y".
            FeatureClassHelper.ReplaceCharacterInFieldAliasName(this.baselineWorkspace, toWaterlevelPointsFeatureclassName, ".", "_");

            // Now add the effective features
            string terrainParasString = geoProcessor.TerrainAddFeatureclasses(terrainFullName, terrainFeatureclassParams);
            baseline.Log.Info(EnumLogType.Functional, string.Format("Added featureclasses to Terrain with these parameters:\n{0}", terrainParasString.Replace(";", "\n")));

            baseline.Log.Info(EnumLogType.Functional, "Final step: build terrain...");
            geoProcessor.TerrainBuild(terrainFullName);
            baseline.Log.Info(EnumLogType.Functional, "Done.");
        }

        /// <summary>
        /// Joins the water free area table to the feature layer
        /// </summary>
        /// <param name="baselineWorkspace">Baseline workspace</param>
        /// <param name="roosterWorkspace">Waqua rooster workspace</param>
        /// <param name="table">Input table</param>
        /// <param name="featureClass">Input feature class</param>
        /// <returns></returns>
        private IFeatureLayer JoinTableToFeatureLayer(IWorkspace baselineWorkspace, IWorkspace roosterWorkspace, ITable table, IFeatureClass featureClass)
        {
            // Makes sure an attribute index named "INDEX_id" exists on both the feature class and
            // the table, creating it through the geoprocessor when FindIndex reports -1. It then
            // wraps the class in a new FeatureLayer and joins the table to it on id, so the join
            // belongs to the layer and not to the stored class.
            int idx;

            // Determine path and name of the featureclass to join
            string joinFeatureClassName = featureClass.AliasName;
            // The feature class is addressed by its alias name inside the rooster workspace path,
            // which is the form AddAttributeIndex needs.
            string joinFeatureClassFullName = Path.Combine(roosterWorkspace.PathName, joinFeatureClassName);

            // Determine path and name of the table to join
            string joinTableName = (table as IDataset).Name;
            string joinTableFullName = Path.Combine(baselineWorkspace.PathName, joinTableName);
            string indexFieldName = idFieldName;

            // First check if index already exist on indexFieldName
            featureClass.Indexes.FindIndex("INDEX_" + indexFieldName, out idx);
            // -1 means FindIndex found no index with this name.
            if (idx == -1)
            {
                baseline.GeoProcessor.AddAttributeIndex(joinFeatureClassFullName, indexFieldName, string.Format("INDEX_{0}", indexFieldName));
                baseline.Log.Info(EnumLogType.Functional, string.Format("Index with name {0} added for field {1} in table {2}", (string.Format("INDEX_{0}", indexFieldName)), indexFieldName, joinFeatureClassName));
            }

            // First check if index already exist on indexFieldName
            table.Indexes.FindIndex("INDEX_" + indexFieldName, out idx);
            if (idx == -1)
            {
                baseline.GeoProcessor.AddAttributeIndex(joinTableFullName, indexFieldName, string.Format("INDEX_{0}", indexFieldName));
                baseline.Log.Info(EnumLogType.Functional, string.Format("Index with name {0} added for field {1} in table {2}", (string.Format("INDEX_{0}", indexFieldName)), indexFieldName, joinTableName));
            }

            IFeatureLayer featureLayer = new FeatureLayer();
            featureLayer.FeatureClass = featureClass;
            LayerHelper.JoinTableToLayer(featureLayer as IGeoFeatureLayer, table, indexFieldName, indexFieldName);

            baseline.Log.Info(EnumLogType.Functional, string.Format("Join table {0} to featureclass {1}", joinTableName, joinFeatureClassName));
            baseline.Log.Info(EnumLogType.Functional, string.Format("Result is put in layer {0}", dryPolygonsSelectedLayerFileName));
            return featureLayer;
        }

        /// <summary>
        /// Unjoins the water free area table to the feature layer
        /// </summary>
        /// <param name="table"></param>
        /// <param name="featureClass"></param>
        private void UnJoinTableFromFeatureLayer(IFeatureLayer featureLayer, ITable table, IFeatureClass featureClass)
        {
            // The names are only used for the log line; the join is removed from the layer itself.
            string joinFeatureClassName = featureClass.AliasName;
            string joinTableName = (table as IDataset).Name;

            LayerHelper.UnJoinTableToLayer(featureLayer as IGeoFeatureLayer);
            baseline.Log.Info(EnumLogType.Functional, string.Format("Unjoin table {0} from featureclass {1}", joinTableName, joinFeatureClassName));
        }

        #endregion Functions to support Execute
    }
}
