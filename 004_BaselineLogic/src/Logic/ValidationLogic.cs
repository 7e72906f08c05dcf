/*
 * Checks variant and measure directories before Baseline works on them, and runs the protocol and
 * content checks as Python processes. ValidateDirectory and ValidateMeasure test in a fixed order
 * and return the first failure. Hard errors come before warnings, so a warning means every error
 * check passed. The protocol check writes its outcome back into the directory's metainfo, which
 * RequiresProtocolCheck later reads. ExecuteContentCheckAsync refuses to run unless the caller
 * reports that the protocol check succeeded, so the two checks are meant to run in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Core;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Internal.Framework.Controls;
using ArcGIS.Desktop.Mapping;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Properties;
using Baseline.Logic.Protocol;
using Baseline.Logic.PythonManager;
using log4net;

namespace Baseline.Logic.Logic
{
    public static class ValidationLogic
    {
        /// <summary>
        /// Execute an asynchronous protocol check when it is forced or required by the metadata
        /// </summary>
        /// <param name="log">Logger</param>
        /// <param name="inputDirectoryPath">A string containing the input directory</param>
        /// <param name="forceCheck">Whether the check is executed even if it is not required</param>
        /// <param name="isActiveLog">Whether this is the result of an active log</param>
        /// <returns>Result of the operation as <see cref="ValidationResult"/></returns>
        public static async Task<ValidationResult> ExecuteProtocolIfRequired(ILog log, string inputDirectoryPath, bool forceCheck, bool isActiveLog = false)
        {
            // When forceCheck is false and the metainfo says no new check is needed, nothing runs
            // and Skip is returned.
            if (forceCheck || MetainfoHelper.RequiresProtocolCheck(inputDirectoryPath))
            {
                log.Message($"Executing protocol check for {inputDirectoryPath}", MessageType.Information);
                return await ExecuteProtocolCheckAsync(inputDirectoryPath, isActiveLog);
            }

            return ValidationResult.Skip;
        }

        /// <summary>
        /// Execute asynchronous protocol check
        /// </summary>
        /// <param name="inputDirectory">A string containing the input directory</param>
        /// <param name="isActiveLog">Whether this is the result of an active log</param>
        /// <returns>Result of the operation as <see cref="ValidationResult"/></returns>
        public static async Task<ValidationResult> ExecuteProtocolCheckAsync(string inputDirectory, bool isActiveLog)
        {
            if (string.IsNullOrEmpty(inputDirectory))
            {
                return new ValidationResult(ValidationResultType.Error, "The inputDirectory is empty");
            }

            // The log file is created under the directory's own log path, so each run's errors can
            // be found there; the returned messages point to it.
            var log = LogLogic.Create(VariantDataHelper.GetLogPath(inputDirectory), "ProtocolCheck", false);

            if(isActiveLog)
            {
                log.SetLast();
            }
            string inputName = VariantDataHelper.GetVariantName(inputDirectory);
            log.Start("protocolcheck", inputDirectory);

            VariantType type = VariantDataHelper.DetermineVariantType(inputDirectory);

            // The second argument is the text of a bool ("True" or "False") that tells the script
            // whether the directory is a measure.
            PythonProcessResult result = await PythonManager.PythonManager.RunAsync(log, "protocolcheck", new[] { inputDirectory, (type == VariantType.Measure).ToString() });

            // A missing result counts as a failure just like a failed one.
            bool success = result != null && !result.IsFailed;

            // The status is stored for both success and failure, so a failed run still updates the
            // metainfo that RequiresProtocolCheck reads.
            MetainfoHelper.RefreshProtocolSatus(inputDirectory, success);

            if (!success)
            {
                return new ValidationResult(ValidationResultType.Error, $"Protocol check failed for {inputName}, see {log.GetPath()} for the errors");
            }
            log.Info("ProtocolCheck succeeded");
            return new ValidationResult(ValidationResultType.Success, "Protocol check succeeded for " + inputName);
        }

        /// <summary>
        /// Execute asynchronous content check
        /// </summary>
        /// <param name="inputDirectory">A string containing the input directory</param>
        /// <param name="protocolSucceeded">Whether the protocol check succeeded</param>
        /// <param name="isActiveLog">Whether this is the result of an active log</param>
        /// <returns>Result of the operation as <see cref="ValidationResult"/></returns>
        public static async Task<ValidationResult> ExecuteContentCheckAsync(string inputDirectory, bool protocolSucceeded, bool isActiveLog)
        {
            if (string.IsNullOrEmpty(inputDirectory))
            {
                return new ValidationResult(ValidationResultType.Error, "The inputDirectory is empty");
            }

            // The log is created and started before the protocol gate, so a log exists even when
            // the check is refused.
            var log = LogLogic.Create(VariantDataHelper.GetLogPath(inputDirectory), "ContentCheck", false);
            log.Start("contentcheck", inputDirectory);

            if (isActiveLog)
            {
                log.SetLast();
            }

            // The content check depends on the protocol check; its result is passed in instead of
            // being read from metainfo.
            if (!protocolSucceeded)
            {
                return new ValidationResult(ValidationResultType.Error, "Content check failed, protocol check must succeed before the content check");
            }

            PythonProcessResult result = await PythonManager.PythonManager.RunAsync(log, "contentcheck", new[] { inputDirectory }); 

            if (result == null || result.IsFailed)
            {
                return new ValidationResult(ValidationResultType.Error, $"Content check failed for {inputDirectory}, see {log.GetPath()} for the errors");
            }

            return new ValidationResult(ValidationResultType.Success, "Content check succeeded for " + inputDirectory);
        }

        /// <summary>
        /// Runs only on the map view and project state: an active map is needed and pending edits
        /// must be saved first.
        /// </summary>
        public static ValidationResult ValidateEnvironment()
        {
            if (MapView.Active == null)
            {
                return new ValidationResult(false, "Failed to find the active map. Make sure the map is active and try again");
            }

            if (Project.Current.HasEdits)
            {
                return new ValidationResult(false, "There are pending edits, save the edits and try again");
            }

            return ValidationResult.Passed;
        }

        /// <summary>
        /// Checks run in order and the first failure is returned, so the message names a single
        /// problem.
        /// </summary>
        public static ValidationResult ValidateDirectory(string directoryPath, VariantType? requiredType = null)
        {
            if(directoryPath == null)
            {
                return new ValidationResult(ValidationResultType.Error, "No path selected");
            }

            var filename = Path.GetFileName(directoryPath);

            if (!Directory.Exists(directoryPath))
            {
                return new ValidationResult(ValidationResultType.Error,
                    "Could not find directory " + filename + " at " + directoryPath);
            }

            // Any space anywhere in the full path is rejected, not just in the last folder name.
            if (directoryPath.Contains(' '))
            {
                return new ValidationResult(ValidationResultType.Error,
                    "Directory " + filename + " contains non allowed characters (spaces)");
            }

            // Checked before the general .gdb test so that a path ending in the Baseline
            // geodatabase gets its more helpful message.
            if (directoryPath.EndsWith(DataProtocol.Files.BaselineGdb))
            {
                return new ValidationResult(ValidationResultType.Error,
                    "Select the directory of the variant/measure, not the Baseline geodatabase");
            }

            if (directoryPath.Contains(".gdb"))
            {
                return new ValidationResult(ValidationResultType.Error, filename + " contains a .gdb extension, this is not allowed");
            }

            // Only subdirectories count, so a folder holding just files is reported as empty.
            if (!Directory.GetDirectories(directoryPath).ToList().Any())
            {
                return new ValidationResult(ValidationResultType.Error, "Directory " + filename + " is empty");
            }

            if (!VariantDataHelper.ExistsBaselineGdb(directoryPath))
            {
                return new ValidationResult(ValidationResultType.Error,
                    "Directory " + filename + " does not contain a Baseline geodatabase");
            }

            // The type check runs only when requiredType is given; VariantType.Any means the type
            // could not be determined and is always an error here.
            if (requiredType.HasValue)
            {
                var type = VariantDataHelper.DetermineVariantType(directoryPath);
                if (type != VariantType.Any)
                {
                    if (type != requiredType)
                    {
                        return new ValidationResult(ValidationResultType.Error,
                            $"Directory {filename} is not of type {requiredType}");
                    }
                }
                else
                {
                    return new ValidationResult(ValidationResultType.Error,
                        "Could to determine if directory " + filename + " is a variant or measure");
                }
            }

            // Reached only when every error check passed, so this warning never hides an error.
            if (MetainfoHelper.RequiresProtocolCheck(directoryPath))
            {
                return new ValidationResult(ValidationResultType.Warning, "Directory " + filename + " requires a new protocol check");
            }

            return ValidationResult.Passed;
        }


        /// <summary>
        /// Validates a measure and returns a result
        /// </summary>
        /// <param name="log">logger that logs the progress and results</param>
        /// <param name="measure">is the measure that needs to be validated</param>
        /// <param name="tempResult">Flag to check for a temporary result</param>
        /// <returns>a validation result</returns>
        public static ValidationResult ValidateMeasure(ILog log, Measure measure, bool tempResult = false)
        {
            log.Info($"Start validating {measure.Name}");
            if (!Directory.Exists(measure.Path))
            {
                return MarkAsNotValid(log, measure, $"Measure {measure.Name} does not exists at {measure.Path}");
            }
            if (measure.Path.Contains(" "))
            {
                return MarkAsNotValid(log, measure, $"Measure {measure.Name} is invalid, path contains spaces");
            }
            if (measure.Variant == null)
            {
                return MarkAsNotValid(log, measure, Messages.ErrorActiveVariantNotSpecified);
            }
            // Both directions are checked: the measure must be a measure, and its parent must be a
            // plain variant and not another measure.
            if (VariantDataHelper.DetermineVariantType(measure.Path) != VariantType.Measure)
            {
                return MarkAsNotValid(log, measure, string.Format(Messages.ErrorMeasureIsVariant, measure.Name));
            }
            if (VariantDataHelper.DetermineVariantType(measure.Variant.Path) != VariantType.Variant)
            {
                return MarkAsNotValid(log, measure, Messages.ErrorActiveVariantIsMeasure);
            }

            // Both geodatabases are opened before either is null-checked, and the using
            // declarations dispose them when the method returns.
            using var measureGdb = measure.GetGdb();
            using var variantGdb = measure.Variant.GetGdb();

            if (variantGdb == null)
            {
                return MarkAsNotValid(log, measure,
                    string.Format(Messages.ErrorOpenVariantGdb, Messages.Variant, measure.Variant.Path));
            }

            if (measureGdb == null)
            {
                return MarkAsNotValid(log, measure,
                    string.Format(Messages.ErrorOpenVariantGdb, Messages.Measure, measure.Path));
            }
            if (measure.EraseList == null)
            {
                return MarkAsNotValid(log, measure, Messages.ErrorEraseListNotFound);
            }

            if (measure.AppendList == null)
            {
                return MarkAsNotValid(log, measure, Messages.ErrorAppendListNotFound);
            }

            // Either list may be empty, but not both, since the measure would then change nothing.
            if (measure.AppendList.Count == 0 && measure.EraseList.Count == 0)
            {
                return MarkAsNotValid(log, measure, $"Erase and append list of measure {measure.Name} are both empty");
            }

            measure.IsValid = true;

            // A missing measure boundary is only a warning, and it comes before the protocol-check
            // warning, so at most one of the two is reported.
            if (!measureGdb.Contains<FeatureClassDefinition>(DataProtocol.MeasureBoundary.DatasetName))
            {
                return new ValidationResult(ValidationResultType.Warning, DataProtocol.MeasureBoundary.DatasetName + " does not exist in measure " + measure.Name);
            }

            // With tempResult set, the protocol status is ignored, so a measure that passes the
            // other checks returns Passed.
            if (!tempResult)
            {
                if (MetainfoHelper.RequiresProtocolCheck(measure.Path))
                {
                    return new ValidationResult(ValidationResultType.Warning,
                        "The measure " + measure.Name + " requires a new protocol check");
                }
            }

            return ValidationResult.Passed;
        }

        /// <summary>
        /// Returns the feature class names from the list that the geodatabase lacks, in list order;
        /// a name listed twice is reported twice.
        /// </summary>
        public static List<string> GetMissingFeatureclassesFromList(Geodatabase measureGdb, List<MeasureAction> list)
        {
            var missingFeatureclasses = new List<string>();
            foreach (var measureAction in list)
            {
                if (!measureGdb.ContainsFeatureClass(measureAction.MeasureFeatureClassName))
                {
                    missingFeatureclasses.Add(measureAction.MeasureFeatureClassName);
                }
            }

            return missingFeatureclasses;
        }

        /// <summary>
        /// Logs the message, marks the directory invalid and returns an error with the same text.
        /// </summary>
        private static ValidationResult MarkAsNotValid(ILog log, BaselineDirectory directory, string message)
        {
            log.Error(message);
            directory.IsValid = false;
            return new ValidationResult(ValidationResultType.Error, message);
        }

        /// <summary>
        /// Stops at the first measure whose result is not successful and returns it; later measures
        /// are not checked.
        /// </summary>
        public static ValidationResult ValidateMeasures(ILog log, List<Measure> measureList)
        {
            if (measureList == null || measureList.Count == 0)
            {
                log.Warn("No measures to validate");
                return new ValidationResult(ValidationResultType.Warning, "No measures to validate");
            }

            log.Info($"Validating {measureList.Count} measures");

            foreach (var variant in measureList)
            {
                var result = ValidateMeasure(log, variant);
                if (!result.Success)
                {
                    return result;
                }
            }

            log.Info("All measures are valid.");
            return ValidationResult.Passed;
        }
    }
}
