/*
 * Runs batch lists for several variants. Every variant's list is validated before any batch runs.
 * Validation checks for tools without parameters, required parameters of the NetCDF and DFlow
 * conversion tools, whether the initial water level terrain will be available, and whether the
 * DFlow inputs match the NetCDF outputs. Each variant then runs under its own "Batch" log in that
 * variant. A failed variant is logged and the loop moves on to the next one. The overall result is
 * false if any variant failed.
 */
using ArcGIS.Desktop.Internal.Framework.Controls;
using ArcGIS.Desktop.Internal.Mapping;
using Baseline.Logic.Data;
using Baseline.Logic.Data.Batch;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Util;
using log4net;

using System.Threading.Tasks;

namespace Baseline.Logic.Logic.BatchLogic
{
    /// <summary>
    /// Logic for the batch funtions
    /// </summary>
    public static class BatchLogic
    {
        /// <summary>
        /// Run a batch
        /// </summary>
        /// <param name="variants"></param>
        public static async Task<bool> RunBatchesAsync(List<string> variants)
        {
            // One invalid list blocks the whole run, and only the first failing message is shown.
            var validRes = ValidateBatch(variants, out var batches);
            if (!validRes.Success)
            {
                LogLogic.Instance.Message(validRes.Message, MessageType.Warning);
                return false;
            }

            LogLogic.Instance.Message($"Validation of batch succeeded", MessageType.Data);

            // This flag lets the loop continue past failed variants while still reporting failure
            // once all of them are done.
            bool encounteredErrors = false;
            foreach (Batch batch in batches)
            {
                var log = LogLogic.CreateInVariant(batch.BatchVariant.Path, "Batch");
                // The timer is created before the run and stopped after it, whether the run
                // succeeded or failed.
                var batchDebug = new DebugInfo(log, $"Batching variant {batch.BatchVariant.Name}");
                log.Message($"Batching {batch.BatchVariant.Name}", MessageType.Value);
                if (!(await batch.RunBatchAsync(log)))
                {
                    log.Message($"Batch of {batch.BatchVariant.Name} failed, skipping batch for this variant", MessageType.Warning);
                    encounteredErrors = true;
                }
                else
                {
                    log.Message($"Batch of {batch.BatchVariant.Name} succeeded", MessageType.Data);
                }

                batchDebug.Stop();
            }

            if (encounteredErrors)
            {
                LogLogic.Instance.Message("Batch finished with errors, check log for details", MessageType.Warning);
                return false;
            }

            LogLogic.Instance.Message("Batch finished", MessageType.Data);

            return true;
        }

        /// <summary>
        /// Creates a batch for each variant and validates its batch list
        /// </summary>
        /// <param name="variants"></param>
        /// <param name="batches"></param>
        /// <returns></returns>
        public static ValidationResult ValidateBatch(List<string> variants, out List<Batch> batches)
        {
            // Batches are built in the same order as variants. On the first failure that result is
            // returned, and batches then holds only the variants that passed before it.
            batches = new List<Batch>();
            foreach (var variant in variants)
            {
                var batch = new Batch(variant);
                var result = ValidateBatchList(batch.BatchVariant, batch.GetBatch());
                if (!result.Success)
                {
                    return result;
                }

                batches.Add(batch);
            }

            return ValidationResult.Passed;
        }

        /// <summary>
        /// Validates the <paramref name="list"/>
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private static ValidationResult ValidateBatchList(Variant variant, BatchList list)
        {
            var emptyParams = new List<string>();
            // Collects the names of all tools whose parameter list is null or empty, so a single
            // message can name every unconfigured tool.
            emptyParams.AddRange(list.Batch.Cast<BatchTool>().Where(tool => tool.Parameters.IsNullOrEmpty()).Select(tool => tool.Tool));
            if (!emptyParams.IsNullOrEmpty())
            {
                return new ValidationResult(false, "The following functions need to be configered first: " + string.Join(", ", emptyParams), false);
            }

            var variantPath = variant.Path;
            // Find returns the first matching tool, or null when the list has none. The Python
            // tool names are looked up through PythonTools, so they match the names RunToolAsync
            // compares against.
            var assimilateMeasureTool = list.Batch.Find(x => x.Tool == "assimilate_measures");
            var initialWaterTool = list.Batch.Find(x => x.Tool == PythonTools.PythonTools.Instance.Get(Constants.Python.PythonModule.Advanced, "initialwaterlevel").Tool);
            var netCDFTool = list.Batch.Find(x => x.Tool == PythonTools.PythonTools.Instance.Get(Constants.Python.PythonModule.Bas2FM, "bas2fm2").Tool);
            var dflowTool = list.Batch.Find(x => x.Tool == PythonTools.PythonTools.Instance.Get(Constants.Python.PythonModule.Bas2FM, "bas2fm").Tool);

            // Each conversion tool's own parameters are checked before the checks that combine
            // tools.
            if (netCDFTool != null)
            {
                var netCDFValidation = ValidateNetCDFParameters(netCDFTool, variant.Path);
                if (!netCDFValidation.Success)
                {
                    return netCDFValidation;
                }
            }
            if (dflowTool != null)
            {
                var dFlowValidation = ValidateDFlowParameters(dflowTool, variant.Path);
                if (!dFlowValidation.Success)
                {
                    return dFlowValidation;
                }
            }

            // Checking with assimilate tool
            if (dflowTool != null)
            {
                // Mesh transfer needs initial water level
                if (dflowTool.Parameters.ElementAtOrDefault(23)?.ToLower() == "true" && initialWaterTool == null) // Is TemplateGdbIni
                {
                    // Any assimilate_measures tool in the list fails this check, wherever it
                    // appears. Without one, the variant's geodatabase must already contain
                    // initial_water_level_terrain in the "models" dataset. A variant with no
                    // geodatabase passes this check.
                    using (var gdb = variant.GetGdb())
                    {
                        if (assimilateMeasureTool != null)
                        {
                            return new ValidationResult(ValidationResultType.Error, variantPath + ": Option 'Convert initial water level' is checked in the 'Conversion to DFlow FM' parameters, but function is run after the 'Assimulate measures' function, the option/tool 'Create initial water level' needs to be checked to update the 'initial_water_level_terrain'");
                        }
                        else if (gdb != null && !gdb.ContainsInDataset("models", "initial_water_level_terrain"))
                        {
                            return new ValidationResult(ValidationResultType.Error, variantPath + ": Option 'Convert initial water level' is checked in the 'Conversion to DFlow FM' parameters, but the variant does not contain the 'initial_water_level_terrain' terrain. Check the 'Create initial water level' function to create this dataset");
                        }
                    }
                }
            }

            // For example, NetCDF parameters [0]="D:\in\grid.nc" and [2]="D:\out" give the
            // expected "D:\out\grid.gdb". DFlow parameter [2] must match that path, and DFlow
            // parameter [3] must match NetCDF parameter [0].
            if (dflowTool != null && netCDFTool != null)
            {
                // Dflow from NetCDF, gdb out can be found is output gdb 2
                var outputGdb2 = System.IO.Path.Join(netCDFTool.Parameters[2], System.IO.Path.GetFileNameWithoutExtension(netCDFTool.Parameters[0]) + ".gdb");
                if (!IOHelper.ComparePaths(dflowTool.Parameters[2], outputGdb2))
                {
                    return new ValidationResult(ValidationResultType.Error, variantPath + ": Path to 'NetCDF GDB' in Dflow to Bas2Fm params should be equal to te expected geodatabase result from 'convert netcdf to bas2fm'");
                }

                // Dflow from NetCDF, nc in should be equal
                if (!IOHelper.ComparePaths(dflowTool.Parameters[3], netCDFTool.Parameters[0]))
                {
                    return new ValidationResult(ValidationResultType.Error, variantPath + ": Path to 'grid netCDF' in Dflow to Bas2Fm params should coincide with the value from 'convert netcdf to bas2fm'");
                }
            }

            return ValidationResult.Passed;
        }


        private static ValidationResult ValidateNetCDFParameters(BatchTool tool, string variantPath)
        {
            // At least three parameters are required, because the combined check reads indexes 0
            // and 2.
            if (tool.Parameters.Count < 3)
            {
                return new ValidationResult(false, $"{variantPath}, {tool.Tool}: Not all parameters have a valid value");
            }

            // Fails if any parameter is an empty string, not only the first three.
            if (tool.Parameters.Find(item => item == string.Empty) != null)
            {
                return new ValidationResult(false, $"{variantPath}, {tool.Tool}: Not all required parameters have a valid value");
            }

            return ValidationResult.Passed;
        }

        private static ValidationResult ValidateDFlowParameters(BatchTool tool, string variantPath)
        {
            // Only the first three parameters and the ninth must be non-empty. The list needs at
            // least nine entries, because GetRange(0, 3) and index 8 are both read.
            if (tool.Parameters.GetRange(0, 3).Find(item => item == string.Empty) != null || tool.Parameters[8] == string.Empty)
            {
                return new ValidationResult(false, $"{variantPath}, {tool.Tool}: Not all required parameters have a valid value");
            }

            return ValidationResult.Passed;
        }
    }
}
