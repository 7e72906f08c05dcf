using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>
    /// Function to add a new Variant based upon the Template in the AppData folder
    /// </summary>
    public class FunctionAddVariantOrMeasure
    {
        /// <summary>
        /// Create a new variant definitely
        /// </summary>
        /// <param name="uiResult">The UI settings containing following info: variant or measure, sea variant, area path, variant name</param>
        public void Execute(object uiResult)
        {
            if (uiResult == null) return;

            var baselineSystem = BaselineSystem.GetInstance();
            var settings = baselineSystem.Settings;
            // Before a variant exists there is no variant log folder, so this function logs to the
            // configuration path.
            var logPath = baselineSystem.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType?.Name, settings.ConfigPath);
            baselineSystem.Log.Info(EnumLogType.Detail, $@"Function logging now continues at this path: {logPath}");
            baselineSystem.Log.Info(EnumLogType.Function, $@"Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");

            var uiResults = (List<string>)uiResult;

            // variant type is given in this function as string with members "Measure" or "Variant", parsed case insensitive
            VariantType variantType = (VariantType) Enum.Parse(typeof(VariantType), uiResults[0], true);

            // The sea flag must be the text "true" or "false" in any case; any other value throws.
            var seaVariant = Boolean.Parse(uiResults[1]);

            var areaDirectory = uiResults[2];
            if (string.IsNullOrEmpty(areaDirectory)) throw new BaselineException(Baseline_Core.ErrorAreaDirNotSpecified);

            var variantName = uiResults[3];
            if (string.IsNullOrEmpty(variantName)) throw new BaselineException(Baseline_Core.ErrorVariantMeasureNameNotSpecified);

            CreateNewVariantOrMeasure(areaDirectory, variantName, variantType, seaVariant, baselineSystem.Log, settings);
            baselineSystem.Log.Info(EnumLogType.Function, $@"Function successfully finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            baselineSystem.Log.FinishFunctionLogger();
        }

        /// <summary>
        /// Create a new variant or measure definitely
        /// </summary>
        /// <param name="areaDirectoryPath">The area in which to make the variant or measure</param>
        /// <param name="variantName">The name of the variant/measure</param>
        /// <param name="variantType">Variant or measure</param>
        /// <param name="seaVariant">SeaVariant or another variant</param>
        /// <param name="baselineLogger">Needed to log stuff</param>
        /// <param name="settings">Needed to pass the path to the userdefined templates</param>
        public static void CreateNewVariantOrMeasure(string areaDirectoryPath, string variantName, VariantType variantType, bool seaVariant, BaselineLogger baselineLogger, Settings settings)
        {
            if (!VariantDataHelper.IsAreaDir(areaDirectoryPath))
                throw new BaselineException(string.Format(Baseline_Core.ErrorDirNotArea, areaDirectoryPath));

            var variantPath = Path.Combine(areaDirectoryPath, variantName);
            // An existing folder with the same name is never reused or merged; creation stops with
            // an error.
            if (Directory.Exists(variantPath))
                throw new BaselineException(string.Format(Baseline_Core.ErrorVariantMeasureExist, variantPath));

            DirectoryInfo areaDirInfo = new DirectoryInfo(areaDirectoryPath);
            DirectoryInfo variantDirectory = areaDirInfo.CreateSubdirectory(variantName);

            string sea = seaVariant ? "Sea" : "";
            baselineLogger.Info(EnumLogType.Function, $@"Created {sea} {variantType} '{variantName}' in area stored at '{areaDirInfo.FullName}'");

            // The subdirectory structure is created before the template copy, because measures
            // need the list folder for the empty erase and add lists.
            VariantDataHelper.CreateDataStructure(variantDirectory, variantType);
            baselineLogger.Info(EnumLogType.Function, $@"Created subdirectories for {variantType} '{variantName}' in area stored at '{areaDirInfo.FullName}'");

            // retrieve source database
            DirectoryInfo templateGdb;
            switch (variantType)
            {
                case VariantType.Measure:
                    if (seaVariant)
                        templateGdb = CopyLayerFileAndExtraFiles(variantDirectory, true, settings.UserTemplateMeasureSeaGdbPath);
                    else
                        templateGdb = CopyLayerFileAndExtraFiles(variantDirectory, true, settings.UserTemplateMeasureGdbPath);

                    break;
                case VariantType.Variant:
                    if (seaVariant)
                        templateGdb = CopyLayerFileAndExtraFiles(variantDirectory, false, settings.UserTemplateVariantSeaGdbPath);
                    else
                        templateGdb = CopyLayerFileAndExtraFiles(variantDirectory, false, settings.UserTemplateVariantGdbPath);

                    break;
                default:
                    throw new BaselineException(String.Format(Baseline_Core.ErrorUnknownVariantType, variantType));
            }

            // create gdb
            var newGdb = variantDirectory.CreateSubdirectory(templateGdb.Name);
            IOHelper.CopyDirectory(templateGdb.FullName, newGdb.FullName, true);
            baselineLogger.Info(EnumLogType.Function, $@"Copied template geodatabase '{templateGdb.FullName}' in {variantType} stored at '{variantDirectory.FullName}'");
        }

        /// <summary>
        /// Measures get empty erase and add list files; the returned template directory is the one
        /// given, without any check that it exists.
        /// </summary>
        private static DirectoryInfo CopyLayerFileAndExtraFiles(DirectoryInfo variantDirectory, bool isMeasure, string userTemplateGdbPath)
        {
            if (isMeasure)
            {
                var lijstenFullPath = VariantDataHelper.VariantSubDirectory(variantDirectory.FullName, DataProtocol.Directories.Lijsten);
                IOHelper.CreateFile(Path.Combine(lijstenFullPath.FullName, DataProtocol.Files.EraseList));
                IOHelper.CreateFile(Path.Combine(lijstenFullPath.FullName, DataProtocol.Files.AddList));
            }

            return new DirectoryInfo(userTemplateGdbPath);
        }
    }
}
