/*
 * Runs a batch of variant functions for one area. The constructor unpacks the UI result into area
 * path, area name, variant names and an only-save-settings flag. Validate reads each variant's
 * batch file and builds and validates a FunctionBatchVariant for it. Execute runs only the
 * variants Validate built, so Validate must be called first. Both methods point
 * Settings.ActiveVariantPath at the variant being handled and restore the earlier value in a
 * finally block. Afterwards, WriteFinishedToLog and GetValidationErrorResultForLogfile report each
 * variant's error count.
 */
using System.Collections.Generic;
using System;
using Baseline.Localization;

namespace Baseline
{
    public class FunctionBatch : BaselineFunction
    {
        private object _uiResult;

        private string _areaPath;
        private string _areaName;
        private List<string> _variantNames;
        private List<FunctionBatchVariant> _functionsBatchVariant;

        private bool _onlySaveSettings;

        /// <summary>
        /// A null uiResult leaves every other field unset; Execute and WriteToBatchFile then return
        /// at once.
        /// </summary>
        public FunctionBatch(object uiResult) : base("Batch", -1)
        {
            _uiResult = uiResult;
            if (_uiResult == null)
                return;
            // Items are read by fixed position. A list with fewer than four items throws
            // ArgumentOutOfRangeException, and an item of the wrong type throws
            // InvalidCastException.
            var list = (List<object>) _uiResult;
            _areaPath = (string)list[0];
            _areaName = (string)list[1];
            _variantNames = (List<string>)list[2];
            _functionsBatchVariant = new List<FunctionBatchVariant>();
            _onlySaveSettings = (bool) list[3];
        }

        public bool OnlySaveSettings
        {
            get { return _onlySaveSettings; }
        }
        public List<FunctionBatchVariant> FunctionsBatchVariant
        {
            get { return _functionsBatchVariant; }
        }

        public int Validate()
        {
            int returnValue = 0;
            string initialActiveVariantPath = Baseline.Settings.ActiveVariantPath;

            try
            {
                foreach (string functionBatchVariantPath in _variantNames)
                {
                    // The variant name is joined to the area path, and that folder is made the
                    // active variant path before its batch file is read.
                    string functionbatchVariant = System.IO.Path.Combine(_areaPath, functionBatchVariantPath);
                    Baseline.Settings.ActiveVariantPath = functionbatchVariant;

                    List<string> functions;
                    if (VariantDataHelper.ReadBatchFile(functionbatchVariant, out functions) == false)
                    {
                        // The format runs twice. The inner call puts 'variant {0}' into the
                        // message template, and the outer call fills that {0} with the variant
                        // folder.
                        throw new BaselineException(string.Format(string.Format(Baseline_Core.ErrorReadBatchListFile, "variant {0}"), functionbatchVariant));
                    }

                    FunctionBatchVariant functionBatchVariant = new FunctionBatchVariant(functionbatchVariant, _areaName, functionBatchVariantPath, functions);
                    _functionsBatchVariant.Add(functionBatchVariant);

                    // Stops at the first variant whose Validate returns nonzero and returns that
                    // value. Variants already added stay in the list: with three variants where
                    // the second fails, the list holds two and the third batch file is never read.
                    returnValue = functionBatchVariant.Validate();
                    if (returnValue != 0)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Baseline.Settings.ActiveVariantPath = initialActiveVariantPath;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns early when there is no UI result or only settings are to be saved. Otherwise,
        /// for each validated variant, it switches the batch log to that variant's log folder,
        /// reports its step count as the maximum, sends an 'area - variant' label and executes it.
        /// </summary>
        public override void Execute()
        {
            if (_uiResult == null)
                return;

            if (_onlySaveSettings)
                return;

            string tempVariantPath = Baseline.Settings.ActiveVariantPath;
            try
            {
                foreach (FunctionBatchVariant functionBatchVariant in _functionsBatchVariant)
                {
                    string logfile = Baseline.Log.ActivateBatchLogger(VariantDataHelper.LogPath(functionBatchVariant.Variant));
                    BaselineSystem.GetInstance().Log.Info(EnumLogType.User, "Batch logging now continues at this path: " + logfile);

                    functionBatchVariant.MaxCountUpdate?.Invoke(functionBatchVariant.ProgressSteps);

                    if (functionBatchVariant.MessageUpdate != null)
                    {
                        string message = functionBatchVariant.AreaName + " - " + functionBatchVariant.VariantName;
                        functionBatchVariant.MessageUpdate(message);
                    }

                    Baseline.Settings.ActiveVariantPath = functionBatchVariant.Variant;
                    functionBatchVariant.Execute();
                }
            }
            finally
            {
                Baseline.Settings.ActiveVariantPath = tempVariantPath;
            }
        }

        public void WriteToBatchFile()
        {
            if (_uiResult == null)
                return;

            VariantDataHelper.WriteVariantsToBatchFile(_areaPath, _variantNames);
        }

        /// <summary>
        /// Writes the closing line into each variant's own log, then finishes the batch log.
        /// </summary>
        public void WriteFinishedToLog()
        {
            foreach (FunctionBatchVariant functionBatchVariant in _functionsBatchVariant)
            {
                Baseline.Log.ActivateBatchLogger(VariantDataHelper.LogPath(functionBatchVariant.Variant));
                if (functionBatchVariant.NofValidationErrors == 0)
                {
                    Baseline.Log.Info(EnumLogType.Validation,
                                      string.Format("Function successfully finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                }
                else
                {
                    Baseline.Log.Error(EnumLogType.Validation,
                                       string.Format("Function finished at {0:dd-MM-yyyy HH:mm:ss}; {1} validation error(s) occurred",
                                                                   DateTime.Now, functionBatchVariant.NofValidationErrors));
                }
            }
            Baseline.Log.FinishBatchLogger();
        }

        /// <summary>
        /// Joins every variant that has errors into one line, for example 'A has 2 validation
        /// error(s), see ...; B has 1 ...'. Variants without errors are skipped, and an empty
        /// string means none had errors.
        /// </summary>
        public string GetValidationErrorResultForLogfile()
        {
            string returnValue = string.Empty;
            string variantSeparator = string.Empty;
            foreach (FunctionBatchVariant functionBatchVariant in _functionsBatchVariant)
            {
                if (functionBatchVariant.NofValidationErrors > 0)
                {
                    returnValue += string.Format("{0}{1} has {2} validation error(s), see {3}\\FunctionBatch.log for details",
                                                 variantSeparator, functionBatchVariant.VariantName,
                                                 functionBatchVariant.NofValidationErrors, VariantDataHelper.LogPath(functionBatchVariant.Variant));
                    // The separator is set only after an entry is written, so it goes between
                    // entries and never before the first.
                    if (!returnValue.Equals(string.Empty))
                    {
                        variantSeparator = "; ";
                    }
                }
            }
            return returnValue;
        }
    }
}
