/*
 * Reads and writes the plain-text lists that drive a measure: the measure list of a variant, and
 * the append and erase lists of a measure. ReadMeasureList turns each listed path into an absolute
 * path, and GetMeasures then builds a Measure object for each one. ReadAppendList and
 * ReadEraseList check each listed feature class against both the measure and variant geodatabases,
 * and copy classes the variant lacks from the template. Each accepted line becomes a
 * MeasureAction, and any bad line makes the whole list null. WriteAppendList and WriteEraseList
 * write the stored lines of each action back to the measure's list files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ArcGIS.Core.Data;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;
using log4net;

namespace Baseline.Logic.Logic;

public static class MeasureLogic
{
    /// <summary>
    /// Characters stripped from both ends of every list line, so tabs and the carriage return left
    /// by splitting CRLF text on '\n' do not end up in paths or names.
    /// </summary>
    public static readonly char[] TrimChars = { '\t', '\r', ' ' };

    /// <summary>
    /// Builds one Measure per path, in list order, each tied to the given variant. SetLists is
    /// called on each measure before it is added to the result. An empty path list gives an empty
    /// result.
    /// </summary>
    public static List<Measure> GetMeasures(
        ILog log,
        BaselineDirectory variant,
        List<string> measureList)
    {
        var measures = new List<Measure>();

        foreach (var measurePath in measureList)
        {
            var newMeasure = new Measure(measurePath, variant, null);
            newMeasure.SetLists(log);

            measures.Add(newMeasure);
        }

        return measures;
    }

    /// <summary>
    /// Reads the measure list of a variant and returns one absolute path per entry. Blank lines and
    /// lines starting with '#' are skipped. Any exception is logged, and the paths read up to that
    /// point are still returned. A missing list file gives an empty list and a warning.
    /// </summary>
    public static List<string> ReadMeasureList(ILog log, Variant variant)
    {
        var measureList = new List<string>();

        try
        {
            // Path.GetFullPath below resolves relative entries against the current directory, so
            // this makes them relative to the variant folder. For example, with a variant at D:\v,
            // the entry "measures\m1" becomes D:\v\measures\m1, while absolute entries stay as
            // they are. This changes the process-wide current directory.
            Directory.SetCurrentDirectory(variant.Path);

            var measureListPath = Path.Combine(variant.Path, DataProtocol.Directories.MetaInfoLijsten, DataProtocol.Files.MeasureList);

            if (File.Exists(measureListPath))
            {
                using var inputFile = File.OpenText(measureListPath);
                while (inputFile.ReadLine() is { } line)
                {
                    var trimmedLine = line.Trim(TrimChars);

                    if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.StartsWith("#"))
                    {
                        continue;
                    }

                    //Remove comment
                    if (trimmedLine.Contains('#'))
                    {
                        // Cuts an inline comment and the spaces before it, so "a\b  # note"
                        // becomes "a\b".
                        trimmedLine = trimmedLine[..trimmedLine.IndexOf("#", StringComparison.Ordinal)].TrimEnd();
                    }

                    measureList.Add(Path.GetFullPath(trimmedLine));
                }
            }
            else
            {
                log.Warn(variant.Path + " does not exists");
            }
        }
        catch (Exception ex)
        {
            log.Error($"Failed to read measure list with error: {ex}");
        }

        return measureList;
    }

    /// <summary>
    /// Checks each line of the append list against the measure geodatabase, and returns null when
    /// either geodatabase cannot be opened, the list file is missing, or any line names a feature
    /// class the measure lacks. Feature classes missing from the variant are copied from the
    /// template that matches the measure's type and surface before the action is recorded.
    /// </summary>
    public static List<MeasureAction>? ReadAppendList(ILog log, Measure measure, string appendListPath, BaselineDirectory variant)
    {
        log.Info("Reading append list for " + measure.Path);

        var appendList = new List<MeasureAction>();

        // valid is only cleared and never set again, so a single bad line makes the method return
        // null after the whole file has been checked and every problem logged.
        var valid = true;
        var containsBoundary = false;

        using var measureGdb = GeodatabaseHelper.OpenBaselineGdb(measure.Path);

        if (measureGdb == null)
        {
            log.Error("Failed to read measure append list, measure geodatabase does not exists");
            return null;
        }

        using var variantGdb = GeodatabaseHelper.OpenBaselineGdb(variant.Path);

        if (variantGdb == null)
        {
            log.Error("Failed to read measure append list, variant geodatabase does not exists");
            return null;
        }

        if (File.Exists(appendListPath))
        {
            var content = IOHelper.FileToString(appendListPath);
            var inputData = content.Split('\n');
            for (var l = 0; l < inputData.GetLength(0); l++)
            {
                var isRouteBasedFeature = false;
                var isElevationFeature = false;
                var inputLine = inputData[l].Trim(TrimChars);
                if (string.IsNullOrEmpty(inputLine) || inputLine.StartsWith('#'))
                {
                    continue;
                }

                var origInputLine = inputLine;
                // The dataset name is the text after the last '/' or '\'. For example,
                // "x.gdb\roads" gives "roads". When there is no separator, LastIndexOfAny returns
                // -1, so the slice starts at 0 and the whole line is used.
                var datasetName = inputLine[(inputLine.LastIndexOfAny(['/', '\\']) + 1)..];

                // Names ending in "_events" are dropped without a check. elevation_raster is kept
                // as an action with both flags false, and it is not checked against either
                // geodatabase.
                if (datasetName.EndsWith("_events") || datasetName == "elevation_raster") //Ignore _events and elevation_raster feature classes in the append list
                {
                    if (datasetName == "elevation_raster")
                    {
                        appendList.Add(new MeasureAction(inputLine, datasetName, origInputLine, false, false));
                    }

                    continue;
                }

                if (!measureGdb.ContainsFeatureClass(datasetName, false))
                {
                    // An entry "roads" that exists only as "roads_routes" in the measure is
                    // accepted under the suffixed name. The suffix is also added to origInputLine,
                    // so the stored line matches the real class name.
                    if (measureGdb.ContainsFeatureClass(datasetName + "_routes", false))
                    {
                        datasetName += "_routes";
                        origInputLine += "_routes";
                    }
                    else
                    {
                        valid = false;
                        log.Error("Featureclass in append list but not found in measure: " + datasetName);
                        continue;
                    }
                }

                if (!variantGdb.ContainsFeatureClass(datasetName, false))
                {
                    log.Info(@$"Featureclass {datasetName} not found in variant, coping from template");
                    using var templateGdb = GeodatabaseHelper.OpenDatabase(LocalSettings.Instance.GetTemplateDatasetPath(measure.Type, measure.Surface));
                    if (templateGdb != null)
                    {
                        GeoProcessor.CopyFeatureToGeodatabase(log, templateGdb, datasetName, variantGdb);
                    }
                }

                if (datasetName.EndsWith("_routes"))
                {
                    isRouteBasedFeature = true;
                }

                // The elevation flag comes from the protocol's feature dataset for this name,
                // compared without regard to case, and not from the geodatabase itself.
                if (DataProtocol.GetDatasetPropertiesByDatasetName(datasetName).FeatureDatasetName.Equals("elevation", StringComparison.OrdinalIgnoreCase))
                {
                    isElevationFeature = true;
                }

                appendList.Add(new MeasureAction(inputLine, datasetName, origInputLine, isRouteBasedFeature, isElevationFeature));

                if (datasetName == DataProtocol.MeasureBoundary.DatasetName)
                {
                    containsBoundary = true;
                }
            }

            // A missing measure boundary only produces a warning and does not make the list
            // invalid.
            if (!containsBoundary)
            {
                log.Warn(DataProtocol.MeasureBoundary.DatasetName + " not found in append list.");
            }

            if (!valid)
            {
                appendList = null;
            }
        }
        else
        {
            appendList = null;
            log.Error(string.Format(Properties.Messages.ErrorAppendListNotFound, appendListPath, variant.Path));
        }

        return appendList;
    }

    /// <summary>
    /// Checks each line of the erase list: every name must start with "erase_" and must exist in
    /// the measure geodatabase. Each action pairs the erase polygon class with the variant class it
    /// targets. Returns null when either geodatabase cannot be opened, the file is missing, or any
    /// line fails these checks.
    /// </summary>
    public static List<MeasureAction>? ReadEraseList(ILog log, Measure measure, string eraseListPath, BaselineDirectory variant)
    {
        log.Info("Reading erase list for " + measure.Path);

        var eraseList = new List<MeasureAction>();

        var valid = true;

        using var measureGdb = GeodatabaseHelper.OpenBaselineGdb(measure.Path);

        if (measureGdb == null)
        {
            log.Error("Failed to read measure erase list, variant geodatabase does not exists");
            return null;
        }

        using var variantGdb = GeodatabaseHelper.OpenBaselineGdb(variant.Path);

        if (variantGdb == null)
        {
            log.Error("Failed to read measure erase list, variant geodatabase does not exists");
            return null;
        }

        if (File.Exists(eraseListPath))
        {
            var content = IOHelper.FileToString(eraseListPath);
            var inputData = content.Split('\n');

            for (var l = 0; l < inputData.GetLength(0); l++)
            {
                var isRouteBasedFeature = false;
                var isElevationFeature = false;
                var inputLine = inputData[l].Trim(TrimChars);

                if (string.IsNullOrEmpty(inputLine) || inputLine.StartsWith('#'))
                {
                    continue;
                }

                var datasetName = inputLine[(inputLine.LastIndexOfAny(['/', '\\']) + 1)..];

                // The prefix check runs before the "_events" check, so an "_events" name without
                // the prefix still makes the list invalid.
                if (!datasetName.StartsWith("erase_"))
                {
                    valid = false;
                    log.Error(string.Format(Properties.Messages.ErrorFeatureClassNameNotValid, DataProtocol.Files.EraseList, datasetName));
                    continue;
                }

                if (datasetName.EndsWith("_events"))
                {
                    continue;
                }

                if (!measureGdb.ContainsFeatureClass(datasetName, false))
                {
                    valid = false;
                    log.Error("Erase polygon featureclass in list but not found in " + Properties.Messages.Measure + ": " + datasetName);
                    continue;
                }

                // Drops the six-character "erase_" prefix to get the target class in the variant.
                // For example, "erase_roads" becomes "roads".
                var eraseDatasetName = datasetName[6..];

                if (!variantGdb.ContainsFeatureClass(eraseDatasetName, false))
                {
                    // When the variant only holds the route-based version, the target becomes
                    // "roads_routes", and the route flag below is then set.
                    if (variantGdb.ContainsFeatureClass(eraseDatasetName + "_routes", false))
                    {
                        eraseDatasetName += "_routes";
                    }
                    else
                    {
                        log.Info(@$"Featureclass {datasetName} not found in variant, coping from template");
                        using var templateGdb = GeodatabaseHelper.OpenDatabase(LocalSettings.Instance.GetTemplateDatasetPath(measure.Type, measure.Surface));
                        if (templateGdb != null)
                        {
                            GeoProcessor.CopyFeatureToGeodatabase(log, templateGdb, datasetName, variantGdb);
                        }
                    }
                }

                if (eraseDatasetName.EndsWith("_routes"))
                {
                    isRouteBasedFeature = true;
                }

                if (DataProtocol.GetDatasetPropertiesByDatasetName(eraseDatasetName).FeatureDatasetName.Equals("elevation", StringComparison.OrdinalIgnoreCase))
                {
                    isElevationFeature = true;
                }

                eraseList.Add(new MeasureAction(inputLine, datasetName, eraseDatasetName, isRouteBasedFeature, isElevationFeature));
            }

            //In the case of anything invalid, do not go any further
            if (!valid)
            {
                eraseList = null;
            }
        }
        else
        {
            eraseList = null;
            log.Error(string.Format(Properties.Messages.ErrorEraseListNotFound, eraseListPath, variant.Path));
        }

        return eraseList;
    }

    /// <summary>
    /// Rewrites the measure's erase list file from the stored lines of its actions. The old file is
    /// deleted first, so a null EraseList leaves no file at all, while an empty list leaves an
    /// empty file.
    /// </summary>
    public static void WriteEraseList(Measure measure)
    {
        var path = Path.Join(measure.Path, DataProtocol.Directories.MetaInfoLijsten, DataProtocol.Files.EraseList);

        File.Delete(path);

        if (measure.EraseList == null)
        {
            return;
        }

        using var writer = new StreamWriter(path);
        foreach (var eraseAction in measure.EraseList)
        {
            writer.WriteLine(eraseAction.OriginalLineInFile);
        }
    }

    /// <summary>
    /// Rewrites the measure's append list file. Unlike WriteEraseList, this always creates the
    /// file, which stays empty when AppendList is null.
    /// </summary>
    public static void WriteAppendList(Measure measure)
    {
        var path = Path.Join(measure.Path, DataProtocol.Directories.MetaInfoLijsten, DataProtocol.Files.AddList);

        if (File.Exists(path))
        {
            File.Delete(path);
        }

        using var writer = new StreamWriter(path);
        if (measure.AppendList != null)
        {
            foreach (var appendAction in measure.AppendList)
            {
                writer.WriteLine(appendAction.OriginalLineInFile);
            }
        }
    }
}
