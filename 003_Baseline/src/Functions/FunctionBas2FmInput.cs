/*
 * Runs the bas2fm2 geoprocessing tool, logged under the name netCDF, as a batch step for the
 * active variant. The constructor reads the active variant path from Settings once. That path, not
 * a parameter entry, is used in the log messages and passed along when the parameters file is
 * written. Validate requires the first two parameters to be existing files and the third to be an
 * existing directory. Execute passes the full list to GeoProcessor between two progress updates.
 */
namespace Baseline.Functions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using ESRI.ArcGIS.Geodatabase;

    public class FunctionBas2FmInput : BatchFunction
    {
        private List<string> _parameters;
        private string _variantPath;
        public FunctionBas2FmInput(List<string> parameters) : base("netCDF")
        {                   
            _parameters = parameters;
            // This is read once here, so a later change of the active variant does not affect this
            // instance's logs or list file.
            _variantPath = Baseline.Settings.ActiveVariantPath;
            ProgressSteps = 2;
            var tool = @"bas2fm2";
            Log.Info(EnumLogType.Geoprocessing, $@"netCDF in batch, the {tool} tool in BaselineTools.tbx will be activated (when executing).");
        }

        public override void Execute()
        {
            ProgressUpdate?.Invoke(Progress++);
            // Failure only changes the log text, and the second progress update still runs.
            if (GeoProcessor.ExecuteBas2FmInputTool(_parameters))
            {                
                // log success
                Log.Info(EnumLogType.Geoprocessing, "Finished executing netCDF for variant/measure " + _variantPath);
            }
            else
            {
                Log.Info(EnumLogType.Geoprocessing, "Finished executing netCDF with errors for variant/measure " + _variantPath);
            }
            ProgressUpdate?.Invoke(Progress++);
        }      

        public override void Validate()
        {
            // The file and directory checks in ValidateInt decide the result, so validation
            // fails when inputs are missing.
            ValidationResult = ValidateInt();
        }

        /// <summary>
        /// The list needs at least three entries, or indexing throws ArgumentOutOfRangeException.
        /// Because &amp;&amp; short-circuits, a missing first file skips the remaining checks.
        /// </summary>
        bool ValidateInt()
        {
            // check if netcdf input files are present
            return File.Exists(_parameters[0]) && File.Exists(_parameters[1]) && Directory.Exists(_parameters[2]);
        }

        public void WriteToListFile(List<string> comments)
        {
            Log.Debug(EnumLogType.Geoprocessing, $"Writing netcdf_params (metainfo/lists) for variant " + _variantPath);
            // The full parameter list is written together with the stored variant path, while the
            // bas2fm wrapper drops its first entry.
            VariantDataHelper.WriteBas2FmInputParmetersFile(_parameters, comments, _variantPath);
        }

        public void WriteFinishedToLog(string errorMessage)
        {
            // A null message counts the same as an empty one, so both are logged as success, and
            // any other text is logged as an error.
            if (errorMessage == null) { errorMessage = string.Empty; }
            if (errorMessage.Equals(String.Empty))
            {
                Log.Info(EnumLogType.Geoprocessing, string.Format("Function netCDF successfully finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
            }
            else
            {
                Log.Error(EnumLogType.Geoprocessing, string.Format("Function netCDF finished at {0:dd-MM-yyyy HH:mm:ss}; {1}", DateTime.Now, errorMessage));
            }

        }
    }
}
