/*
 * Prepares and runs the WaqIni process for the active variant. Execute first requires exactly two
 * flagged result files, then opens the Baseline geodatabase and a grid template geodatabase under
 * the ini folder. The grid feature class gets an extra field holding a copy of its Shape_Area,
 * after which the lakes and the summer bed are each intersected with the grid. The chosen
 * attributes of each intersection are exported to files in the Initieel folder, and then the
 * temporary feature classes and the extra field are removed. WaqIni is given the parameter file
 * and the file names of the segments file and both exports, runs, and cleans up its generated
 * files before any error is thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.ConversionTools;

namespace Baseline
{
    public class FunctionWaqIni : BaselineFunction
    {
        public FunctionWaqIni() : base("WaqIni", 7) { }

        public override void Execute(object uiResult)
        {
            // With a null uiResult the method returns before logging starts or the progress
            // counter is advanced.
            if (uiResult == null) return;

            if (ProgressUpdate != null) ProgressUpdate(Progress++);

            baseline.Log.ActivateFunctionLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, GeoDatabaseHelper.LogPath(settings.ActiveVariant));
            baseline.Log.Info(EnumLogType.File, String.Format("Function activated at {0}",System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));

            #region read parameters
            // Positional form result: 0 file-presence flags, 1 ini folder, 2 parameter file, 3
            // model segments file.
            List<object> dataFromForm = (List<object>)uiResult;

            Dictionary<string, bool> resultFilesPerPresence = (Dictionary<string, bool>)dataFromForm[0];
            string iniFilePath = (string)dataFromForm[1];
            string iniWriteDirectory = System.IO.Path.Combine(iniFilePath, GeoDatabaseHelper.DataProtocol.DirectoryNames.Initieel);
            string parameterFile = (string)dataFromForm[2];
            string modelSegmentsFile = (string)dataFromForm[3];
            #endregion

            #region Baswaq invoer rooster
            List<string> onleesbareFiles = new List<string>();
            foreach (KeyValuePair<string, bool> onleesbaarFile in resultFilesPerPresence)
            {
                string bestand = onleesbaarFile.Key;
                if (onleesbaarFile.Value)
                {
                    onleesbareFiles.Add(bestand);
                }
            }

            // Only the count of true flags is checked, so any two flagged keys pass; the error
            // message names the lake and summer bed classes.
            if (onleesbareFiles.Count != 2)
                throw new BaselineException(String.Format(Localization.Baseline_Core.ErrorFilesNotPresent,
                    GeoDatabaseHelper.DataProtocol.Plassen.Name,
                    GeoDatabaseHelper.DataProtocol.ZomerBed.Name));

            IWorkspace baselineGeoDatabase = GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant);
            baseline.Log.Info(EnumLogType.File, String.Format("Using Baseline geodatabase stored at {0}", baselineGeoDatabase.PathName));

            string plassenPath = Path.Combine(Path.Combine(baselineGeoDatabase.PathName, GeoDatabaseHelper.DataProtocol.Plassen.FeatureDatasetName), GeoDatabaseHelper.DataProtocol.Plassen.Name);
            string zomerbedPath = Path.Combine(Path.Combine(baselineGeoDatabase.PathName, GeoDatabaseHelper.DataProtocol.ZomerBed.FeatureDatasetName), GeoDatabaseHelper.DataProtocol.ZomerBed.Name);
            string roosterGdbBasis = Path.Combine(iniFilePath, settings.BaswaqRgfTemplateGeoDatabase);

            // The template geodatabase is checked as a directory, as a file geodatabase is stored
            // on disk as a folder.
            if (!Directory.Exists(roosterGdbBasis)) throw new BaselineException(String.Format(Localization.Baseline_Core.ErrorRoosterGdbNotPresent, roosterGdbBasis));

            IWorkspace roosterGdB = GeoDatabaseHelper.OpenGDB(roosterGdbBasis);
            string roosterFeatureClass = Path.Combine(roosterGdB.PathName, "rooster_ws_vlakken");

            string roosterFieldArea = string.Format("Shape_Area_{0}", "rooster_ws_vlakken");

            #region copy shape area
            // An exception from adding the field is swallowed and the log line below is written
            // regardless; CalculateField then fills the field.
            try { baseline.GeoProcessor.AddFieldToFeatureClass(roosterFeatureClass, roosterFieldArea, "DOUBLE"); }
            catch { }

            baseline.Log.Info(EnumLogType.File, string.Format("Added field {0} to feature class {1}", roosterFieldArea, roosterFeatureClass));
            if (ProgressUpdate != null) ProgressUpdate(Progress++);

            string shapeArea = "Shape_Area";
            // Square brackets are the field-reference syntax of the calculate expression, so every
            // grid cell gets its own Shape_Area copied into the new field.
            string expression = string.Format("[{0}]", shapeArea);

            // The intersect output gets its own Shape_Area for each intersected piece, so this
            // copy keeps the whole grid cell's area next to it for the exports.
            baseline.GeoProcessor.CalculateField(roosterFeatureClass, roosterFieldArea, expression);

            baseline.Log.Info(EnumLogType.File, string.Format("Copied field values of field {0} to field {1} for feature class {2}", shapeArea, roosterFieldArea, roosterFeatureClass));
            if (ProgressUpdate != null) ProgressUpdate(Progress++);
            #endregion

            #region attributes
            #region intersect plassen
            // The intersection result is written into the Baseline geodatabase as a temporary
            // feature class.
            string outPlasCel = Path.Combine(baselineGeoDatabase.PathName, "plassen_cel");

            IFeatureClass plasCelFeatureClass = baseline.GeoProcessor.Intersect(new List<string>() { plassenPath, roosterFeatureClass }, outPlasCel);
            baseline.Log.Info(EnumLogType.File, String.Format("Carried out intersection between feature classes {0} and {1}", GeoDatabaseHelper.DataProtocol.Plassen.Name, roosterFeatureClass));
            baseline.Log.Info(EnumLogType.File, String.Format("Result is put in feature class {0}", outPlasCel));
            if (ProgressUpdate != null) ProgressUpdate(Progress++);
            #endregion

            #region plasmodel attributen
            string suffix = "plascel";
            // Lake cells export MAAIVELDHOOGTE in addition to the grid coordinates and both areas;
            // the summer bed export below leaves it out.
            List<string> chosenAttributes = new List<string>() { "M_COORD", "N_COORD", "MAAIVELDHOOGTE", shapeArea, roosterFieldArea };
            // The out parameter returns the path of the written attribute file; only its file name
            // is passed to WaqIni later.
            ESRI_generate.UnGenerateWaquaAttributes(plasCelFeatureClass, iniWriteDirectory, suffix, chosenAttributes, out string plasAatFile);
            baseline.Log.Info(EnumLogType.File, String.Format("Created attribute file {0} for feature class {1}", Path.GetFileName(plasAatFile), outPlasCel));
            if (ProgressUpdate != null) ProgressUpdate(Progress++);
            #endregion

            // Get rid of temporary feature class generated by the Intersect operation above.
            FeatureClassHelper.DeleteFeatureClass(plasCelFeatureClass);

            #region intersect zomerbed
            string outZombedCel = Path.Combine(baselineGeoDatabase.PathName, "zomerbed_cel");
            IFeatureClass zbedCelFeatureClass = baseline.GeoProcessor.Intersect(new List<string>() { zomerbedPath, roosterFeatureClass }, outZombedCel);
            baseline.Log.Info(EnumLogType.File, String.Format("Carried out intersection between feature classes {0} and {1}", GeoDatabaseHelper.DataProtocol.ZomerBed.Name, roosterFeatureClass));
            baseline.Log.Info(EnumLogType.File, String.Format("Result is put in feature class {0}", outZombedCel));
            if (ProgressUpdate != null) ProgressUpdate(Progress++);
            #endregion

            #region zomerbedmodel attributen
            suffix = "zomcel";
            chosenAttributes = new List<string>() { "M_COORD", "N_COORD", shapeArea, roosterFieldArea };
            ESRI_generate.UnGenerateWaquaAttributes(zbedCelFeatureClass, iniWriteDirectory, suffix, chosenAttributes, out string zbedAatFile);
            baseline.Log.Info(EnumLogType.File, String.Format("Created attribute file {0} for feature class {1}", Path.GetFileName(zbedAatFile), outZombedCel));
            if (ProgressUpdate != null) ProgressUpdate(Progress++);
            #endregion

            // The extra field is dropped only after both intersections, since each of them copies
            // it from the grid.
            baseline.GeoProcessor.DeleteField(roosterFeatureClass, roosterFieldArea);
            
            FeatureClassHelper.DeleteFeatureClass(zbedCelFeatureClass);
            #endregion
            #endregion

            #region waqini
            WaqIni waqIni = new WaqIni(baseline, iniWriteDirectory);
            // Only the file name of the segments file is passed, not its folder.
            string iniFileName = Path.GetFileName(modelSegmentsFile);
            
            waqIni.CreateInputFile(parameterFile, iniFileName, Path.GetFileName(plasAatFile), Path.GetFileName(zbedAatFile));
            string errorMsg = waqIni.Execute();
            // Cleanup happens before the error check, so generated files are removed whether or
            // not an error message came back.
            waqIni.DeleteGeneratedFiles();
            if (!String.IsNullOrEmpty(errorMsg)) throw new BaselineException(errorMsg);

            baseline.Log.Info(EnumLogType.File, "Executed Waqini process");
            if (ProgressUpdate != null) ProgressUpdate(Progress++);
            #endregion

            baseline.Log.Info(EnumLogType.File, String.Format("Function successfully finished at {0}",System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            baseline.Log.FinishFunctionLogger();
        }
    }
}
