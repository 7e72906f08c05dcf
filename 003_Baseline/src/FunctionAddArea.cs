/*
 * Creates a new area folder inside a data directory chosen in the UI, checking the input before
 * any folder is made. Execute expects uiResult to be a List<string> with the data directory at
 * index 0 and the area name at index 1. A function log is opened at the start and closed only at
 * the end of a successful run; each check that fails throws a BaselineException before that point.
 * When the data directory is empty or differs from the one in the settings, the settings are
 * pointed at it before the area folder is created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Baseline.Localization;

namespace Baseline
{
    public class FunctionAddArea
    {
        public void Execute(Object uiResult)
        {
            // A null result returns before the function logger is activated, so nothing is logged
            // for a cancelled call.
            if (uiResult == null) return;

            var baseline = BaselineSystem.GetInstance();
            var settings = baseline.Settings;

            // Configure log
            string logPath = baseline.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name, settings.ConfigPath);
            baseline.Log.Info(EnumLogType.Functional, $@"Function logging now continues at this path: {logPath}");
            baseline.Log.Info(EnumLogType.General, $"Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");

            // The cast throws if uiResult is not a List<string>, and indexes 0 and 1 must both be
            // present.
            var input = (List<string>)uiResult;

            string pathDataDir = input[0];
            if (string.IsNullOrEmpty(pathDataDir))
            {
                throw new BaselineException(Baseline_Core.ErrorDataDirNotSpecified);
            }

            string areaName = input[1];
            if (string.IsNullOrEmpty(areaName))
            {
                throw new BaselineException(Baseline_Core.ErrorAreaNameNotSpecified);
            }

            string newDirPath = Path.Combine(pathDataDir, areaName);
            // The area is rejected if its folder already exists, before the data directory itself
            // is inspected.
            if(Directory.Exists(newDirPath))
            {
                throw new BaselineException(string.Format(Baseline_Core.ErrorAreaDirExists, newDirPath));
            }

            // Only the Invalid state aborts; Empty and NotEqual both make this path the new
            // settings.DataDirectory, and any other state leaves the settings unchanged.
            switch ( VariantDataHelper.CheckDataDir(pathDataDir) )
            {
                case DataDirState.Invalid:
                    throw new BaselineException(Baseline_Core.ErrorInvalidDataDir);
                case DataDirState.Empty:
                case DataDirState.NotEqual:
                    baseline.Log.Info(EnumLogType.General, $"Data directory changed from '{settings.DataDirectory}' to '{pathDataDir}'");
                    settings.DataDirectory = pathDataDir;
                    break;
            }

            var dataInfo = new DirectoryInfo(pathDataDir);
            baseline.Log.Info(EnumLogType.General, $"Baseline data directory: {pathDataDir}");

            // For example, pathDataDir "D:\data" and areaName "North" give the folder
            // "D:\data\North".
            var areaInfo = dataInfo.CreateSubdirectory(areaName);
            baseline.Log.Info(EnumLogType.General, $"Created area '{areaName}' stored at '{areaInfo.FullName}'");

            baseline.Log.Info(EnumLogType.General, $"Function successfully finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            baseline.Log.FinishFunctionLogger();
        }
    }
}
