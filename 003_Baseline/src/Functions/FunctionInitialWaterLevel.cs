/*
 * Runs the initialwaterlevel geoprocessing tool as a batch step, with the first parameter used as
 * the variant or measure identifier. Validate checks that identifier against the active variant.
 * Execute hands the whole list to GeoProcessor between two progress updates and logs whether the
 * tool reported success. WriteFinishedToLog logs the final state at Info level, or at Error level
 * when a message is given.
 */
namespace Baseline.Functions
{
    using System;
    using System.Collections.Generic;
    using ESRI.ArcGIS.Geodatabase;

    public class FunctionInitialWaterLevel : BatchFunction
    {
        List<string> _parameters;

        public FunctionInitialWaterLevel(List<string> parameters) : base("InitialWaterLevel")
        {
            _parameters = parameters;
            // Two steps match the two ProgressUpdate calls in Execute.
            ProgressSteps = 2;
            var tool = @"initialwaterlevel";
            Log.Info(EnumLogType.Geoprocessing, $@"InitialWaterLevel in batch, the {tool} tool in BaselineTools.tbx will be activated. Logging goes to ArcGIS's Geoprocessing");
        }

        public override void Execute()
        {
            ProgressUpdate?.Invoke(Progress++);
            // A false result is only logged, and progress still advances afterwards.
            if (GeoProcessor.ExecuteInitialWaterLevelTool(_parameters))
            {
                // log success
                Log.Info(EnumLogType.Geoprocessing, "Finished executing InitialWaterLevel for variant/measure " + _parameters[0]);
            }
            else
            {
                Log.Info(EnumLogType.Geoprocessing, "Finished executing InitialWaterLevel with errors for variant/measure " + _parameters[0]);
            }

            ProgressUpdate?.Invoke(Progress++);
        }

        public override void Validate()
        {
            // The return value is ignored, so ValidationResult becomes true once
            // CheckActiveVariant returns without throwing.
            ValidateInt();
            ValidationResult = true;
        }

        bool ValidateInt()
        {
            VariantDataHelper.CheckActiveVariant(_parameters[0]);
            return true;
        }

        public void WriteFinishedToLog(string errorMessage)
        {
            // A null message counts the same as an empty one, so both are logged as success.
            if (errorMessage == null) { errorMessage = string.Empty; }
            if (errorMessage.Equals(String.Empty))
            {
                Log.Info(EnumLogType.Geoprocessing, string.Format("Function InitialWaterLevel successfully finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
            }
            else
            {
                Log.Error(EnumLogType.Geoprocessing, string.Format("Function InitialWaterLevel finished at {0:dd-MM-yyyy HH:mm:ss}; {1}", DateTime.Now, errorMessage));
            }
        }
    }
}
