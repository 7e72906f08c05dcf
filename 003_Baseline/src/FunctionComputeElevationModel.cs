/*
 * Builds a terrain elevation model for the active variant out of feature classes chosen in a
 * user-interface result. The constructor unpacks that result into lists of point, line (route) and
 * limit feature class names plus one height field name. Validate checks licences, selections,
 * feature classes and event tables, and opens the baseline workspace that Execute later uses, so
 * Validate has to run first. Execute exports each route class and its point events to ungenerate
 * files, runs Baswaq once per route class, and loads the resulting 3D lines and points into
 * terrain feature classes. It then creates the terrain, registers all point, 3D and limit classes
 * with it, builds it and refreshes the map. The temp directory is cleared before the run and again
 * in a finally block.
 */
namespace Baseline
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;

    using ESRI.ArcGIS.Geodatabase;


    /// <summary>
    /// Runs as a batch function whose progress counter is advanced by Execute through
    /// ProgressUpdate; ProgressSteps is set in the constructor from the number of selected classes.
    /// </summary>
    public class FunctionComputeElevationModel : BatchFunction
    {
        #region Private member

        /// <summary>
        /// Height attribute read from each selected point feature class when it is added to the
        /// terrain as mass points.
        /// </summary>
        private const string heightField = "HOOGTE";

        /// <summary>
        /// Geometry field named as the height source for the 3D line and 3D point classes that
        /// Baswaq output is loaded into.
        /// </summary>
        private const string geometryField = "SHAPE";

        /// <summary>
        /// Height field exported for route events of every line class except the one matching the
        /// bandijken routes name, which uses the user-chosen field instead.
        /// </summary>
        private const string crownHeightField = "KRUINHOOGTE";

        private const string toeHeightField = "TEENHOOGTE";

        /// <summary>
        /// Exported first in both the polyline and point ungenerate files for every route class.
        /// </summary>
        private const string numberField = "NUMMER";

        /// <summary>
        /// Base name for the polyline and point ungenerate files written into the temp directory
        /// before each Baswaq run; the logs show them as lijnpunt_l.gen and lijnpunt_p.gen.
        /// </summary>
        private const string lijnPuntFileName = "lijnpunt";

        /// <summary>
        /// Fixed name of the 3D line file Execute looks for in the temp directory after each Baswaq
        /// run; it is renamed per route class before the next pass.
        /// </summary>
        private const string line3dUngenerateFileName = "xyz_line.gentt3";

        /// <summary>
        /// Fixed name of the 3D point file looked for after each Baswaq run, handled like the 3D
        /// line file.
        /// </summary>
        private const string point3dUngenerateFileName = "xyz_pnt.gentt3";

        /// <summary>
        /// Appended to every feature class that ends up in the terrain feature dataset, e.g. a
        /// point class "peilen" is copied as "peilen_terrain".
        /// </summary>
        private const string terrainSuffix = "_terrain";

        /// <summary>
        /// Holds, for one route class, the names of the 3D line and 3D point feature classes filled
        /// from Baswaq output; a null name means that output file was absent and the entry is
        /// skipped when the terrain inputs are listed.
        /// </summary>
        internal struct FeatureClassNamePair
        {
            private string line3dName;

            private string point3dName;

            public string Line3dName
            {
                get
                {
                    return this.line3dName;
                }

                set
                {
                    this.line3dName = value;
                }
            }

            public string Point3dName
            {
                get
                {
                    return this.point3dName;
                }

                set
                {
                    this.point3dName = value;
                }
            }
        }

        /// <summary>
        /// Raw result from the user interface; when null the constructor leaves every other field
        /// unset and Execute and WriteToListFile return at once.
        /// </summary>
        private object uiResult;

        private string activeVariant;

        /// <summary>
        /// Stays null after construction and is opened only in Validate, so Execute depends on
        /// Validate having been called on the same instance.
        /// </summary>
        private ESRI.ArcGIS.Geodatabase.IWorkspace baselineWorkspace;

        private System.Collections.Generic.List<string> pointFeatureClassNamesToProcess;

        private System.Collections.Generic.List<string> lineFeatureClassNamesToProcess;

        /// <summary>
        /// Name of the height field used for the bandijken route events; also quoted into the -999
        /// check in Validate.
        /// </summary>
        private string bandijkenFieldToProcess;

        private System.Collections.Generic.List<string> limitFeatureClassNamesToProcess;

        #endregion

        /// <summary>
        /// Expects uiResult to be a list of objects laid out as: [0] variant name, [1] point
        /// classes, [2] line classes, [3] bandijken height field, [4] limit classes, where each
        /// class group is a dictionary of name to selected flag.
        /// </summary>
        public FunctionComputeElevationModel(object uiResult)
            : base("Compute Elevation Model", -1)
        {
            this.uiResult = uiResult;

            if (this.uiResult == null)
            {
                return;
            }

            // From here on the casts assume the layout above; a different layout fails with an
            // invalid cast or index error.
            var result = (System.Collections.Generic.List<object>)this.uiResult;

            this.activeVariant = (string)result[0];
            this.baselineWorkspace = null;

            var lines = (System.Collections.Generic.Dictionary<string, bool>)result[2];
            this.lineFeatureClassNamesToProcess = new System.Collections.Generic.List<string>();
            // Keeps only entries flagged true, in the dictionary's enumeration order, which later
            // also fixes the order in which the classes are processed and added to the terrain.
            foreach (var kvp in lines)
            {
                string FCname = kvp.Key;
                if (kvp.Value == true)
                {
                    this.lineFeatureClassNamesToProcess.Add(FCname);
                }
            }

            this.bandijkenFieldToProcess = (string) result[3];

            var limits = (System.Collections.Generic.Dictionary<string, bool>)result[4];
            this.limitFeatureClassNamesToProcess = new System.Collections.Generic.List<string>();
            foreach (var kvp in limits)
            {
                string FCname = kvp.Key;
                if (kvp.Value == true)
                {
                    this.limitFeatureClassNamesToProcess.Add(FCname);
                }
            }

            // Reserves two general steps plus five per route class, matching the five
            // ProgressUpdate calls inside the per-class loop of Execute; e.g. 2 route classes and
            // 3 point classes give 2 + 10 + 3 = 15.
            this.ProgressSteps = 2 + 5 * this.lineFeatureClassNamesToProcess.Count;

            var points = (System.Collections.Generic.Dictionary<string, bool>)result[1];
            this.pointFeatureClassNamesToProcess = new System.Collections.Generic.List<string>();
            foreach (var kvp in points)
            {
                string FCname = kvp.Key;
                if (kvp.Value == true)
                {
                    this.pointFeatureClassNamesToProcess.Add(FCname);
                }
            }
            // Adds one step per point class, matching the one ProgressUpdate call made per copied
            // point class in Execute.
            this.ProgressSteps += this.pointFeatureClassNamesToProcess.Count;
        }

        #region Public functions

        #region Override abstract functions

        /// <summary>
        /// Collects every problem into one message and throws a single BaselineException at the
        /// end, so the user sees all issues at once rather than the first one only.
        /// </summary>
        public override void Validate()
        {
            System.Text.StringBuilder errorMessage = new System.Text.StringBuilder();

            // checks geodatabase version
            GeoDatabaseHelper.CheckActiveVariant(this.activeVariant);

            if (!LicenseManager.Check3DAnalystLicense)
            {
                errorMessage.AppendFormat("For this function to be able to operate an active 3D Analyst license is required.\n");
            }

            // Fails only when all three selections are empty; any single selected point, line or
            // limit class is enough.
            if (this.pointFeatureClassNamesToProcess.Count == 0 && this.lineFeatureClassNamesToProcess.Count == 0 && this.limitFeatureClassNamesToProcess.Count == 0)
            {
                errorMessage.AppendFormat("A minimum amount of one feature class should be selected for the computation of an elevation model.\n");
            }

            // open the baseline workspace
            this.baselineWorkspace = GeoDatabaseHelper.OpenBaselineGDB(this.activeVariant);

            // Each selected point class has to exist in the baseline workspace, since Execute
            // copies it into the terrain feature dataset by path.
            foreach (string fc_name in this.pointFeatureClassNamesToProcess)
            {
                if (!FeatureClassHelper.ExistsFeatureClass(this.baselineWorkspace, fc_name))
                {
                    errorMessage.AppendFormat(string.Format("Feature class {0} not present in {1}\n", fc_name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB));
                }
            }

            // The event table name is derived by replacing "_routes" with "_events", e.g.
            // "breuklijnen_routes" gives "breuklijnen_events"; Execute uses the same mapping to
            // open the route point events.
            foreach (string fc_name in this.lineFeatureClassNamesToProcess)
            {
                if (!FeatureClassHelper.ExistsFeatureClass(this.baselineWorkspace, fc_name))
                {
                    errorMessage.AppendFormat(string.Format("Feature class {0} not present in {1}\n", fc_name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB));
                }

                if (!TableHelper.ExistsTable(this.baselineWorkspace, fc_name.Replace("_routes", "_events")))
                {
                    errorMessage.AppendFormat(string.Format("Route event table {0} not present in {1}\n", fc_name.Replace("_routes", "_events"), GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB));
                }
                else
                {
                    // Matches case-insensitively on the derived table name; for these tables any
                    // row with kruinhoogte equal to -999 is reported as an error.
                    if (fc_name.Replace("_routes", "_events").ToLower().Contains("breuklijnen") || fc_name.Replace("_routes", "_events").ToLower().Contains("hoogteverschillijnen"))
                    {
                        if (TableHelper.ExistsSelect(this.baselineWorkspace, fc_name.Replace("_routes", "_events"), "\"kruinhoogte\" = -999"))
                        {
                            errorMessage.AppendFormat(string.Format("Event table {0} has -999 elevation heights in field kruinhoogte\n", fc_name.Replace("_routes", "_events")));
                        }
                    }

                    if (fc_name.Replace("_routes", "_events").ToLower().Contains("bandijken"))
                    {
                        // Wraps the field name in double quotes and doubles any quote inside it,
                        // so a name such as KRUIN"X becomes "KRUIN""X" = -999; a null field name
                        // yields an empty quoted identifier.
                        string query = "\"" + (this.bandijkenFieldToProcess ?? string.Empty).Replace("\"", "\"\"") + "\" = -999";
                        if (TableHelper.ExistsSelect(this.baselineWorkspace, fc_name.Replace("_routes", "_events"), query))
                        {
                            errorMessage.AppendFormat(string.Format("Event table {0} has -999 elevation heights in field {1}\n", fc_name.Replace("_routes", "_events"), this.bandijkenFieldToProcess));
                        }
                    }
                }
            }

            foreach (string fc_name in this.limitFeatureClassNamesToProcess)
            {
                if (!FeatureClassHelper.ExistsFeatureClass(this.baselineWorkspace, fc_name))
                {
                    errorMessage.AppendFormat(string.Format("Feature class {0} not present in {1}\n", fc_name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB));
                }
            }

            // A nonempty builder means at least one check failed; the heading is inserted in front
            // so it appears once above all collected lines.
            if (errorMessage.Length > 0)
            {
                errorMessage.Insert(0, "Validation resulted in the following errors:\n");
                throw new BaselineException(errorMessage.ToString());
            }

            // Reached only when no error was collected.
            this.ValidationResult = true;
        }

        /// <summary>
        /// Runs the full pipeline; any BaselineException or other failure leaves the try block, but
        /// the finally block still removes the temp directory and closes the function logger.
        /// </summary>
        public override void Execute()
        {
            if (this.uiResult == null)
            {
                return;
            }

            if (this.ProgressUpdate != null)
            {
                this.ProgressUpdate(this.Progress++);
            }

            baseline.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType.Name, GeoDatabaseHelper.LogPath(this.activeVariant));
            baseline.Log.Info(EnumLogType.Debug, string.Format("Function activated at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));

            // initialize the geoprocessor
            GeoProcessor gp = new GeoProcessor(baseline.MapHelper);

            // Clears the temp directory before Baswaq files are written; failure only logs a
            // warning because leftover locked files may not block the run.
            if (GeoDatabaseHelper.TempDirRemove(this.activeVariant) == false)
            {
                baseline.Log.Warn(EnumLogType.Debug, "Could not clear the Temp dir from variant, some files may still be locked, this may cause problems during execution of this function.");
            }
            else
            {
                baseline.Log.Info(EnumLogType.Debug, "Temp dir cleared");
            }

            string tempPath = GeoDatabaseHelper.TempDir(this.activeVariant);
            baseline.Log.Info(EnumLogType.Debug, String.Format("Temp path to store Baswaq input and output files: {0}", tempPath));

            try
            {
                if (this.ProgressUpdate != null)
                {
                    this.ProgressUpdate(this.Progress++);
                }

                // One entry per processed route class, in processing order; read back after the
                // loop to list the 3D classes for the terrain.
                System.Collections.Generic.List<FunctionComputeElevationModel.FeatureClassNamePair> line3dpointNames = new System.Collections.Generic.List<FeatureClassNamePair>();
                baseline.Log.Info(EnumLogType.Debug, "Processing line (route) feature classes");

                // prepare baswaq
                Baswaq baswaq = new Baswaq(baseline, this.activeVariant, tempPath);
                baswaq.DeleteGeneratedFiles();
                baseline.Log.Info(EnumLogType.Debug, string.Format("Baswaq generated files deleted in {0}", tempPath));
                baswaq.CreateBodemhoogteInputFile();
                baseline.Log.Info(EnumLogType.Debug, string.Format("Baswaq input file created in {0}", tempPath));

                // remove an existing terrain and its related feature classes
                bool terrainExisted = false;
                // A previous terrain and its related classes are removed before new ones are
                // built; the flag decides at the end whether the variant is reactivated or only
                // the contents view is refreshed.
                if (FeatureClassHelper.ExistsTerrain(this.baselineWorkspace, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName))
                {
                    terrainExisted = true;
                    FeatureClassHelper.DeleteTerrainAll(this.baselineWorkspace, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName);
                    baseline.Log.Info(EnumLogType.Debug, "Existing terrain and related featureclasses have been deleted.");
                }

                foreach (string fc_name in this.lineFeatureClassNamesToProcess)
                {
                    #region Generate ungenerate files

                    // A route class that cannot be opened is skipped for the polyline export, but
                    // the loop still goes on to the events, Baswaq and progress steps.
                    IFeatureClass fc = FeatureClassHelper.OpenFeatureClass(this.baselineWorkspace, fc_name); 
                    if (fc != null)
                    {
                        ESRI_generate.UnGeneratePolyline(
                            fc, 
                            null, 
                            tempPath, 
                            lijnPuntFileName, 
                            true, 
                            new List<string>() { numberField, "KENMERK" });
                            
                            baseline.Log.Info(EnumLogType.Debug, string.Format("Ungenerate file {0} generated for featureclass {1}", lijnPuntFileName + "_l" + ".gen", fc_name));
                    }

                    if (this.ProgressUpdate != null)
                    {
                        this.ProgressUpdate(this.Progress++);
                    }

                    // Opens the route point events by combining the route class with its "_events"
                    // table, the same mapping Validate checked.
                    fc = FeatureClassHelper.OpenRoutePointEventFeatureClass(this.baselineWorkspace, fc_name, this.baselineWorkspace, fc_name.Replace("_routes", "_events"));
                    if (fc != null)
                    {
                        List<string> field;
                        // Compared case-insensitively with the bandijken routes name; only that
                        // class exports the user-chosen height field, all others export
                        // KRUINHOOGTE.
                        if (string.Compare(fc_name, GeoDatabaseHelper.DataProtocol.BandijkenRoutes.Name, true) == 0)
                        {
                            field = new List<string>() { numberField, this.bandijkenFieldToProcess, "KENMERK" };
                            baseline.Log.Info(EnumLogType.Debug, string.Format("Height field to use: {0}", this.bandijkenFieldToProcess));
                        }
                        else
                        {
                            field = new List<string>() { numberField, crownHeightField, "KENMERK" };
                            baseline.Log.Info(EnumLogType.Debug, "Height field to use: kruinhoogte");
                        }

                        ESRI_generate.UnGeneratePoint(
                            fc, 
                            null, 
                            tempPath, 
                            lijnPuntFileName, 
                            true, 
                            field);

                        baseline.Log.Info(EnumLogType.Debug, string.Format("Ungenerate file {0} generated for featureclass {1}", lijnPuntFileName + "_p" + ".gen", fc_name));
                    }

                    if (this.ProgressUpdate != null)
                    {
                        this.ProgressUpdate(this.Progress++);
                    }
                    #endregion
                    baseline.Log.Info(EnumLogType.Debug, string.Format("Baswaq process initiated"));

                    // execute baswaq
                    string message = baswaq.Execute();

                    if (!string.IsNullOrEmpty(message))
                    {
                        throw new BaselineException(message);
                    }

                    if (this.ProgressUpdate != null)
                    {
                        this.ProgressUpdate(this.Progress++);
                    }

                    baseline.Log.Info(EnumLogType.Debug, string.Format("Baswaq process successfully finished"));

                    // rename the 3d line ungenerate file
                    FeatureClassNamePair featureClassName = new FeatureClassNamePair();

                    // Removes "_routes" and adds "_lijnen" plus the terrain suffix, e.g.
                    // "breuklijnen_routes" gives "breuklijnen_lijnen_terrain", which is both the
                    // feature class name and the base of the renamed .gen file.
                    var line3dName = string.Format("{0}_lijnen{1}", fc_name.Replace("_routes", null), terrainSuffix);
                    var line3dUnGenerateFilePathInit = Path.Combine(tempPath, line3dUngenerateFileName);
                    var line3dFilename = string.Format("{0}.gen", line3dName);
                    var line3dUnGenerateFilePath = Path.Combine(tempPath, line3dFilename);
                    // Baswaq writes to the same fixed file name on every pass, so the file is
                    // moved to a per-class name; if it is absent the pair keeps a null line name
                    // and no 3D line class is added to the terrain.
                    if (IOHelper.FileExists(line3dUnGenerateFilePathInit))
                    {
                        IOHelper.MoveFile(line3dUnGenerateFilePathInit, line3dUnGenerateFilePath);
                        baseline.Log.Info(EnumLogType.Debug, string.Format("File {0} renamed to {1}", line3dUnGenerateFilePathInit, line3dUnGenerateFilePath));
                        
                        // When the target class is missing it is copied from the template variant
                        // geodatabase into the terrain feature dataset and opened again; if it is
                        // still missing the run stops.
                        IFeatureClass terrain_fc = FeatureClassHelper.OpenFeatureClass(this.baselineWorkspace, line3dName);
                        if (terrain_fc == null)
                        {
                            // Create the 3D line from ungenerate
                            string sourceLine3d = string.Format("{0}{1}{2}", settings.TemplateVariantGeoDatabasePath, Path.DirectorySeparatorChar, line3dName);
                            string targetLine3d = string.Format("{0}{1}{2}{3}{4}", this.baselineWorkspace.PathName, Path.DirectorySeparatorChar, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, Path.DirectorySeparatorChar, line3dName);

                            FeatureClassHelper.CopyFeatureClass(sourceLine3d, targetLine3d);
                            terrain_fc = FeatureClassHelper.OpenFeatureClass(this.baselineWorkspace, line3dName);
                            if (terrain_fc == null)
                            {
                                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorFeatureClassNotExist, line3dName));
                            }
                        }

                        // Existing records are removed first so the class holds only the features
                        // loaded from this run's file.
                        FeatureClassHelper.DeleteAllRecords(terrain_fc);

                        ESRI_generate.Generate3dPolyline(line3dUnGenerateFilePath, terrain_fc);

                        baseline.Log.Info(EnumLogType.Debug, string.Format("3D featureclass created for 3D ungenerate file {0} in {1}", line3dUnGenerateFilePath, string.Format("{0}{1}{2}{1}{3}{1}{4}", settings.TemplateVariantPath, Path.DirectorySeparatorChar, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, line3dName)));

                        featureClassName.Line3dName = line3dName;
                    }
                    else
                    {
                        featureClassName.Line3dName = null;
                    }

                    if (this.ProgressUpdate != null)
                    {
                        this.ProgressUpdate(this.Progress++);
                    }

                    // rename the 3D point ungenerate file
                    var point3dName = string.Format("{0}_punten{1}", fc_name.Replace("_routes", null), terrainSuffix);
                    var point3dUnGenerateFilePathInit = Path.Combine(tempPath, point3dUngenerateFileName);
                    var point3dFilename = string.Format("{0}.gen", point3dName);
                    var point3dUnGenerateFilePath = Path.Combine(tempPath, point3dFilename);
                    // Missing 3D point output leaves a null point name, and that class is skipped
                    // when the terrain inputs are listed.
                    if (IOHelper.FileExists(point3dUnGenerateFilePathInit))
                    {
                        IOHelper.MoveFile(point3dUnGenerateFilePathInit, point3dUnGenerateFilePath);
                        baseline.Log.Info(EnumLogType.Debug, string.Format("File {0} renamed to {1}", point3dUnGenerateFilePathInit, point3dUnGenerateFilePath));

                        IFeatureClass terrain_fc = FeatureClassHelper.OpenFeatureClass(this.baselineWorkspace, point3dName);
                        if (terrain_fc == null)
                        {
                            // Create the 3D point from ungenerate
                            string sourceLine3d = string.Format("{0}{1}{2}", settings.TemplateVariantGeoDatabasePath, Path.DirectorySeparatorChar, point3dName);
                            string targetLine3d = string.Format("{0}{1}{2}{3}{4}", this.baselineWorkspace.PathName, Path.DirectorySeparatorChar, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, Path.DirectorySeparatorChar, point3dName);

                            FeatureClassHelper.CopyFeatureClass(sourceLine3d, targetLine3d);
                            terrain_fc = FeatureClassHelper.OpenFeatureClass(this.baselineWorkspace, point3dName);
                            if (terrain_fc == null)
                            {
                                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorFeatureClassNotExist, point3dName));
                            }
                        }

                        FeatureClassHelper.DeleteAllRecords(terrain_fc);

                        ESRI_generate.Generate3dPoint(point3dUnGenerateFilePath, terrain_fc);

                        baseline.Log.Info(EnumLogType.Debug, string.Format("3D featureclass created for 3D ungenerate file {0} in {1}", point3dUnGenerateFilePath, string.Format("{0}{1}{2}{1}{3}{1}{4}", settings.TemplateVariantPath, Path.DirectorySeparatorChar, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, point3dName)));

                        featureClassName.Point3dName = point3dName;
                    }
                    else
                    {
                        featureClassName.Point3dName = null;
                    }

                    line3dpointNames.Add(featureClassName);

                    if (this.ProgressUpdate != null)
                    {
                        this.ProgressUpdate(this.Progress++);
                    }
                }

                // generate terrain & add features to terrain
                var terrainDatasetPath = string.Format("{0}{1}{2}", this.baselineWorkspace.PathName, Path.DirectorySeparatorChar, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname);
                var terrainPath = string.Format("{0}{1}{2}", terrainDatasetPath, Path.DirectorySeparatorChar, GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName);

                // report issues user to have a higher level ArcGIS version
                if (LicenseManager.CheckArcGISVersion("9.2", null) == true)
                {
                    throw new BaselineException(Localization.Baseline_Core.ErrorTerrainsArcGIS92);
                }

                // create a terrain
                int addOrder = 1;
                // The terrain and its pyramid levels are created before any feature class is
                // registered, since the add and build steps target the terrain path.
                gp.CreateTerrain(terrainDatasetPath, GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainAveragePointSpacing);
                baseline.Log.Info(EnumLogType.Debug, string.Format("{0} Terrain created in {1}", GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName, terrainDatasetPath));

                // add pyramid levels
                gp.AddTerrainPyramidLevels(terrainPath, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainWindowSizePyramidLevels);
                baseline.Log.Info(EnumLogType.Debug, string.Format("Window Size type pyramid levels added to the terrain ({0})", GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainWindowSizePyramidLevels));

                // add all feature classes to terrain
                baseline.Log.Info(EnumLogType.Debug, string.Format("Creating parameterlist for adding featureclasses to the Terrain"));
                List<GeoProcessor.TerrainAddFeatureclassInputParameters> terrainInputFeatureClasses = new List<GeoProcessor.TerrainAddFeatureclassInputParameters>();
                // Each point class is copied into the terrain feature dataset under its name plus
                // the terrain suffix and registered as mass points with HOOGTE as height source.
                foreach (string pointFC_name in this.pointFeatureClassNamesToProcess)
                {
                    // copy from base geodatabase to 3D terrain feature dataset
                    string sourcePointFC = string.Format("{0}{1}{2}", this.baselineWorkspace.PathName, Path.DirectorySeparatorChar, pointFC_name);
                    string targetPointFC = string.Format("{0}{1}{2}{3}", terrainDatasetPath, Path.DirectorySeparatorChar, pointFC_name, terrainSuffix);

                    try
                    {
                        FeatureClassHelper.CopyFeatureClass(sourcePointFC, targetPointFC);
                        baseline.Log.Info(EnumLogType.Debug, string.Format("Point featureclass {0} copied to terrain featuredataset {1}", sourcePointFC, targetPointFC));
                    }
                    catch (Exception ex)
                    {
                        // The copy failure is rethrown as a BaselineException that carries source,
                        // target and the full original exception text.
                        throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorCannotCopy, sourcePointFC, targetPointFC, ex.ToString()));
                    }

                    GeoProcessor.TerrainAddFeatureclassInputParameters param = new GeoProcessor.TerrainAddFeatureclassInputParameters(targetPointFC, FunctionComputeElevationModel.heightField, GeoProcessor.SfTypeType.Masspoints, addOrder, GeoDatabaseHelper.DataProtocol.Elevationmodels.MaxResolutionWindowSize, true);
                    terrainInputFeatureClasses.Add(param);
                    addOrder++;

                    if (this.ProgressUpdate != null)
                    {
                        this.ProgressUpdate(this.Progress++);
                    }
                }

                // add the 3d line features to the terrain
                foreach (FunctionComputeElevationModel.FeatureClassNamePair fcName in line3dpointNames)
                {
                    if (!string.IsNullOrEmpty(fcName.Line3dName))
                    {
                        string terrain3dLine = string.Format("{0}{1}{2}", terrainDatasetPath, Path.DirectorySeparatorChar, fcName.Line3dName);
                        GeoProcessor.TerrainAddFeatureclassInputParameters param = new GeoProcessor.TerrainAddFeatureclassInputParameters(terrain3dLine, FunctionComputeElevationModel.geometryField, GeoProcessor.SfTypeType.Hardline, addOrder, GeoDatabaseHelper.DataProtocol.Elevationmodels.MaxResolutionWindowSize, false);
                        terrainInputFeatureClasses.Add(param);
                        addOrder++;
                    }

                    if (!string.IsNullOrEmpty(fcName.Point3dName))
                    {
                        string terrain3dPoint = string.Format("{0}{1}{2}", terrainDatasetPath, Path.DirectorySeparatorChar, fcName.Point3dName);
                        GeoProcessor.TerrainAddFeatureclassInputParameters param = new GeoProcessor.TerrainAddFeatureclassInputParameters(terrain3dPoint, FunctionComputeElevationModel.geometryField, GeoProcessor.SfTypeType.Masspoints, addOrder, GeoDatabaseHelper.DataProtocol.Elevationmodels.MaxResolutionWindowSize, true);
                        terrainInputFeatureClasses.Add(param);
                        addOrder++;
                    }
                }

                // Each limit class is dissolved into the terrain feature dataset under its name
                // plus the terrain suffix and registered as a hard clip with no height field.
                foreach (string limitFC_name in this.limitFeatureClassNamesToProcess)
                {
                    // copy from base geodatabase to 3D terrain feature dataset
                    string sourcePointFC = string.Format("{0}{1}{2}", this.baselineWorkspace.PathName, Path.DirectorySeparatorChar, limitFC_name);
                    string targetPointFC = string.Format("{0}{1}{2}{3}", terrainDatasetPath, Path.DirectorySeparatorChar, limitFC_name, terrainSuffix);

                    //Dissolve Features
                    gp.Dissolve(sourcePointFC, null, targetPointFC);


                    GeoProcessor.TerrainAddFeatureclassInputParameters param = new GeoProcessor.TerrainAddFeatureclassInputParameters(targetPointFC, null, GeoProcessor.SfTypeType.Hardclip, addOrder, GeoDatabaseHelper.DataProtocol.Elevationmodels.MaxResolutionWindowSize, true);
                    terrainInputFeatureClasses.Add(param);
                    addOrder++;
                }

                // add the feature classes to terrain
                var terrainParameters = gp.TerrainAddFeatureclasses(terrainPath, terrainInputFeatureClasses);
                baseline.Log.Info(EnumLogType.Debug, string.Format("Added featureclasses to Terrain with these parameters:\n{0}", terrainParameters.Replace(";", "\n")));

                baseline.Log.Info(EnumLogType.Debug, "Final step: build terrain...");
                // Built only after all feature classes are registered, so the terrain reflects the
                // full input list.
                gp.TerrainBuild(terrainPath); // finally build the new terrain
                baseline.Log.Info(EnumLogType.Debug, "Done.");

                if (this.ProgressUpdate != null)
                {
                    this.ProgressUpdate(this.Progress++);
                }

                // assign 3D datasource & contour symbology to mxd layers
                baseline.MapHelper.AssignTerrainDatasourceToLayer(this.baselineWorkspace, this.activeVariant);                

                // After a replaced terrain the variant is reactivated through
                // FunctionSetActiveVariant, and only when it is in the map; a new terrain needs
                // just a contents view refresh.
                if (terrainExisted)
                {
                    if (baseline.MapHelper.IsVariantOrMeasureInMap(this.activeVariant))
                    {
                        FunctionSetActiveVariant setActiveVariant = new FunctionSetActiveVariant();
                        // Parameters are passed as strings in the order variant name, "True",
                        // "False", "False", as FunctionSetActiveVariant reads them.
                        List<string> parameters = new List<string>();
                        parameters.Add(this.activeVariant);
                        parameters.Add("True");
                        parameters.Add("False");
                        parameters.Add("False");
                        setActiveVariant.Execute((object)parameters);
                    }
                }
                else
                {
                    // refresh mxd correctly
                    baseline.MapHelper.RefreshContentsView();
                }
            }
            finally
            {
                // always cleanup temp directory
                if (GeoDatabaseHelper.TempDirRemove(this.activeVariant))
                {
                    baseline.Log.Info(EnumLogType.Debug, string.Format("Successfully removed Temp dir {0}.", tempPath));
                }
                else
                {
                    baseline.Log.Warn(EnumLogType.Debug, string.Format("Temp dir {0} could not be removed (entirely).", tempPath));
                }
                baseline.Log.FinishFunctionLogger();
            }
        }

        #endregion

        /// <summary>
        /// Writes the current selection for the variant as one flat list in the order: point
        /// classes, line classes, bandijken height field, limit classes; nothing in the list
        /// separates the groups.
        /// </summary>
        public void WriteToListFile()
        {
            // With no UI result the lists were never filled, so nothing is written.
            if (this.uiResult == null)
            {
                return;
            }

            var resultList = new List<string>();
            resultList.AddRange(this.pointFeatureClassNamesToProcess);
            resultList.AddRange(this.lineFeatureClassNamesToProcess);
            // Added even when null, so the field always holds one position between the line and
            // limit names.
            resultList.Add(this.bandijkenFieldToProcess);
            resultList.AddRange(this.limitFeatureClassNamesToProcess);

            GeoDatabaseHelper.WriteElevationModelListFile(this.activeVariant, resultList);
        }

        #endregion
    }
}
