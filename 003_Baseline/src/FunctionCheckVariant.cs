/*
 * Runs the protocol check and/or the content check on one variant or measure and logs the outcome
 * to a function log in that folder. Execute expects a List<string> of path, protocol flag and
 * content flag. It activates the function logger before writing, calls
 * GeoProcessor.CheckVariantOrMeasure for each selected check and finishes the logger at the end.
 * Any failed check sets ScriptProducedErrors. Only the constructor clears that flag, so it stays
 * set for later runs of the same instance.
 */
using System.Collections.Generic;
using System.Reflection;
using System;

namespace Baseline
{
    public class FunctionCheckVariant : BaselineFunction
    {
        private bool _scriptProducedErrors;

        public FunctionCheckVariant()
            : base("Check variant or measure", 3)
        {
            _scriptProducedErrors = false;
        }

        public bool ScriptProducedErrors
        {
            get { return _scriptProducedErrors; }
        }

        public override void Execute(object uiResult)
        {
            if (uiResult == null)
                return;

            var list = (List<string>) uiResult;
            string variantOrMeasurePath = list[0];

            VariantDataHelper.CheckActiveVariant(variantOrMeasurePath);

            // bool.Parse accepts only 'true' or 'false' in any letter case, with surrounding
            // whitespace allowed. Other text throws FormatException, and null throws
            // ArgumentNullException.
            bool protocolCheck = bool.Parse(list[1]);
            bool contentCheck = bool.Parse(list[2]);

            // The logger is named after the declaring class and placed in the variant's log
            // folder; the path it returns is reported to the user log.
            string logFile = Baseline.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name, VariantDataHelper.LogPath(variantOrMeasurePath));
            Baseline.Log.Info(EnumLogType.User,
                "Function logging now continues at this path: " + logFile);

            Baseline.Log.Info(EnumLogType.CheckScript,
                string.Format("Function activated at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));

            VariantType variantType = VariantDataHelper.DetermineVariantType(variantOrMeasurePath);

            // Four progress reports bracket the steps. Because Progress is post-incremented, a
            // fresh instance sends 0, 1, 2 and 3, and 3 is the ProgressSteps value given to the
            // base. Each report is sent whether or not its check was selected.
            ProgressUpdate?.Invoke(Progress++);

            if (protocolCheck)
            {
                Baseline.Log.Info(EnumLogType.CheckScript,
                    "Start executing Baseline protocol check for variant/measure " + variantOrMeasurePath);

                if (GeoProcessor.CheckVariantOrMeasure(CheckScriptType.ProtocolCheck, variantType, variantOrMeasurePath))
                {
                    Baseline.Log.Info(EnumLogType.CheckScript,
                        "Finished executing Baseline protocol check for variant/measure " + variantOrMeasurePath);
                }
                else
                {
                    // A failed check is still logged at Info level; only the flag and the 'with
                    // errors' wording mark it.
                    _scriptProducedErrors = true;
                    Baseline.Log.Info(EnumLogType.CheckScript,
                        "Finished executing Baseline protocol check with errors for variant/measure " + variantOrMeasurePath);
                }

                Baseline.Log.Info(EnumLogType.CheckScript,
                    "See " + VariantDataHelper.LogPath(variantOrMeasurePath) + "\\" + DataProtocol.Files.ProtocolCheckLogFile + " for more details");
            }

            ProgressUpdate?.Invoke(Progress++);

            if (contentCheck)
            {
                Baseline.Log.Info(EnumLogType.CheckScript,
                    "Start executing Baseline content check for measure " + variantOrMeasurePath);

                if (GeoProcessor.CheckVariantOrMeasure(CheckScriptType.ContentCheck, variantType, variantOrMeasurePath))
                {
                    Baseline.Log.Info(EnumLogType.CheckScript,
                        "Finished executing Baseline content check for variant/measure " + variantOrMeasurePath);
                }
                else
                {
                    _scriptProducedErrors = true;
                    Baseline.Log.Info(EnumLogType.CheckScript,
                        "Finished executing Baseline content check with errors for variant/measure " + variantOrMeasurePath);
                }

                Baseline.Log.Info(EnumLogType.CheckScript,
                    "See " + VariantDataHelper.LogPath(variantOrMeasurePath) + "\\" + DataProtocol.Files.ContentCheckLogFile + " for more details");
            }

            ProgressUpdate?.Invoke(Progress++);

            if (_scriptProducedErrors)
            {
                Baseline.Log.Info(EnumLogType.CheckScript,
                    string.Format("Function finished with errors at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
            }
            else
            {
                Baseline.Log.Info(EnumLogType.CheckScript,
                    string.Format("Function successfully finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
            }
            // The logger is finished before the last progress report, so the final tick follows
            // all log output.
            Baseline.Log.FinishFunctionLogger();

            ProgressUpdate?.Invoke(Progress++);
        }
    }
}
