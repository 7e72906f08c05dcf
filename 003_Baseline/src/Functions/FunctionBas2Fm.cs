/*
 * Runs the bas2fm geoprocessing tool as one batch step, using the first parameter as the variant
 * or measure identifier. Validate checks that identifier against the active variant, and Execute
 * passes the whole list to GeoProcessor and logs the outcome. WriteToListFile stores the remaining
 * entries in a parameters file under that identifier, and WriteFinishedToLog records the final
 * state.
 */
namespace Baseline.Functions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ESRI.ArcGIS.Geodatabase;

    public class FunctionBas2Fm : BatchFunction
    {
        List<string> _parameters;

        public FunctionBas2Fm(List<string> parameters) : base("Bas2Fm")
        {            
            _parameters = parameters;
            // Two steps match the two ProgressUpdate calls in Execute, one before and one after
            // the tool runs.
            ProgressSteps = 2;
            var tool = @"bas2fm";
            Log.Info(EnumLogType.Geoprocessing, $@"Bas2Fm in batch, the {tool} tool in BaselineTools.tbx will be activated (when executing). Logging goes to ArcGIS's Geoprocessing");
        }

        public override void Execute()
        {
            ProgressUpdate?.Invoke(Progress++);
            // A false result only changes the log text, and the second progress update still runs.
            if (GeoProcessor.ExecuteBas2FmTool(_parameters))
            {
                // log success
                Log.Info(EnumLogType.Geoprocessing, "Finished executing bas2fm for variant/measure " + _parameters[0]);
            }
            else
            {
                Log.Info(EnumLogType.Geoprocessing, "Finished executing bas2fm with errors for variant/measure " + _parameters[0]);
            }
            ProgressUpdate?.Invoke(Progress++);
        }

        public override void Validate()
        {
            // ValidationResult is set to true whenever CheckActiveVariant returns, so only an
            // exception from that call stops validation here.
            ValidateInt();
            ValidationResult = true;
        }

        bool ValidateInt()
        {
            VariantDataHelper.CheckActiveVariant(_parameters[0]);
            return true;
        }

        public void WriteToListFile(List<string> comments)
        {
            // Skip(1) drops the identifier and Take keeps every remaining entry: for example,
            // ["v1","a","b"] becomes ["a","b"].
            var tempList = _parameters.Skip(1).Take(_parameters.Count - 1);
            VariantDataHelper.WriteBas2FmParmetersFile(_parameters[0], tempList.ToList(), comments);
        }

        public void WriteFinishedToLog(string errorMessage)
        {
            // A null message counts the same as an empty one, so both are logged as success at
            // Info level, and any other text is logged as an error.
            if (errorMessage == null) { errorMessage = string.Empty; }
            if (errorMessage.Equals(String.Empty))
            {
                Log.Info(EnumLogType.Geoprocessing, string.Format("Function Bas2Fm successfully finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
            }
            else
            {
                Log.Error(EnumLogType.Geoprocessing, string.Format("Function Bas2Fm finished at {0:dd-MM-yyyy HH:mm:ss}; {1}", DateTime.Now, errorMessage));
            }
        }
    }
}
