/*
 * Makes a new measure directory from the active variant and removes the area of a clipping feature
 * class from the variant's data. The work itself is passed to FunctionClip.ClipExtractPreparation
 * with the Erase operation. Logging moves to a function logger inside the new directory, and the
 * run time is logged in minutes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{

    public class FunctionErase : BaselineFunction
    {
        #region constructors and initialisation

        public FunctionErase()
            : base("Function Erase", 3)
        {
            ProgressSteps = 3;
        }

        #endregion constructors and initialisation

        #region Implementation of baseline function abstract methods
        public override void Execute(object uiResult)
        {
            if (uiResult == null)
            {
                return;
            }

            // time it
            DateTime beforeTime = DateTime.Now;

            ProgressUpdate?.Invoke(Progress++);

            // The list holds the active variant path, the clipping feature class and the new
            // measure name, in that order.
            List<object> uiParameters = (List<object>)uiResult;
            string activeVariant = (string)uiParameters[0];
            IFeatureClass clippingFc = (IFeatureClass)uiParameters[1];
            string newMeasureName = (string)uiParameters[2];

            VariantDataHelper.CheckVariantDirAndInform(activeVariant, Baseline.Log);

            string newMeasurePath;
            // The directory is created before the logger is activated, so the log is written
            // inside the new measure.
            DirectoryInfo newVariantDirectory = VariantDataHelper.CreateNewVariantDirectory(activeVariant, newMeasureName, out newMeasurePath);
            string variant = Path.GetFileName(activeVariant);

            string functionNaam = MethodBase.GetCurrentMethod().DeclaringType?.Name;
            string functionLoggerName = Baseline.Log.ActivateFunctionLogger(functionNaam, VariantDataHelper.LogPath(newVariantDirectory.FullName));
            Baseline.Log.Info(EnumLogType.SubSection, "Function logging now continues at this path: " + functionLoggerName);
            Baseline.Log.Info(EnumLogType.SubSection, $"Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");

            FunctionClip.ClipExtractPreparation(activeVariant, clippingFc, newVariantDirectory, newMeasurePath, variant, functionNaam, GeoProcessor.SpatialOperation.Erase, Baseline.Log, Settings, Baseline.GeoProcessor, ProgressUpdate, MessageUpdate, Message2Update, false);

            Baseline.Log.Info(EnumLogType.SubSection, $"Function successfully finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");

            // The elapsed time is shown with at most one decimal; 90 seconds, for example, shows
            // as 1.5 min.
            Baseline.Log.Info(EnumLogType.SubSection, $"Function Erase successfully finished. Elapsed: {(DateTime.Now - beforeTime).TotalMinutes:#0.#} min");
            Baseline.Log.FinishFunctionLogger();
        }
    }
  #endregion Implementation of baseline function abstract methods
}
