using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    /// <summary>
    /// Batch function that validates a variant's measure list, optionally protocol-checks the
    /// variant and measures, and assimilates the measures into the variant. Call order matters:
    /// Validate fills _measureList and the skip dictionary, which CanProtocolCheckBeSkipped,
    /// ProtocolCheck and Execute all read without null checks.
    /// </summary>
    public class FunctionAssimilateMeasures : BatchFunction
    {
        #region privateData
        readonly string _variantPath;
        bool _skipProtocolCheck;
        readonly char[] _trimChars;
        private List<Measure> _measureList;
        private bool _canVariantProtocolCheckBeSkipped;
        /// <summary>
        /// Keyed by Measure instance, so it only holds for the objects created by ReadMeasureList;
        /// replacing _measureList in Execute leaves this dictionary describing the old objects.
        /// </summary>
        private Dictionary<Measure, bool> _canProtocolCheckBeSkipped;
        private bool _seaVariant;
        private bool _landToSea;
        #endregion

        /// <summary>
        ///     Constructor for assimilate measures function
        /// </summary>
        /// <param name="uiResult">
        ///     Object containing function parameters
        /// </param>
        public FunctionAssimilateMeasures(object uiResult, bool landToSea = false) : base("Assimilate Measures")
        {
            // A null or empty parameter array leaves every field at its default, including a null
            // _variantPath, which Validate then reports as no active variant.
            if (uiResult == null)
            {
                return;
            }
            var objectList = (object[]) uiResult;
            if (objectList.GetLength(0) == 0)
            {
                return;
            }
            // Element 0 must be the variant path string and element 1 the skip flag; a different
            // order or type fails the casts here.
            _variantPath = (string) objectList[0];
            _skipProtocolCheck = (bool) objectList[1];
            _trimChars = new[] {'\t', '\r', ' '};
            _measureList = null;
            _canVariantProtocolCheckBeSkipped = false;
            _canProtocolCheckBeSkipped = null;
            // Determined once from the variant; Execute then chooses between the sea raster mosaic
            // path and the land dissolve-and-terrain path based on this flag.
            _seaVariant = GdbWorkspaceHelper.VariantContainsElevationRaster(_variantPath);
            _landToSea = landToSea;
            //In a Baseline Sea variant, or land to sea measure elevation_raster will be mosaicked into variant elevation raster
            //in case measure contains elevation_raster.

            //Activate function logger
            var functionLogPath = Baseline.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name, VariantDataHelper.LogPath(_variantPath));
            Baseline.Log.Info(EnumLogType.System,
                "Function logging now continues at this path: " + functionLogPath);

            Baseline.Log.Info(EnumLogType.Output,
                $"Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
        }

        /// <summary>
        ///     Constructor when starting up using batch file
        /// </summary>
        /// <param name="parameters">
        ///     String array of parameters obtained from the batch file
        /// </param>
        public FunctionAssimilateMeasures(string[] parameters) : base("Assimilate Measures")
        {
            // Expects at least two entries; bool.Parse throws unless the second one is "True" or
            // "False", case-insensitive.
            _variantPath = parameters[0];
            _skipProtocolCheck = bool.Parse(parameters[1]);
            _trimChars = new[] {'\t', '\r', ' '};
            _measureList = null;
            _canVariantProtocolCheckBeSkipped = false;
            _canProtocolCheckBeSkipped = null;
            _seaVariant = GdbWorkspaceHelper.VariantContainsElevationRaster(_variantPath);

            //Activate function logger
            var functionLogPath = Baseline.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name, VariantDataHelper.LogPath(_variantPath));
            Baseline.Log.Info(EnumLogType.System,
                "Function logging now continues at this path: " + functionLogPath);

            Baseline.Log.Info(EnumLogType.Output,
                $"Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
        }

        /// <summary>
        ///     Sets or returns whether Baseline, while assimilating measures, must
        ///         make use of an existing protocol check result
        /// </summary>
        public bool SkipProtocolCheck
        {
            get { return _skipProtocolCheck; }
            set { _skipProtocolCheck = value; }
        }

        /// <summary>
        ///     Property returning whether an assimilatie measures action can be executed
        /// </summary>
        public bool MeasuresValid
        {
            // Runs the full validation, including rereading the measure list, on every read, so
            // each access also resets _measureList and the skip dictionary.
            get
            {
                try
                {
                Validate();
                return ValidationResult;
                }
                catch (BaselineException be)
                {
                    Baseline.Log.Error(EnumLogType.Output,
                        $"Error found during validation: {be}");
                    return false;
                }
            }
        }

        /// <summary>
        ///     Validates the assimilate measures function
        /// </summary>
        /// <exception cref="BaselineException">
        ///     Validation failed
        /// </exception>
        public override void Validate()
        {

            var functionLog = MethodBase.GetCurrentMethod().DeclaringType?.Name + ".log";
            var errorMsg = "Errors were found during validation of measures, see " + functionLog +
                           " for more details.";
            var errorMsgLog = "Validation of measure list finished. Errors found.";
            var infoMsgLog = "Validation of measure list finished. No errors found.";

            var errorMessages = new StringBuilder();

            // Two progress steps are consumed before ProgressSteps is set at the end, so the total
            // is only known after validation succeeds.
            ProgressUpdate?.Invoke(Progress++);

            //Check if the batch file contains the path of the variant
            if (_variantPath != null)
            {
                //Create logfile for the validation
                Baseline.Log.Info(EnumLogType.Output, "Validation of measure list started.");

                Baseline.Log.Info(EnumLogType.Output, "Reading measure list");
                // Reading stops being fatal only at the end: every line is still tried so all
                // missing measure folders get logged in one pass.
                if (ReadMeasureList(_variantPath))
                {
                    bool validationSucceeded = true;

                    // Read the measure list and check if the defined measures have actually been defined and get created the measure objects
                    foreach (var measure in _measureList)
                    {
                        measure.Validate(_seaVariant);
                        if (!measure.IsValid)
                        {
                            validationSucceeded = false;
                        }
                    }

                    ValidationResult = validationSucceeded;

                    if (!ValidationResult)
                    {
                        errorMessages.AppendFormat(errorMsg);
                        Baseline.Log.Error(EnumLogType.Output,
                            errorMsgLog);
                    }
                    else
                    {
                        Baseline.Log.Info(EnumLogType.Output,
                            infoMsgLog);
                    }
                }
                else
                {
                    errorMessages.AppendFormat(errorMsg);
                    Baseline.Log.Error(EnumLogType.Output, errorMsgLog);
                }

            }
            else
            {
                errorMessages.AppendFormat(errorMsg);
                Baseline.Log.Error(EnumLogType.Output, Localization.Baseline_Core.ErrorNoActiveVariantSupplied);
            }
            // Any collected message aborts here, so the lines after this only run with a non-null,
            // fully read _measureList.
            if (errorMessages.Length > 0)
            {
                throw new BaselineException(errorMessages.ToString());
            }

            ProgressUpdate?.Invoke(Progress++);
            // One step per measure plus 3. For example, 4 measures give 7 steps.
            ProgressSteps = _measureList.Count + 3; //2x ProgressUpdate in Execute and setting ElevationRaster as band interpretation may also be trigger
        }

        /// <summary>
        ///     Checks if executing a Baseline protocol check can be skipped.
        /// Only skipped if check has previously taken place for all measures successfully
        /// </summary>
        public bool CanProtocolCheckBeSkipped()
        {
            // With the flag off, the dictionary keeps the false values set while reading, so
            // ProtocolCheck checks every measure and the variant.
            if (!_skipProtocolCheck)
            {
                return false;
            }

            Baseline.Log.Info(EnumLogType.Output, @"Check if the previous Baseline protocol check for variant " + _variantPath +
                                                    " was successful");
            CheckScript cs = new CheckScript(CheckScriptType.ProtocolCheck, VariantDataHelper.DetermineVariantType(_variantPath), _variantPath);

            // Stored in a field because ProtocolCheck uses it to decide whether to rerun the
            // variant check.
            _canVariantProtocolCheckBeSkipped = cs.IsExecutionSuccessfull();
            if (_canVariantProtocolCheckBeSkipped)
            {
                Baseline.Log.Info(EnumLogType.Output, @"Previous Baseline protocol check for variant " + _variantPath +
                                                        " was successful");
                Baseline.Log.Info(EnumLogType.Output, @"No new Baseline protocol check necessary");
            }
            else
            {
                Baseline.Log.Info(EnumLogType.Output, @"Previous Baseline protocol check for variant " + _variantPath +
                                                        " was NOT successful");
                Baseline.Log.Info(EnumLogType.Output, @"Invoking new Baseline protocol check");
            }

            // Each measure is asked even after the variant result is known, since ProtocolCheck
            // needs every per-measure entry.
            foreach (var measure in _measureList)
            {
                _canProtocolCheckBeSkipped[measure] = measure.CanProtocolCheckBeSkipped(_skipProtocolCheck);
            }

            //Check if there are measures whose protocol checks cannot be skipped
            var measuresCanBeSkipped = true;
            foreach (var dict in _canProtocolCheckBeSkipped)
            {
                // ReSharper disable once RedundantCast
                if ((bool) dict.Value == false)
                {
                    // Only ever assigns false, so one measure that cannot be skipped makes the
                    // whole result false. An empty dictionary leaves it true.
                    measuresCanBeSkipped = dict.Value;
                }
            }
            // Non-short-circuit AND; both operands are plain bools, so the result is the same as
            // with &&.
            return _canVariantProtocolCheckBeSkipped & measuresCanBeSkipped;
        }

        /// <summary>
        ///     Performs a protocol check on a variant
        /// </summary>
        /// <returns>
        ///     boolean true = no errors, false = errors found
        /// </returns>
        public bool ProtocolCheck()
        {
            var variantProtocolCheckOk = true;

            ProgressUpdate?.Invoke(Progress++);

            //Start executing variant protocol check
            if (!_canVariantProtocolCheckBeSkipped)
            {
                Baseline.Log.Info(EnumLogType.Output, @"Start executing Baseline protocol check for variant " + _variantPath);
                variantProtocolCheckOk = GeoProcessor.CheckVariantOrMeasure(CheckScriptType.ProtocolCheck, VariantDataHelper.DetermineVariantType(_variantPath), _variantPath);
                // This extra step only happens when the variant check runs, so the number of
                // progress ticks depends on the skip outcome.
                ProgressUpdate?.Invoke(Progress++);

                if (variantProtocolCheckOk)
                {
                    Baseline.Log.Info(EnumLogType.Output, @"Finished executing Baseline protocol check for variant " + _variantPath);
                }
                else
                {
                    Baseline.Log.Info(EnumLogType.Output, @"Finished executing Baseline protocol check with errors for variant " +
                                                            _variantPath);
                }
                Baseline.Log.Info(EnumLogType.Output,
                    "See " + VariantDataHelper.LogPath(_variantPath) + "\\" + DataProtocol.Files.ProtocolCheckLogFile +
                    " for more details");
            }

            foreach (var measure in _measureList)
            {
                if (!_canProtocolCheckBeSkipped[measure])
                {
                    // &= keeps running the remaining measure checks after a failure so that all
                    // errors are reported.
                    variantProtocolCheckOk &= measure.ProtocolCheck();
                }
                ProgressUpdate?.Invoke(Progress++);
            }

            return variantProtocolCheckOk;
        }

        /// <summary>
        ///     Executes the assimilate measures function
        /// </summary>
        public override void Execute()
        {
            ProgressUpdate?.Invoke(Progress++);

            var functionStart = DateTime.Now;

            //Activate function logger
            Baseline.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name, VariantDataHelper.LogPath(_variantPath));

            Baseline.Log.Info(EnumLogType.Output, "Execution of Assimilate Measures started.");

            var memoryUsageBeginning = SystemHelper.GetMemoryProcessMb();
            Baseline.Log.Debug(EnumLogType.Output,
                $"Begin memory: {memoryUsageBeginning:#0} MB");

            //SEA used for merging all measure rasters before merging with variant raster (elevation_raster)
            List<string> rasters = new List<string>();
            // The sea check runs before any data is changed, so a land measure in the list aborts
            // the whole run without touching the variant.
            if (_seaVariant)
            {
                foreach (Measure measure in _measureList)
                {
                    if (!GdbWorkspaceHelper.VariantContainsElevationRaster(measure.Path))
                    {
                        throw new BaselineException("Measure " + measure.Name +
                                                    " is a Land measure and cannot be assimilated into sea variant " +
                                                    Path.GetFileName(_variantPath));
                    }
                    else
                    {
                        //For a SEA variant: the function Measure.Execute will run the functions for scripts SEA_MEASURE_Process and SEA_MEASURE_Process_DV.
                        //Therefore, make sure measure.TerrainPresent = FALSE since explicitly running function to add or recalculate terrain(elevation_raster) isnt needed.
                        //In cases the variant is a sea variant and the measure contains Terrain then the elevation_raster of this measure will be used during mosaik operation and therefore,
                        // due do behavior of ArcGIS mosaik function, should not be present in the Measure append_list, instead just need to set measure.TerrainPresent.
                        // This is a different design when compared to Land variant where Terrain is part of varaint append_list file and Terrain will be first assimilated in the Measure
                        // and then concat operation will take place.
                        measure.TerrainPresent = false;
                        // Only an append-list line that is exactly "elevation_raster" is detected;
                        // other spellings or surrounding text are not collected for the mosaic.
                        if (measure.AppendList.Exists(mo => mo.OriginalLineInFile == "elevation_raster"))
                        {
                            string measureRaster = GdbWorkspaceHelper.ReturnFgdbPath(measure.Path) + "\\elevation_raster";
                            rasters.Add(measureRaster);
                            Baseline.Log.Info(EnumLogType.Output, $"BaselineSea: {measure.Name} measure's elevation will be mosaicked into variant");
                        }
                    }
                }
            }

            // With several measures, all but the first are merged into a copy of the first, so the
            // variant only receives a single combined measure. With one measure the loop below
            // runs on it directly.
            if (_measureList.Count > 1)
            {
                Baseline.Log.Info(EnumLogType.Output, @"Bl6**** More than one measure, all measures will be first assimilated into the temporary variant merged_measures");
                // Must run before RemoveAt, because it copies _measureList[0].Path as the base of
                // the temporary variant.
                var temporaryVariant = CreateTemporaryVariant();
                var originalVariantPath = _measureList[0].VariantPath;

                // These are the first measure's own list objects, so AddMeasureLists below changes
                // them in place and they grow into the combined erase and append lists.
                var originalEraseList = _measureList[0].EraseList;
                var originalAppendList = _measureList[0].AppendList;

                // The first measure is dropped because its data already sits in the temporary
                // variant as the copy base.
                _measureList.RemoveAt(0);

                // First assimilate all measures in the measure list with the first measure of that list. The first measure will get the name "merged_measures".
                // Next assimilate this measure without eraselist/appendlist into the Variant, including erases and appends of the other measure in the list.
                foreach (var measure in _measureList)
                {
                    MessageUpdate?.Invoke("Assimilating " + measure.Name + " into the temporary variant merged_measures");
                    Baseline.Log.Info(EnumLogType.Output, "Assimilating " + measure.Name + " into the temporary variant merged_measures");
                    measure.VariantPath = temporaryVariant;
                    measure.OperateOnTemporaryVariant = true;
                    // Cleared for every measure here, so terrain is not recalculated inside the
                    // temporary variant on either the land or the sea path.
                    measure.TerrainPresent = false;

                    // Lists are merged before Execute. Entries are deduplicated by feature class
                    // name, so the first measure's entry wins when names collide.
                    AddMeasureLists(originalEraseList, measure.EraseList);
                    AddMeasureLists(originalAppendList, measure.AppendList);

                    measure.Execute();
                    ProgressUpdate?.Invoke(Progress++);
                }
                Baseline.Log.Info(EnumLogType.Output, @"BL6**** Measures assimilated into temporary measure: merged_measures. This will now be assimilated into the original variant: "
                                + Path.GetFileName(originalVariantPath));
                {
                    // The combined measure reads from the temporary variant but targets the
                    // original variant, carrying the union of all erase and append lists.
                    var combinedMeasure = new Measure(temporaryVariant, originalVariantPath, originalEraseList, originalAppendList);
                    _measureList = new List<Measure> { combinedMeasure };
                    // The merged lists are written to the temporary variant's files so that the
                    // combined measure's Execute works from the union rather than from the first
                    // measure's original files.
                    combinedMeasure.WriteEraseList();
                    combinedMeasure.WriteAppendList();

                    Baseline.Log.Info(EnumLogType.Output, @"Compacting FGDB merged_measures...");
                    {
                        // The result is only logged; a failed compact does not stop assimilation.
                        var result = GdbWorkspaceHelper.CompactBaselineGdb(temporaryVariant);
                        Baseline.Log.Info(EnumLogType.Output, $@"Result compact: {result}");
                        Baseline.Log.Info(EnumLogType.Output, @"End of Compacting FGDB merged_measures");
                    }
                }
            }

            foreach (var measure in _measureList)
            {
                MessageUpdate?.Invoke("Assimilating " + measure.Name + " into the Variant " + Path.GetFileName(_variantPath));
                // On the multi-measure path this list holds only the combined measure; otherwise
                // it is the single measure read from the list.
                measure.OperateOnTemporaryVariant = false;
                measure.Execute();
                ProgressUpdate?.Invoke(Progress++);
            }

            // SEA
            if (_seaVariant)
            {
                MessageUpdate?.Invoke("Baseline Sea: Mosaic rasters....");
                // rasters was filled before merging, from each measure's own geodatabase. This
                // still holds when the measures are merged first, because the paths come from the
                // original measure folders.
                if (rasters.Count > 0)
                {
                    string fGdbPath = GdbWorkspaceHelper.ReturnFgdbPath(_variantPath);

                    if (_landToSea)
                    {
                        //If measure has elevation_raster, copy raster to variant and do not mosaik
                        //temporarily land and sea elevation_raster has been merged together
                        Baseline.Log.Info(EnumLogType.Output, $"Baseline Land to Sea: NEW Mosaic Dataset....");
                        Baseline.Log.Info(EnumLogType.Output, $"Baseline Land to Sea: Copy land raster to variant....");
                        // Only rasters[0] is used here: with land-to-sea, only the first collected
                        // measure raster is copied next to the existing variant raster.
                        Baseline.GeoProcessor.CopyTable(rasters[0], fGdbPath + "\\elevation_raster_land");
                        // Semicolon-separated list in the geoprocessing multi-value form: the land
                        // copy followed by the variant's own elevation_raster.
                        string listColonSeparated = fGdbPath + "\\elevation_raster_land;" + fGdbPath + "\\elevation_raster";
                        Baseline.Log.Info(EnumLogType.Output, $"Baseline Land to Sea: Create mosaic dataset and add rasters....");
                        Baseline.GeoProcessor.CreateNewMosaicDataset(fGdbPath);
                        Baseline.GeoProcessor.AddRastersToMosaicDataset(listColonSeparated, fGdbPath + "\\elevation_mosaic");
                        Baseline.Log.Info(EnumLogType.Output, @"End of Adding rasters to MosaicDataset");
                    }
                    else
                    {
                        //Measures have elevation_raster, mosaik all elevation rasters together.
                        Baseline.Log.Info(EnumLogType.Output, $"Baseline Sea: Mosaic rasters....");
                        // Aggregate needs at least one element; the Count > 0 check above makes
                        // this safe. For example, two rasters give "a;b".
                        string listColonSeparated = rasters.Aggregate((a, b) => a + ";" + b);
                        Baseline.Log.Debug(EnumLogType.Output, $"listColonSeparated: {listColonSeparated}");
                        Baseline.GeoProcessor.MosaicIntoExistingRaster(listColonSeparated, GdbWorkspaceHelper.ReturnFgdbPath(_variantPath) + "\\elevation_raster");
                        Baseline.Log.Info(EnumLogType.Output, @"End of Mosaic rasters");
                    }
                }
                else
                {
                    Baseline.Log.Warn(EnumLogType.Output, @"None of the input measures had elevation_raster in its append_list");
                }
                // One progress tick on either sea branch, including when there are no rasters, so
                // the step count stays the same.
                ProgressUpdate?.Invoke(Progress++);
            }
            else
            {
                // Baseline
                MessageUpdate?.Invoke("Dissolving models\\section_polygons...");
                var gp = new GeoProcessor(Baseline.MapHelper);
                var riverBedZone = _variantPath + "\\" + DataProtocol.Files.BaselineGdb + "\\" + DataProtocol.RiverBedZones.FullName;
                var riverBedZoneDissolve = riverBedZone + "_dissolve";
                //DISSOLVE+APPEND
                Baseline.Log.Info(EnumLogType.Output, @"FINAL STEPS....");
                Baseline.Log.Info(EnumLogType.Output, "Start of Dissolve " + DataProtocol.RiverBedZones.DatasetName);
                // Writes to a fixed "_dissolve" name next to the source. The dataset is deleted
                // after the append, so a leftover from an aborted run may get in the way of the
                // next dissolve.
                gp.Dissolve(riverBedZone, null, riverBedZoneDissolve);

                Baseline.Log.Debug(EnumLogType.Output, "Start of Append to " + DataProtocol.BoundaryTerrain.DatasetName);
                var inputFeatureList = new List<string> { riverBedZoneDissolve };
                var appendFeatureClass = _variantPath + "\\" + DataProtocol.Files.BaselineGdb + "\\" + DataProtocol.BoundaryTerrain.FullName;
                // Records already in the boundary dataset are deleted first, so it ends up with
                // only the freshly dissolved zones rather than piling up across runs.
                Baseline.GeoProcessor.AppendRecordsToDatasetDeletingFirst(inputFeatureList, appendFeatureClass);

                Baseline.GeoProcessor.Delete(riverBedZoneDissolve);

                Baseline.Log.Debug(EnumLogType.Output, "End of Append");
                ProgressUpdate?.Invoke(Progress++);

                // BUILD TERRAIN
                var terrainFeatureDataset = _variantPath + "\\" + DataProtocol.Files.BaselineGdb + "\\" + DataProtocol.Elevationmodel.TerrainFeatureDatasetname;
                {
                    MessageUpdate?.Invoke("Building terrain...");
                    string terrain = terrainFeatureDataset + "\\" + DataProtocol.Elevationmodel.TerrainElevationmodelName;
                    Baseline.Log.Info(EnumLogType.Output, "");
                    Baseline.Log.Info(EnumLogType.Output, "Build terrain...");
                    // Runs after the boundary append so that the terrain is built with the updated
                    // boundary features.
                    gp.TerrainBuild(terrain);
                    Baseline.Log.Info(EnumLogType.Output, "End of Build terrain");
                    ProgressUpdate?.Invoke(Progress++);
                }
            }

            MessageUpdate?.Invoke("Compacting FGDB variant...");
            Baseline.Log.Info(EnumLogType.Output, "");
            Baseline.Log.Info(EnumLogType.Output, "Compacting FGDB variant...");
            // Compacts after all writes. As with the temporary variant, the result is only logged.
            bool resultCompact = GdbWorkspaceHelper.CompactBaselineGdb(_variantPath);
            Baseline.Log.Debug(EnumLogType.Output, "Result compact: " + resultCompact);

            Baseline.Log.Info(EnumLogType.Output, "End of Compacting FGDB variant");

            ProgressUpdate?.Invoke(Progress++);
            var memoryUsageEnd = SystemHelper.GetMemoryProcessMb();
            Baseline.Log.Info(EnumLogType.Output, $"Execution of Assimilate Measures finished. " +
                $"Elapsed: {(DateTime.Now - functionStart).TotalMinutes:#0.#} min. " +
                $"DMem: {memoryUsageEnd - memoryUsageBeginning:#0} MB, Mem: {memoryUsageEnd} MB");

            //Refresh map
            Baseline.MapHelper.RefreshActiveView();
        }

        /// <summary>
        ///     Creates a new variant, called merged_measures (temporary variant), in which
        ///         all measures will be assimilated into
        /// </summary>
        /// <returns>
        ///     Path of the temporary variant
        /// </returns>
        private string CreateTemporaryVariant()
        {
            // The temporary variant is placed as a sibling of the variant folder, so it shares the
            // parent directory with other variants.
            var mergedMeasureVariant = Path.Combine(Directory.GetParent(_variantPath).FullName,
                DataProtocol.Directories.MergedMeasure);

            Baseline.Log.Info(EnumLogType.Output, "The first measure: " + Path.GetFileName(_measureList[0].Path) +
                                                    " will be copied to the temporary variant merged_measures");

            //Try to delete the FGDB in the merged measure folder
            var mergedMeasureVariantFgdb = Path.Combine(mergedMeasureVariant, DataProtocol.Files.BaselineGdb);
            // If an old merged_measures geodatabase is locked and cannot be removed, a new unused
            // path is chosen rather than copying over locked data.
            if (Directory.Exists(mergedMeasureVariantFgdb) &&
                !IOHelper.CanDeleteDirectory(mergedMeasureVariantFgdb))
            {
                // If not succeeded, find another variant name to use
                mergedMeasureVariant = IOHelper.FindFollowingNonExistingPath(mergedMeasureVariant);
            }

            //Copy the first measure of the list to the path where all measures will be added to
            IOHelper.CopyDirectory(_measureList[0].Path, mergedMeasureVariant, true);

            //Copy the measure list to the new variant
            var variantMeasureFile =
                Path.Combine(DataProtocol.Directories.MetaInfoLijsten, DataProtocol.Files.MeasureList);
            var measureFile = Path.Combine(_variantPath, variantMeasureFile);
            var newVariantMeasureFile = Path.Combine(mergedMeasureVariant, variantMeasureFile);
            CopyMeasureListFile(measureFile, newVariantMeasureFile);
            return mergedMeasureVariant;
        }

        /// <summary>
        ///     Copies the Measure list file to a new instance
        /// </summary>
        /// <param name="variantMeasureFile">
        ///     Path to the measure list of the current measure
        /// </param>
        /// <param name="newVariantMeasureFile">
        ///     Path to the measure list which the measure list will be copied to
        /// </param>
        private static void CopyMeasureListFile(string variantMeasureFile, string newVariantMeasureFile)
        {
            // Copy the measureFile to the newVariant path.
            // When reading the variantMeasurefile, the first line (the measure) shouldn't be read
            var reader = File.OpenText(variantMeasureFile);
            // The streams are closed only when the loop finishes normally; an exception while
            // reading or writing leaves them open.
            var writer = File.CreateText(newVariantMeasureFile);
            var count = 0;
            string line;

            while ((line = reader.ReadLine()) != null)
            {
                var test = line.Trim();
                if (!test.StartsWith("#") && !string.IsNullOrEmpty(test.Trim()))
                {
                    if (count > 0)
                    {
                        writer.WriteLine(test);
                    }
                    count++;
                }
            }
            reader.Close();
            writer.Close();
        }

        /// <summary>
        ///     Adds measure lists together in a dictionary, doesn't add duplicates
        /// </summary>
        /// <param name="originalList">
        ///     Original list of measures
        /// </param>
        /// <param name="listToAdd">
        ///     Dictionary to add, doesn't add an item from dictionary listToAdd to originalList
        ///         when it is already in
        /// </param>
        private void AddMeasureLists(List<MeasureObject> originalList, List<MeasureObject> listToAdd)
        {
            foreach (var measureObject in listToAdd)
            {
                if (!originalList.Exists(l => l.MeasureFeatureClassName == measureObject.MeasureFeatureClassName))
                {
                    originalList.Add(measureObject);
                }
            }
        }

        /// <summary>
        ///     Reads all measures from the LijstMaatregelen.txt file and adds
        ///         them to the measureList
        /// </summary>
        /// <param name="variantFolder">
        ///     The variant folder in which the LijstMaatregelen.txt is located
        /// </param>
        /// <returns>
        ///     Boolean whether reading was succeeded or not
        /// </returns>
        private bool ReadMeasureList(string variantFolder)
        {
            var readingSuccessful = true;

            //Store current directory
            var currentDir = Directory.GetCurrentDirectory();

            //Change current working directory
            try
            {
                // Relative measure paths in the list are resolved against the variant folder
                // through Path.GetFullPath, which depends on this working-directory change. The
                // finally block restores the previous directory, including on exceptions.
                Directory.SetCurrentDirectory(variantFolder);

                //Read all measures from the active variant 
                _measureList = new List<Measure>();
                _canProtocolCheckBeSkipped = new Dictionary<Measure, bool>();

                //Make sure to only read the measures from the variant's LijstMaatregelen.txt file (not all)
                var measureFile = Path.Combine(variantFolder, DataProtocol.Directories.MetaInfoLijsten, DataProtocol.Files.MeasureList);

                if (File.Exists(measureFile))
                {
                    // Split on '\n' only, so the '\r' of CRLF line endings is removed by the trim
                    // characters.
                    var lines = Baseline.GeoProcessor.FileToString(measureFile).Split('\n').ToList();
                    foreach (var line in lines)
                    {
                        var measureLine = line.Trim(_trimChars);
                        // Full-line comments are skipped before inline comments are removed, so
                        // "#..." never reaches the path check.
                        if (string.IsNullOrEmpty(measureLine) || measureLine.StartsWith("#")) continue;
                        //Remove comments from the line beforehand
                        if (measureLine.Contains("#"))
                        {
                            // Anything after the first '#' is dropped, so a path that itself
                            // contains '#' gets cut short.
                            measureLine = measureLine.Substring(0, measureLine.IndexOf("#", StringComparison.Ordinal))
                                .TrimEnd();
                        }

                        if (Directory.Exists(Path.GetFullPath(measureLine)))
                        {
                            //Add the measure to the list
                            Measure measure = new Measure(Path.GetFullPath(measureLine), variantFolder);
                            _measureList.Add(measure);

                            //Add the measure into the canProtocolCheckBeSkipped dictionary
                            _canProtocolCheckBeSkipped.Add(measure, false);
                        }
                        else
                        {
                            Baseline.Log.Error(EnumLogType.Output,
                                string.Format(Localization.Baseline_Core.ErrorMeasureNotFound, measureLine));
                            readingSuccessful = false;
                        }
                    }
                }
                else
                {
                    Baseline.Log.Error(EnumLogType.Output,
                        string.Format(Localization.Baseline_Core.ErrorMeasureListNotFound, measureFile));
                    readingSuccessful = false;
                }
            }
            finally
            {
                //Restore current working directory
                Directory.SetCurrentDirectory(currentDir);
            }
            return readingSuccessful;
        }

        /// <summary>
        ///     Converts the members into strings in the format that can be understood
        ///         by Batchplugin.exe
        /// </summary>
        public void WriteToListFile()
        {
            // Only the skip flag is written; the variant path is passed separately to the writer.
            var listLine = new string[1];
            listLine[0] = _skipProtocolCheck.ToString();
            VariantDataHelper.WriteAssimilateMeasuresParametersFile(_variantPath, listLine);
        }

        /// <summary>
        ///     Writes whether the function was successfully completed to the log
        /// </summary>
        /// <param name="errorMessage">
        ///     Emtpy value: Function completed successfully. Valued: function ended with error message
        /// </param>
        public void WriteFinishedToLog(string errorMessage)
        {
            // Null is treated the same as empty, which means success.
            errorMessage = errorMessage ?? string.Empty;
            if (errorMessage.Equals(string.Empty))
            {
                Baseline.Log.Info(EnumLogType.Output,
                    $"Function successfully finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            }
            else
            {
                Baseline.Log.Error(EnumLogType.Output,
                    $"Function finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}; {errorMessage}");
            }
            Baseline.Log.FinishFunctionLogger();
        }
    }
}
