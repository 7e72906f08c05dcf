/*
 * Exports a chosen feature class to an ASCII file with ESRI_generate.UnGenerate. The UI passes a
 * two-item list: the feature class first, then the output path. This class is not a BatchFunction,
 * so it gets its settings and log from the BaselineSystem singleton and logs under the config path
 * instead of a variant path. A null input does nothing.
 */
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Baseline
{
    public class FunctionExportToAscii
    {
        #region Public methods
        public void Execute(Object uiResult)
        {
            if (uiResult == null)
                return;

            // Initialize Baseline system and settings singletons
            BaselineSystem sys = BaselineSystem.GetInstance();
            Settings settings = sys.Settings;

            // activate logger
            sys.Log.ActivateFunctionLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name, settings.ConfigPath);
            sys.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Function activated at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                        
            // The list must hold an IFeatureClass at index 0 and a string at index 1, or the casts
            // throw. Both values are checked after the logger has been activated.
            List<object> resultList = (List<object>)uiResult;
            IFeatureClass fc = (IFeatureClass)resultList[0];
            string outputFile = (string)resultList[1];
            if (fc == null)
                throw new BaselineException(Localization.Baseline_Core.ErrorFeatureClassNotSpecified);
            if (String.IsNullOrEmpty(outputFile))
                throw new BaselineException(Localization.Baseline_Core.ErrorOutputFolderNotSpecified);
            ESRI_generate.UnGenerate(fc, null, outputFile, null, true);
            sys.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Exported featureclass {0} to folder {1}", fc.AliasName, outputFile));          
            sys.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Function successfully finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));          
            sys.Log.FinishFunctionLogger();
        }
        #endregion
    }
}
