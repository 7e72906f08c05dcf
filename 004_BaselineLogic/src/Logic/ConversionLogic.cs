/*
 * Converts a Baseline variant into a SWAN model run. Convert turns the caller's flags into a
 * ConversionData through CreateConvertParameters and wraps it in a ConversionModel. It then checks
 * the variant with ValidateConversion and prepares the grid through ConvertToRgf, which also
 * builds a rooster geodatabase when terrain depth is chosen. Last, it awaits the model's own
 * Convert, stopping at the first stage that fails with a logged message and a false result. All
 * grid work goes through ExecuteFunctionConvertRgf, which validates and then executes a ConvertRgf
 * without a user interface. GetSwanInputInformation separately formats a text summary of parsed
 * SWAN grid settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.Raster;
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Logic.Constants;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using Baseline.Logic.Protocol;
using Baseline.Logic.PythonManager;
using Baseline.Logic.Util;
using log4net;

namespace Baseline.Logic.Logic
{
    public static class ConversionLogic
    {
        /// <summary>
        /// Checks, in order, the schematization folder, the SWAN file location, the geodatabase and
        /// the sea-with-clip case, returning at the first failure. The dataset checks instead
        /// collect every missing name, so one error message lists them all.
        /// </summary>
        public static ValidationResult ValidateConversion(ILog log, Variant variant, ConversionModel model, string swanFile)
        {
            // check schematization folder
            var schematizationDirectory = Path.Join(variant.Path, "models", "swan", model.RunId);
            // The schematization counts as present only when its deepest expected folder exists,
            // e.g. <variant>/models/swan/<RunId>/geometry/output_locations.
            if (!Directory.Exists(Path.Join(schematizationDirectory, "geometry", "output_locations")))
            {
                return new ValidationResult(ValidationResultType.Error, $"SWAN model {model.RunId} directory structure does not exists or is not complete in {variant.Name}, can't run conversion", false);
            }

            // check if swanfile is in correct folder
            var swanRunDirectory = Path.GetDirectoryName(swanFile);
            // The SWAN file must sit directly in the schematization folder. The parent directory
            // is compared as an exact, case-sensitive string, so a file in a subfolder fails, and
            // so does the same folder spelled with different casing.
            if (swanRunDirectory == null || !swanRunDirectory.Equals(schematizationDirectory))
            {
                return new ValidationResult(ValidationResultType.Error, "SWAN file is not located in the model directory " + schematizationDirectory + ", can't run conversion", false);
            }

            var missingList = new List<string>();
            // The geodatabase is disposed when the method returns, including on every early return
            // below.
            using var gdb = variant.GetGdb();
            if (gdb == null)
            {
                return new ValidationResult(ValidationResultType.Error, "Variant does not have a Baseline geodatabase, can't run conversion", false);
            }

            // A sea variant combined with a clipping feature class is rejected before any dataset
            // is looked up.
            if (variant.Surface == SurfaceType.Sea && model.HasClip)
            {
                return new ValidationResult(ValidationResultType.Error, "Sea variant with a clipping featureclass is not yet supported in this version", false);
            }

            // Each item to process must exist in the geodatabase as a feature class under its own
            // name, except the overlaten item handled in the first branch.
            foreach (var output in model.ItemsToProcess)
            {
                // The item matching the model's Overlaten name, compared case-insensitively,
                // stands for two datasets: a routes feature class and an events table, each
                // reported separately when absent.
                if (string.Compare(output, model.Overlaten, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (!gdb.Contains<FeatureClassDefinition>(ConversionTerms.OverlatenRoutes))
                    {
                        missingList.Add(ConversionTerms.OverlatenRoutes);
                    }

                    if (!gdb.Contains<TableDefinition>(ConversionTerms.OverlatenEvents))
                    {
                        missingList.Add(ConversionTerms.OverlatenEvents);
                    }
                }
                else
                {
                    // check all other options
                    if (!gdb.Contains<FeatureClassDefinition>(output))
                    {
                        missingList.Add(output);
                    }
                }
            }

            if (model.ProcessElevationTerrain)
            {
                // Terrain elevation is satisfied either by a raster dataset named elevation_raster
                // or by the terrain elevation model inside its feature dataset. It is reported
                // missing only when both are absent.
                if (!gdb.Contains<RasterDatasetDefinition>("elevation_raster") && !gdb.ContainsInDataset(DataProtocol.Elevationmodel.TerrainFeatureDatasetname, DataProtocol.Elevationmodel.TerrainElevationmodelName))
                {
                    missingList.Add("Elevation terrain (raster/elevation model)");
                }
            }

            // Example: if one item named X and the terrain are both missing, the message ends with
            // "X; Elevation terrain (raster/elevation model)".
            if (missingList.Count > 0)
            {
                return new ValidationResult(ValidationResultType.Error, "Can't run conversion, variant is missing the following datasets: " + string.Join("; ", missingList), false);
            }

            return ValidationResult.Passed;
        }

        /// <summary>
        /// Returns true only after validation, grid preparation and the model run all succeed.
        /// Exceptions from each stage are caught, logged and turned into false rather than
        /// propagated to the caller.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> Convert(ILog log, Variant variant, SwanData swanData, string modelName, string swanFilePath, bool depthRaster, bool obstacles, bool outputLocs, bool elevationInterpolation, FeatureClass? clipFeatureClass, bool useRgfFile, bool recreateRoosterGdb)
        {
            // Both branches only write a log message and the method carries on; ValidateConversion
            // repeats this folder check and is what actually stops the run.
            if (!Directory.Exists(Path.Join(variant.Path, "models", "swan", modelName, "geometry", "output_locations")))
            {
                log.Message($"{ModelType.Swan} schematization named {modelName} does not exists for variant {variant.Name}, use the Add schematization tool first", MessageType.Error);
            }
            else
            {
                log.Message($"{ModelType.Swan} schematization named {modelName} exists for variant {variant.Name}", MessageType.Information);
            }

            log.Message("Converting " + variant.Name + " to SWAN", MessageType.Information);
            log.SetLast();
            // Timing span for the whole conversion; the Stop calls on the exit paths below close
            // it.
            var convertDebug = new DebugInfo(log, "Convert to SWAN");
            // Null means the variant has no geodatabase or the SWAN file does not exist;
            // CreateConvertParameters has already logged which one.
            var conversionData = CreateConvertParameters(log, variant, modelName, swanFilePath, depthRaster, obstacles, outputLocs, elevationInterpolation, clipFeatureClass);
            if (conversionData == null)
            {
                log.Message("Failed to read input parameters, stopping conversion process", MessageType.Error);
                convertDebug.Stop();
                return false;
            }

            log.Info("Created the conversion data based on the input parameters, used for the model");
            // The model and ConvertToRgf below receive the same ConversionData, so both stages
            // work from one item selection and one depth option.
            var model = new ConversionModel(log, ModelType.Swan, variant, conversionData);

            // validate the input data
            try
            {
                log.Message("Validating " + variant.Name + " for the SWAN conversion", MessageType.Information);
                // Validation reads the model built above, so the required datasets and the RunId
                // folder both come from conversionData and modelName.
                var validation = ValidateConversion(log, variant, model, swanFilePath);
                if (!validation.Success)
                {
                    log.Message(validation.Message, MessageType.Error);
                    return false;
                }

                log.Message("Validation of variant succeeded, converting to SWAN", MessageType.Information);
            }
            catch (Exception e)
            {
                log.Message("Failed to validate model, an error occured, see log for more information", MessageType.Error);
                log.Error(e);
                convertDebug.Stop();
                return false;
            }

            // convert to .rgf
            try
            {
                var convertRgfDebug = new DebugInfo(log, "Converting to Rgf");
                log.Message("Creating/Selecting Rooster.gdb for " + variant.Name, MessageType.Information);
                // Grid preparation must finish before the model runs. A false result has already
                // been logged inside ConvertToRgf, so only the timers are stopped here.
                var result = ConvertToRgf(log, variant, swanData, conversionData, useRgfFile, recreateRoosterGdb);
                convertRgfDebug.Stop();
                if (!result)
                {
                    convertDebug.Stop();
                    return false;
                }
            }
            catch (Exception e)
            {
                log.Message("Failed to convert to Rgf, an error occured, see log for more information", MessageType.Error);
                log.Error(e);
                convertDebug.Stop();
                return false;
            }

            try
            {
                var createRgfDebug = new DebugInfo(log, "Converting to Rgf");
                log.Info("Running the conversion model");
                log.Message("Running conversion model for " + variant.Name, MessageType.Information);
                // The only awaited step; any exception from the model run lands in the catch below
                // and yields false.
                await model.Convert();
                log.Message("Succesfully executed conversion model for " + variant.Name, MessageType.Success);
                createRgfDebug.Stop();
                convertDebug.Stop();
                return true;
            }
            catch (Exception e)
            {
                log.Message("Failed to convert to swan, an error occured, see log for more information", MessageType.Error);
                log.Error(e);
                convertDebug.Stop();
                return false;
            }
        }

        /// <summary>
        /// Turns the caller's flags into a ConversionData. ReturnItems names the geodatabase
        /// datasets to process, DepthOption chooses terrain or none, and RoosterDestinationPath is
        /// the SWAN file's folder. Returns null, after logging, when the variant has no geodatabase
        /// or the SWAN file does not exist.
        /// </summary>
        public static ConversionData CreateConvertParameters(ILog log, Variant variant, string modelName, string swanFilePath, bool depthRaster, bool obstacles, bool outputLocs, bool elevationInterpolation, FeatureClass? clipFeatureClass)
        {
            using var gdb = variant.GetGdb();
            if (gdb == null)
            {
                log.Message("Could not find geodatabase, failed to convert", MessageType.Error);
                return null;
            }

            if (!File.Exists(swanFilePath))
            {
                log.Message("Swan file does not exists, failed to convert", MessageType.Error);
                return null;
            }

            // clipFeatureClass may still be null here, since the ! operator does not change the
            // value passed on. The destination falls back to an empty string when the SWAN path
            // has no directory part.
            var conversionData = new ConversionData(modelName, clipFeatureClass!)
            {
                RoosterDestinationPath = Path.GetDirectoryName(swanFilePath) ?? string.Empty,
                SwanFilePath = swanFilePath
            };

            // Add always needed value to selection.
            conversionData.ReturnItems.Add(DataProtocol.RiverBedZones.DatasetName, true);
            // Obstacles add both elevated lines and river centre lines without checking the
            // geodatabase, so ValidateConversion reports them if they are absent.
            if (obstacles)
            {
                // Add always needed values to selection.
                conversionData.ReturnItems.Add("elevated_lines", true);
                conversionData.ReturnItems.Add(DataProtocol.RiverCenterLines.DatasetName, true);
            }

            // Flow-blocking polygons and lines are added only when the geodatabase already holds
            // them. A missing layer therefore narrows the selection instead of failing validation.
            if (depthRaster)
            {
                // add depth items
                if (gdb.ContainsFeatureClass(DataProtocol.FlowblockingPolygons.DatasetName, true))
                {
                    conversionData.ReturnItems.Add(DataProtocol.FlowblockingPolygons.DatasetName, true);
                }

                if (gdb.ContainsFeatureClass(DataProtocol.FlowblockingLines.DatasetName, true))
                {
                    conversionData.ReturnItems.Add(DataProtocol.FlowblockingLines.DatasetName, true);
                }
            }

            if (outputLocs)
            {
                // Add always needed values to selection.
                conversionData.ReturnItems.Add(DataProtocol.OutputLocationsPoints.DatasetName, true);
            }

            if (depthRaster)
            {
                // The terrain option is the elevation model name joined with the terrain suffix.
                // ConvertToRgf compares against this same concatenation to decide whether a
                // rooster geodatabase is needed.
                conversionData.DepthOption = DataProtocol.Elevationmodel.TerrainElevationmodelName + DataProtocol.Elevationmodel.Terrain;
            }
            else
            {
                conversionData.DepthOption = DataProtocol.Elevationmodel.None;
            }

            conversionData.ElevationInterpolation = elevationInterpolation;
            return conversionData;
        }

        /// <summary>
        /// First brings the SWAN grid to rgf form when needed. Then, only when terrain depth was
        /// chosen, creates or reuses the rooster geodatabase beside the SWAN file. Every result
        /// except Failed counts as success.
        /// </summary>
        public static bool ConvertToRgf(ILog log, Variant variant, SwanData swanData, ConversionData data, bool useRgfFile, bool recreateRoosterGdb)
        {
            if (variant.Surface == SurfaceType.Sea)
            {
                // For sea variants this only logs the spherical grid requirement; nothing in this
                // method checks the grid for it.
                log.Info("Sea variant chosen. A Spherical GRID is required!");
            }

            var result = ConvertGrdToRgf(log, useRgfFile, variant, swanData, data.SwanFilePath);

            // Created and NotRequired both continue to the rooster step; only Failed stops the
            // method.
            if (result == RoosterResult.Failed)
            {
                log.Message("Function cancelled, could not convert to Rooster", MessageType.Error);
                return false;
            }

            // now we own a Rooster.grd, convert to Rooster.gdb all necessary .grd/.rst files
            if (data.DepthOption.Equals(DataProtocol.Elevationmodel.TerrainElevationmodelName + DataProtocol.Elevationmodel.Terrain))
            {
                // The rooster geodatabase is placed in the SWAN file's folder, under the template
                // name taken from local settings.
                var roosterFullPath = Path.Combine(data.RoosterDestinationPath, LocalSettings.Instance.BaswaqRgfTemplateGdb);
                // With recreateRoosterGdb set, the geodatabase is rebuilt even when its folder
                // already exists.
                var createRooster = CreateRooster(log, recreateRoosterGdb, variant, roosterFullPath, data.SwanFilePath);

                switch (createRooster)
                {
                    case RoosterResult.Created:
                        log.Info("A new rooster geodatabase was created");
                        break;
                    case RoosterResult.AlreadyExists:
                        log.Info("Conversion SWAN will use existing rooster geodatabase");
                        break;
                    case RoosterResult.NotRequired:
                        log.Info("Rooster.gdb is not required");
                        break;
                    case RoosterResult.Failed:
                        log.Message("Failed to create Rooster.gdb", MessageType.Error);
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Will check if convert is needed and will start conversion
        /// </summary>
        /// <param name="useRgfFile"></param>
        /// <param name="variant"></param>
        /// <param name="swanData"></param>
        /// <param name="swanFile"></param>
        /// <returns></returns>
        public static RoosterResult ConvertGrdToRgf(ILog log, bool useRgfFile, Variant variant, SwanData swanData, string swanFile)
        {
            // The parsed grid settings are logged before the decision below, so the log shows
            // which values chose the outcome.
            log.Info("SWAN input file: " + swanFile);
            log.Info("SWAN gridtype: " + swanData.GridType);
            log.Info("SWAN gridtype description: " + swanData.GridTypeDescription);
            log.Info("SWAN gridtype extension: " + swanData.GridTypeExtension);
            log.Info("SWAN grid file: " + swanData.GridFilenameGrd);

            // Rectilinear grids skip conversion. So do grids already in rgf form, with the
            // extension compared case-insensitively, so "RGF" also matches. Both cases return
            // NotRequired without calling ConvertRgf.
            if (swanData.GridType == "SwanGridTypeRectilinear")
            {
                log.Info("GridType = Rectilinear, ConversionRGF not required at this point.");
                return RoosterResult.NotRequired;
            }

            // only execute when the grid is not already an rgf grid.
            if (swanData.GridTypeExtension.Equals("rgf", StringComparison.InvariantCultureIgnoreCase))
            {
                log.Info("GridTypeExtension = rgf, ConversionRGF not required at this point.");
                return RoosterResult.NotRequired;
            }

            log.Info("ConversionRGF called from within ConversionSwan (ConvertGrdToRgf)");
            // onlyroosmnl is passed as false. The extra grd_to_rgf argument is what sets this call
            // apart from the one in CreateRooster, which passes the same settings without it.
            var checkBoxListControlItems = new Dictionary<string, bool>
                                           {
                                               { "onlyroosmnl", false }
                                           };
            return ExecuteFunctionConvertRgf(log, variant, swanFile, checkBoxListControlItems, "grd_to_rgf");
        }

        /// <summary>
        /// Returns AlreadyExists without any work when the rooster folder exists and recreation is
        /// not requested. Otherwise runs ConvertRgf without the grd_to_rgf argument and returns
        /// Created or Failed.
        /// </summary>
        public static RoosterResult CreateRooster(ILog log, bool recreateRoosterGdb, Variant variant, string roosterFullPath, string swanFile)
        {
            if (Directory.Exists(roosterFullPath) && !recreateRoosterGdb)
            {
                log.Info("Rooster.gdb already exits and will not be recreated");
                return RoosterResult.AlreadyExists;
            }

            log.Info("ConversionRGF called from within ConversionSwan (CreateNewRooster)");
            var checkBoxListControlItems = new Dictionary<string, bool>
                                           {
                                               { "onlyroosmnl", false }
                                           };
            return ExecuteFunctionConvertRgf(log, variant, swanFile, checkBoxListControlItems);
        }

        /// <summary>
        /// Validate must pass before Execute is called; a failure in either returns Failed. Success
        /// returns Created, also when called for the grid step.
        /// </summary>
        private static RoosterResult ExecuteFunctionConvertRgf(ILog log, Variant variant, string rgfFilePath, Dictionary<string, bool> checkBoxListControlItems, string? convertGrdToRgf = null)
        {
            // setup and run convert without ui
            ConvertRgf rgf = new ConvertRgf(log, variant, rgfFilePath, checkBoxListControlItems, null, convertGrdToRgf);
            ValidationResult validationResult = rgf.Validate();
            if (!validationResult.Success)
            {
                log.Message(validationResult.Message, MessageType.Error);
                return RoosterResult.Failed;
            }

            var result = rgf.Execute();
            if (!result)
            {
                log.Message("Failed to run conversion to Rgf, Rooster.gdb not created", MessageType.Error);
                return RoosterResult.Failed;
            }

            log.Info("ConversionRgf successfully finished");
            return RoosterResult.Created;
        }

        /// <summary>
        /// Returns the first message that applies: no data, a stored failure message, or an invalid
        /// file. The validity check leaves the rgf filename out. Otherwise it builds a multi-line
        /// grid summary.
        /// </summary>
        public static string GetSwanInputInformation(SwanData swanData)
        {
            if (swanData == null)
            {
                return "No valid SWAN file selected";
            }

            if (!string.IsNullOrEmpty(swanData.FailedMessage))
            {
                return swanData.FailedMessage;
            }

            if (!swanData.IsValidIgnoreRgfFilename())
            {
                return "Invalid SWAN inputfile";
            }

            const string resume = "Resume:";
            var gridtypes = "Grid type: " + swanData.GridTypeDescription;
            var gridsizes = "Gridsize (m, n): " + swanData.GridsizeMnDescription;
            // Optional parts become empty strings when their description is empty, but the join
            // below still emits their newline. For example, a grid without a grid file gets a
            // blank line right after the grid size line.
            var gridfiles = swanData.GridFilenameDescription.Equals(string.Empty) ? string.Empty : "Gridfile: " + swanData.GridFilenameDescription;
            var originmn = swanData.OriginDescription.Equals(string.Empty) ? string.Empty : "Origin: " + swanData.OriginDescription;
            var gridangle = swanData.GridangleDescription.Equals(string.Empty) ? string.Empty : "Gridangle:  " + swanData.GridangleDescription;
            var deltamn = swanData.DeltaMnDescription.Equals(string.Empty) ? string.Empty : "Delta_m, delta_n: " + swanData.DeltaMnDescription;

            var info = $"{resume}\n{gridtypes}\n{gridsizes}\n{gridfiles}\n{originmn}\n{gridangle}\n{deltamn}";
            return info;
        }
    }
}
