/*
 * Creates, copies and deletes Baseline variant and measure directories. CreateTemplate is the
 * shared path: CreateStructure builds the folder layout and saves a fresh status, then the
 * template geodatabase for the type and surface is copied in and the Baseline geodatabase is
 * created or opened. Measures also receive empty erase and add lists. The variant and measure
 * factories wrap that path, and VariantToMeasure then fills the new measure by running the
 * Variant2Measure Python tool. Copies duplicate a folder and carry over the in-memory lists, and
 * deletion removes the geodatabase through GeoTools before clearing the folder contents.
 */
using System.Collections.Generic;
using System.IO;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using Baseline.Logic.Protocol;
using Baseline.Logic.PythonManager;
using Baseline.Logic.Util;
using log4net;
using Messages = Baseline.Logic.Properties.Messages;

namespace Baseline.Logic.Logic
{
    /// <summary>
    /// A class for some handy calls on Baseline directories.
    /// </summary>
    public static class DirectoryLogic
    {
        /// <summary>
        /// Takes a variant and it's measures and stacks it onto a measure, constructionally alikes one of both (variant,measure).
        /// </summary>
        /// <param name="log"></param>
        /// <param name="variant"></param>
        /// <param name="outputPath"></param>
        /// <param name="measureVariant"></param>
        /// <returns></returns>
        public static Measure? VariantToMeasure(ILog log, Variant variant, string outputPath, BaselineDirectory measureVariant)
        {
            log.Info(string.Format(Messages.FunctionBegin, "Converting variant " + variant.Path + " to measure " + outputPath));
            // The empty measure takes the source variant's surface type and is created with
            // overwrite set.
            var measure = CreateEmptyMeasure(log, outputPath, measureVariant, variant.Surface, true);
            if (measure == null)
            {
                return null;
            }

            log.Info("Running pythontool Variant2Measure");
            // The tool receives the source variant path and the new measure path, and .Result
            // blocks the calling thread until it finishes. On a null or failed result null is
            // returned, but the measure folder created above stays on disk.
            var result = PythonManager.PythonManager.RunAsync(log, "Variant2Measure", new List<string>() { variant.Path, measure.Path }, PythonManager.PythonManager.OverrideOutput).Result;
            if (result == null || result.IsFailed)
            {
                return null;
            }

            return measure;
        }

        public static Measure? CreateEmptyMeasure(ILog log, string outputPath, BaselineDirectory variant, SurfaceType surfaceType, bool overwrite = true)
        {
            var done = CreateTemplate(log, outputPath, VariantType.Measure, surfaceType, overwrite);
            if (done == null)
            {
                return null;
            }

            return new Measure(done, variant);
        }

        /// <summary>
        /// Copy a variant including measures
        /// </summary>
        /// <param name="log"></param>
        /// <param name="variant"></param>
        /// <param name="outputPath"></param>
        /// <returns></returns>
        public static Variant CopyVariant(ILog log, Variant variant, string outputPath)
        {
            log.Info("Copying " + variant.Path + " to " + outputPath);
            // On success, MeasureList is assigned from the original variant rather than read from
            // the copied folder.
            if (IOHelper.CopyDirectory(log, variant.Path, outputPath))
            {
                return new Variant(outputPath)
                {
                    MeasureList = variant.MeasureList
                };
            }

            log.Error("Failed to copy variant");
            // Returns null when the copy fails, so callers must check before use.
            return null;
        }

        /// <summary>
        /// Copy a measure
        /// </summary>
        /// <param name="log"></param>
        /// <param name="measure"></param>
        /// <param name="outputPath"></param>
        /// <returns></returns>
        public static Measure CopyMeasure(ILog log, Measure measure, string outputPath)
        {
            log.Info("Copying " + measure.Path + " to " + outputPath);
            if (IOHelper.CopyDirectory(log, measure.Path, outputPath))
            {
                // AppendList and EraseList are assigned from the original measure, not reread from
                // the copied list files.
                return new Measure(outputPath, measure.Variant, measure.Name)
                {
                    AppendList = measure.AppendList,
                    EraseList = measure.EraseList
                };
            }

            log.Error("Failed to copy measure");
            return null;
        }

        /// <summary>
        /// Create a variant or measure,
        /// </summary>
        /// <param name="log"></param>
        /// <param name="outputPath"></param>
        /// <param name="variantType"></param>
        /// <param name="surfaceType"></param>
        /// <param name="overwrite"></param>
        /// <param name="skipMeasureLists">used during cut_imp_area dll to setup+nms once done</param>
        /// <returns></returns>
        public static string CreateTemplate(ILog log, string outputPath, VariantType variantType, SurfaceType surfaceType, bool overwrite = true, bool skipMeasureLists = false)
        {
            log.Info("Creating empty " + surfaceType + " " + variantType + " template at " + outputPath);
            // Structure and status are written before any geodatabase work, which the template
            // copy below relies on.
            var dataStructurePath = CreateStructure(log, outputPath, variantType);
            // If the template copy fails, the structure is kept, an error is logged and an empty
            // geodatabase is created; after a successful copy the copied geodatabase is opened.
            var geoTools = GeoTools.Copy(log, LocalSettings.Instance.GetTemplateDatasetPath(variantType, surfaceType), GeodatabaseHelper.GetPathToBaselineDatabase(outputPath));
            if (geoTools.IsFailed)
            {
                log.Error("Failed to copy templates, using empty geodatabase");
            }
            GeodatabaseHelper.CreateAndOrOpenDatabase(GeodatabaseHelper.GetPathToBaselineDatabase(outputPath));

            // Only measures get list files. skipMeasureLists lets a caller set up a measure
            // without them.
            if (variantType == VariantType.Measure && !skipMeasureLists)
            {
                // create empty measure lists
                var list = VariantDataHelper.VariantSubDirectory(dataStructurePath.FullName, DataProtocol.Directories.Lijsten);
                // Both list files start empty in the measure's lists subfolder.
                IOHelper.CreateFile(Path.Combine(list.FullName, DataProtocol.Files.EraseList));
                IOHelper.CreateFile(Path.Combine(list.FullName, DataProtocol.Files.AddList));
            }

            // Returns the input path unchanged, whatever the outcome of the template copy.
            return outputPath;
        }

        public static Variant CreateVariantFromTemplate(ILog log, string outputPath, SurfaceType surfaceType, bool overwrite = true)
        {
            var template = CreateTemplate(log, outputPath, VariantType.Variant, surfaceType, overwrite);
            if (template == null)
            {
                log.Error("Failed to create template, could not create variant " + outputPath);
                return null;
            }

            return new Variant(template);
        }

        public static Measure CreateMeasureFromTemplate(ILog log, string outputPath, SurfaceType surfaceType, BaselineDirectory measureVariant, bool overwrite = true)
        {
            var template = CreateTemplate(log, outputPath, VariantType.Measure, surfaceType, overwrite);
            if (template == null)
            {
                log.Error("Failed to create template, could not create measure " + outputPath) ;
                return null;
            }

            return new Measure(template, measureVariant);
        }

        private static DirectoryInfo CreateStructure(ILog log, string outputPath, VariantType type)
        {
            var dataStructurePath = new DirectoryInfo(outputPath);
            // Builds the folder layout for the given type, then writes a freshly created status
            // into it.
            VariantDataHelper.CreateDataStructure(dataStructurePath, type);
            var status = MetainfoHelper.GetNewStatus();
            MetainfoHelper.SaveVariantStatus(outputPath, status);
            log.Info("Created data structure for " + outputPath);
            return dataStructurePath;
        }

        public static bool CopyMetainfo(ILog log, string inputVariantPath, string outputVariantPath, string functionName)
        {
            var inputPath = VariantDataHelper.VariantSubDirectory(inputVariantPath, DataProtocol.Directories.MetaInfo);
            var destPath = VariantDataHelper.VariantSubDirectory(outputVariantPath, DataProtocol.Directories.MetaInfo);
            // Copies the metainfo folder with a name map from functionName.log to
            // functionName.old.log. For example, with functionName Clip, the Clip.log entry maps
            // to Clip.old.log.
            if (IOHelper.CopyDirectory(log, inputPath.FullName, destPath.FullName, true, new Dictionary<string, string>
            {
                {functionName + ".log", functionName + ".old.log"}
            }))
            {
                return true;
            }

            log.Error("Failed to copy metainfo of " + inputVariantPath);
            return false;
        }

        public static bool DeleteDirectory(ILog log, string path)
        {
            log.Info("Deleting " + path);
            var gdbPath = GeodatabaseHelper.GetPathToBaselineDatabase(path);
            // The geodatabase is removed through GeoTools first. Only when that succeeds are the
            // remaining contents deleted, so a failed geodatabase delete leaves the other files in
            // place and returns false.
            var geoTools = GeoTools.Delete(log, gdbPath);
            if (!geoTools.IsFailed)
            {
                IOHelper.DeleteDirectoryContents(path);
                return true;
            }

            return false;
        }

        public static bool IsBaselineDirectory(string path)
        {
            // A folder counts as a Baseline directory only if it exists and contains the Baseline
            // geodatabase. Since a file geodatabase is itself a folder, Directory.Exists checks it
            // too.
            if (!Directory.Exists(path))
            {
                return false;
            }

            // return true when database is found
            return Directory.Exists(GeodatabaseHelper.GetPathToBaselineDatabase(path));
        }
    }
}
