/*
 * Adds a schematization to an existing variant from a UI result list holding three strings: model
 * type, variant directory and schematization name. It starts a function logger under the variant's
 * log path, checks the inputs, confirms the directory is a variant, then has VariantDataHelper
 * create the schematization and closes the logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>
    /// Function to add a schematization to a variant
    /// </summary>
    public class FunctionAddSchematization
    {
        /// <summary>
        /// Add a new schematization to a variant
        /// </summary>
        /// <param name="uiResult">The UI settings containing following info: model type, variant path, schematization name</param>
        public void Execute(object uiResult)
        {
            if (uiResult == null) return;

            var baselineSystem = BaselineSystem.GetInstance();
            var settings = baselineSystem.Settings;

            // The cast throws if uiResult is not a List<string>, and the list needs at least three
            // entries, read by index 0 to 2.
            var uiResultList = (List<string>)uiResult;

            // Parsing ignores case, and a name that matches no ModelType member throws before any
            // logging starts.
            var modelType = (ModelType)Enum.Parse(typeof(ModelType), uiResultList[0], true);
            var variantDir = uiResultList[1];
            var newSchematizationName = uiResultList[2];

            var functionName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name;
            // The log path is built from variantDir before the empty check below, so the logger
            // may already be active when validation throws.
            var logPath = baselineSystem.Log.ActivateFunctionLogger(functionName, VariantDataHelper.LogPath(variantDir));
            baselineSystem.Log.Info(EnumLogType.Detail, $@"Function logging now continues at this path: {logPath}");
            baselineSystem.Log.Info(EnumLogType.Function, $@"Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");

            if (string.IsNullOrEmpty(variantDir)) throw new BaselineException(Baseline_Core.ErrorVariantDirNotSpecified);
            if (String.IsNullOrEmpty(newSchematizationName)) throw new BaselineException(Baseline_Core.ErrorGridNameNotSpecified);

            var checkState = VariantDataHelper.CheckStateVariantDir(variantDir);
            // Only directories recognised as a variant may take a schematization.
            if (checkState != VariantDirState.Exists)
                throw new BaselineException(string.Format(Baseline_Core.ErrorDirIsNotVariant, variantDir));

            VariantDataHelper.CreateSchematization(new DirectoryInfo(variantDir), newSchematizationName, modelType);
            baselineSystem.Log.Info(EnumLogType.Function, $@"{modelType} schematization named {newSchematizationName} added for variant stored at {variantDir}");
            baselineSystem.Log.Info(EnumLogType.Function, $@"Function successfully finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            // Reached only on success; any exception above leaves the function logger active.
            baselineSystem.Log.FinishFunctionLogger();
        }
    }
}
