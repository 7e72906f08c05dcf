/*
 * Runs a chosen set of conversion steps for one variant as a single batch. Either constructor
 * fixes the step names and their flags and activates the batch logger, so all later messages go to
 * the variant's log. Validate reads each step's parameter file, builds the step objects into
 * _functionsToProcess in list order, counts the failed checks and sets ProgressSteps. Execute then
 * runs only what Validate queued, in that order. WriteFinishedToLog closes the batch logger, so it
 * belongs at the end. WriteToBatchFile saves the step names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Functions;
using Baseline.Localization;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using log4net;


namespace Baseline
{
    public class FunctionBatchVariant : BaselineFunction
    {
        #region private members

        /// <summary>
        /// Set to zero and then added to by Validate: one per failed basic check, protocol check or
        /// cross-check that counts.
        /// </summary>
        private int _nofValidationErrors;
        private object _uiResult;

        private string _variant;

        private string _areaName;

        private string _variantName;

        private readonly bool _assimilateMeasures;

        private bool _bas2FmInput;

        private bool _bas2fm;

        private bool _initialwaterlevel;

        private bool _onlySaveSettings;

        /// <summary>
        /// Step names in the order they are validated and executed.
        /// </summary>
        private List<string> _listNames;

        /// <summary>
        /// Filled only by Validate; Execute runs exactly these entries, in this order.
        /// </summary>
        private List<BatchFunction> _functionsToProcess;

        #endregion private members

        #region constructors and initialisation

        /// <summary>
        /// Expects a List&lt;object&gt; holding the variant path at [0] and five bools at [1] to
        /// [5]: assimilate measures, initial water level, Bas2Fm input, Bas2Fm, and save settings
        /// only. A null argument returns at once, and Execute and WriteToBatchFile then do nothing.
        /// </summary>
        public FunctionBatchVariant(object uiResult)
            : base("Batch", -1)
        {
            _uiResult = uiResult;
            if (_uiResult == null) return;

            var uiParameters = (List<object>)_uiResult;

            _variant = (string)uiParameters[0];

            _areaName = VariantDataHelper.GetAreaName(_variant);
            _variantName = VariantDataHelper.GetVariantName(_variant);
            _assimilateMeasures = (bool)uiParameters[1];
            _initialwaterlevel = (bool)uiParameters[2];
            _bas2FmInput = (bool) uiParameters[3];
            _bas2fm = (bool) uiParameters[4];
            _onlySaveSettings = (bool) uiParameters[5];
            // This fixed order (assimilate, initial water level, Bas2Fm input, Bas2Fm) becomes the
            // validation and execution order, whatever order the flags have in the dialog.
            _listNames = new List<string>();
            if (_assimilateMeasures) _listNames.Add(DataProtocol.AssimilateMeasuresParameterListName);
            if(_initialwaterlevel) _listNames.Add(DataProtocol.InitialWaterLevelListName);
            if (_bas2FmInput) _listNames.Add(DataProtocol.Bas2FmInputParametersListName);
            if (_bas2fm) _listNames.Add(DataProtocol.Bas2FmParametersListName);
            _functionsToProcess = new List<BatchFunction>();

            // Activated here rather than in Validate, so the constructor's own messages already go
            // to the variant's batch log.
            string logPath = Baseline.Log.ActivateBatchLogger(VariantDataHelper.LogPath(_variant));
            Baseline.Log.Info(EnumLogType.SubSection, "Batch logging now continues at this path: " + logPath);
            Baseline.Log.Info(EnumLogType.NoDateTime, string.Format("Function activated at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
        }

        public FunctionBatchVariant(string variant, string areaName, string variantName, List<string> listNames)
            : base("Batch", -1)
        {
            // A non-null placeholder, so the null checks in Execute and WriteToBatchFile let this
            // instance through.
            _uiResult = new object();
            _variant = variant;
            _areaName = areaName;
            _variantName = variantName;
            _listNames = listNames;

            // Matching ignores case. A name that matches nothing sets no flag but stays in
            // _listNames, and Validate later throws for it. A name listed twice is validated and
            // queued twice.
            foreach (var listName in _listNames)
            {
                if (string.Compare(listName, DataProtocol.AssimilateMeasuresParameterListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _assimilateMeasures = true;
                }
                else if (string.Compare(listName, DataProtocol.Bas2FmInputParametersListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _bas2FmInput = true;
                }
                else if (string.Compare(listName, DataProtocol.Bas2FmParametersListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _bas2fm = true;
                }
                else if (string.Compare(listName, DataProtocol.InitialWaterLevelListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _initialwaterlevel = true;
                }
            }
            // This constructor cannot request settings-only mode, so Execute always runs the
            // queued steps.
            _onlySaveSettings = false;

            _functionsToProcess = new List<BatchFunction>();

            Baseline.Log.ActivateBatchLogger(VariantDataHelper.LogPath(_variant));
            Baseline.Log.Info(EnumLogType.NoDateTime, string.Format("Function activated at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
        }

        #endregion constructors and initialisation

        #region properties

    public int NofValidationErrors {
      get { return _nofValidationErrors; }
    }

    public string Variant {
      get { return _variant; }
    }

    public string AreaName {
      get { return _areaName; }
    }

    public string VariantName {
      get { return _variantName; }
    }

    public bool OnlySaveSettings
    {
        get { return _onlySaveSettings; }
    }

        #endregion properties

        #region methods

        /// <summary>
        /// Returns the number of failed checks, with zero meaning the batch can run. Only the count
        /// is reset here; _functionsToProcess is not cleared, so each call appends another set of
        /// steps. A parameter file that cannot be read, or an unknown step name, throws instead of
        /// counting.
        /// </summary>
        public int Validate()
        {
            Baseline.Log.Info(EnumLogType.SubSection, "Validation started for " + _variant);
            Baseline.Log.Info(EnumLogType.NoDateTime, "Validation started");

            _nofValidationErrors = 0;

            foreach (var listName in _listNames)
            {
                if (string.Compare(listName, DataProtocol.AssimilateMeasuresParameterListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string[] parameters;
                    if (VariantDataHelper.ReadAssimilateMeasuresParametersFile(_variant, out parameters))
                    {
                        var function = new FunctionAssimilateMeasures(parameters);
                        _functionsToProcess.Add(function);
                        // The protocol check runs only when basic validation passed and the step
                        // cannot skip it. So each step adds at most one error here: a failed basic
                        // check gives 1 and the protocol check is not run, while a pass followed
                        // by a failed protocol check also gives 1.
                        bool basicValid = function.BatchValidate();
                        string logMessage = (basicValid) ? string.Empty : "Errors found during validation";
                        _nofValidationErrors += (basicValid) ? 0 : 1;

                        if (basicValid && !function.CanProtocolCheckBeSkipped())
                        {
                            //if basicValid -> extended validation

                            var protocolCheck = function.ProtocolCheck();
                            logMessage = (protocolCheck) ? string.Empty : "Errors found during protocolcheck";
                            if (!protocolCheck) Baseline.Log.Error(EnumLogType.NoDateTime, logMessage);
                            _nofValidationErrors += (protocolCheck) ? 0 : 1;
                        }
                        function.WriteFinishedToLog(logMessage);
                    }
                    else
                    {
                        throw new BaselineException(String.Format(Localization.Baseline_Core.ErrorReadBatchParametersFile, "Assimilate Measures"));
                    }
                }
                else if (string.Compare(listName, DataProtocol.Bas2FmParametersListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    List<string> param;
                    if (VariantDataHelper.ReadBas2FmParametersFile(_variant, out param))
                    {
                        Functions.FunctionBas2Fm conversionBas2Fm = new Functions.FunctionBas2Fm(param);
                        _functionsToProcess.Add(conversionBas2Fm);
                        var basicValid = conversionBas2Fm.BatchValidate();

                        // The last Bas2Fm parameter is the text "True" when the initial water
                        // level is to be converted. That needs the initial water level step in the
                        // batch whenever assimilate measures is also chosen. Without assimilate
                        // measures, it is needed only when the variant lacks the terrain that step
                        // would create.
                        if (param[param.Count-1] == "True"  //bas2fm option aanmaken
                            && !_listNames.Contains(DataProtocol.InitialWaterLevelListName, StringComparer.OrdinalIgnoreCase))
                        {
                            if (_listNames.Contains(DataProtocol.AssimilateMeasuresParameterListName, StringComparer.OrdinalIgnoreCase))
                            {
                                _nofValidationErrors++;
                                var errMessage = "option 'Create initial waterlevel' required in batch because 'Assimilate measure' was chosen and the option 'Convert initial water level' = true. initial_waterlevel_model_terrain needs to be updated";
                                conversionBas2Fm.WriteFinishedToLog("ERROR: "+errMessage);
                            }
                            else if (!GdbWorkspaceHelper.VariantContainsTerrain(_variant, "initial_water_level_terrain"))
                            {
                                _nofValidationErrors++;
                                var errMessage = "option 'Create initial waterlevel' in batch required because the option 'Convert initial water level' = true and initial_waterlevel_model_terrain doesn't exist in variant";
                                conversionBas2Fm.WriteFinishedToLog("ERROR: " + errMessage);
                            }
                        }

                        // When the NetCDF conversion step is in the same batch, the Bas2Fm paths
                        // must match what that step will produce.
                        if (_listNames.Contains(DataProtocol.Bas2FmInputParametersListName, StringComparer.OrdinalIgnoreCase))
                        {
                            List<string> param2;
                            if (!VariantDataHelper.ReadBas2FmInputParametersFile(_variant, out param2))
                            {
                                throw new BaselineException(String.Format(Localization.Baseline_Core.ErrorReadBatchParametersFile, "Conversion Bas2Fm input"));
                            }
                            // The expected GDB sits next to the grid file, with the same base name
                            // and a .gdb extension. For example, C:\data\grid.nc gives
                            // C:\data\grid.gdb, which is compared with param[2] ignoring case.
                            var fullPathGdb = Path.GetDirectoryName(param2[0]) + @"\" + Path.GetFileNameWithoutExtension(param2[0]) + ".gdb";
                            if (string.Compare(param[2], fullPathGdb, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                _nofValidationErrors++;
                                var errMessage = "Path to 'NetCDF GDB' in Bas2Fm params should be equal to te expected result from 'convert netcdf to bas2fm':\n" + fullPathGdb;
                                conversionBas2Fm.WriteFinishedToLog("ERROR: " + errMessage);
                            }

                            // These two mismatches are written to the log as errors but do not add
                            // to _nofValidationErrors.
                            if (string.Compare(param[3], param2[0], StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                var errMessage = "Path to 'grid netCDF' in Bas2Fm params should coincide with the value from 'convert netcdf to bas2fm':\n" + param2[0];
                                conversionBas2Fm.WriteFinishedToLog("ERROR: " + errMessage);
                            }
                            if (string.Compare(param[4], param2[1], StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                var errMessage = "Path to 'netgeom netCDF' in Bas2Fm params should coincide with the value from 'convert netcdf to bas2fm':\n" + param2[1];
                                conversionBas2Fm.WriteFinishedToLog("ERROR: " + errMessage);
                            }
                        }
                        else if (!Directory.Exists(param[2]) || !param[2].EndsWith(".gdb")) //gdb bas2fm
                        {
                            _nofValidationErrors++;
                            var errMessage = "Function 'convert netcdf to bas2fm' was not chosen, and the indicated netCDF GDB doesn't exist:\n" + param[2];
                            conversionBas2Fm.WriteFinishedToLog("ERROR: " + errMessage);
                        }

                        // The basic result is counted after the cross-checks, so one Bas2Fm step
                        // can add several errors.
                        _nofValidationErrors += (basicValid) ? 0 : 1;
                        var logMessage = (basicValid) ? string.Empty : "Errors found during validation variant";
                        conversionBas2Fm.WriteFinishedToLog(logMessage);
                    }
                    else
                    {
                        throw new BaselineException(String.Format(Localization.Baseline_Core.ErrorReadBatchParametersFile, "Conversion Bas2Fm"));
                    }
                }
                else if (string.Compare(listName, DataProtocol.InitialWaterLevelListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Needs no parameter file; the variant path is its only input.
                    var conversionIniTerrain = new FunctionInitialWaterLevel(new List<string> { _variant });

                    _functionsToProcess.Add(conversionIniTerrain);
                    var basicValid = conversionIniTerrain.BatchValidate();
                    var logMessage = (basicValid) ? string.Empty : "Errors found during validation";
                    _nofValidationErrors += (basicValid) ? 0 : 1;
                    conversionIniTerrain.WriteFinishedToLog(logMessage);
                }
                else if (string.Compare(listName, DataProtocol.Bas2FmInputParametersListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // A Bas2Fm input parameters file that cannot be read stops the whole
                    // validation, like the other steps.
                    List<string> param;
                    if (VariantDataHelper.ReadBas2FmInputParametersFile(_variant, out param))
                    {
                        var conversionBas2Fm = new FunctionBas2FmInput(param);

                        _functionsToProcess.Add(conversionBas2Fm);
                        var basicValid = conversionBas2Fm.BatchValidate();
                        var logMessage = (basicValid) ? string.Empty : "Errors found during validation";
                        _nofValidationErrors += (basicValid) ? 0 : 1;
                        conversionBas2Fm.WriteFinishedToLog(logMessage);
                    }
                    else
                    {
                        throw new BaselineException(String.Format(Localization.Baseline_Core.ErrorReadBatchParametersFile, "Conversion Bas2Fm input"));
                    }
                }
                else
                {
                    // Steps validated before this point are already queued when the exception is
                    // thrown.
                    throw new BaselineException(Localization.Baseline_Core.ErrorBatchValidationFunction + listName);
                }
            }

            Baseline.Log.Info(EnumLogType.NoDateTime, "Validation finished");
            Baseline.Log.Info(EnumLogType.SubSection, "Finished validation of " + _variant);
            // Execute reports once before the loop and once after each step. With three queued
            // steps, that gives four progress updates.
            ProgressSteps = _functionsToProcess.Count;
            return _nofValidationErrors;
        }

        /// <summary>
        /// Runs the steps in queue order. An exception from one step leaves the later steps unrun.
        /// </summary>
        public override void Execute()
        {
            if (_uiResult == null)
            {
                return;
            }
            // In settings-only mode the batch was validated but nothing runs.
            if (_onlySaveSettings)
                return;

            ProgressUpdate?.Invoke(Progress++);
            foreach (var function in _functionsToProcess)
            {
                Baseline.Log.Info(EnumLogType.NoDateTime, "Executing function "+ function.Name);
                function.Execute();
                ProgressUpdate?.Invoke(Progress++);
            }
        }

        /// <summary>
        /// Writes the current step names, in their current order, to the variant's batch file.
        /// </summary>
        public void WriteToBatchFile()
        {
            if (_uiResult == null)
            {
                return;
            }
            VariantDataHelper.WriteListNamesToBatchFile(_variant, _listNames);
        }

        /// <summary>
        /// A null or empty message logs success; any other text is logged as an error. Either way
        /// the batch logger is finished, so this call ends the batch logging.
        /// </summary>
        public void WriteFinishedToLog(string errorMessage)
        {
            if (errorMessage == null)
            {
                errorMessage = string.Empty;
            }
            if (errorMessage.Equals(string.Empty))
            {
                Baseline.Log.Info(EnumLogType.NoDateTime, string.Format("Function successfully finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
            }
            else
            {
                Baseline.Log.Error(EnumLogType.NoDateTime, string.Format("Function finished at {0:dd-MM-yyyy HH:mm:ss}; {1}", DateTime.Now, errorMessage));
            }
            Baseline.Log.FinishBatchLogger();
        }

        #endregion methods
  }
}
