/*
 * Merges a land variant and a sea variant into one new variant. Both variants are first clipped by
 * the same feature class. The receiving variant (sea for land-to-sea, land for sea-to-land) is
 * clipped into outputPath/outputName, and the other is clipped into a temporary folder under
 * baseline_temp_data. MergeLandToSea or MergeSeaToLand then reprojects that other copy, turns it
 * into a measure, writes it as the only entry of the receiving variant's measure list, and
 * assimilates it there. The temporary folder is removed afterwards unless SaveIntermediate is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Core.Data;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic.Assimilation;
using Baseline.Logic.Processing;
using Baseline.Logic.Properties;
using Baseline.Logic.Util;
using log4net;
using ArcGIS.Desktop.Internal.Framework.Controls;

namespace Baseline.Logic.Logic;

public static class MergeLogic
{
    /// <summary>
    /// Merges two baseline variants together
    /// </summary>
    /// <param name="log">Logger</param>
    /// <param name="landVariant">The land variant to merge</param>
    /// <param name="seaVariant">The sea variant to merge</param>
    /// <param name="landToSea">True for merge from land to sea, false for merge from sea to land</param>
    /// <param name="clipFeatureclass">Featureclass to clip the variants with</param>
    /// <param name="outputPath">The output path for the new merged variant, folder is created if not exist</param>
    /// <param name="outputName">The output filename for the new merged variant</param>
    public static async Task<Variant?> Merge(ILog log, Variant landVariant, Variant seaVariant, bool landToSea, FeatureClass clipFeatureclass, string outputPath, string outputName)
    {
        // Every early return after the DebugInfo is created calls debug.Stop first, so timing is
        // closed on each exit path.
        log.SetLast();

        if (outputPath == null || outputPath == string.Empty) // Check if no output path is given
        {
            log.Message("Failed to merge, no output path specified");
            return null; // Abort the merge
        }

        if (outputName == null || outputName == string.Empty) // Check if no output name is given
        {
            log.Message("Failed to merge, no output name specified");
            return null; // Abort the merge
        }

        if (clipFeatureclass == null) // Check if no clip feature is given
        {
            log.Message("Failed to merge, no clip feature specified");
            return null; // Abort the merge
        }

        var direction = landToSea ? "land to sea" : "sea to land";

        log.Message($"Merging {landVariant.Name} and {seaVariant.Name} from {direction}", MessageType.Info);

        var debug = new DebugInfo(log, $"Merging {landVariant.Name} and {seaVariant.Name}, from {direction}");

        log.Info(string.Format(Messages.FunctionBegin, $"Merging {landVariant.Path} land variant with {seaVariant.Path} sea variant"));
        log.Info($"Merging land variant {landVariant.Name} with sea variant {seaVariant.Name}, from {direction}");
        log.Info("Output directory: " + outputPath);

        string? clippedSeaVariantPath;
        string? clippedLandVariantPath;

        // The receiving variant is clipped first, so if that fails the other variant is never
        // clipped.
        if (landToSea)
        {
            log.Message("Clipping sea variant", MessageType.Info);
            log.Info($"Land to sea, the main output {outputPath} will be the clipped sea variant of {seaVariant}");

            var path = Path.Join(outputPath, outputName);

            clippedSeaVariantPath = await ClipLogic.Clip(log, seaVariant, clipFeatureclass.GetPath().LocalPath, path);

            if (clippedSeaVariantPath == null)
            {
                debug.Stop();
                return null;
            }
            
            log.Message("Clipping land variant", MessageType.Info);
            // Temporary results all sit under outputPath\baseline_temp_data, with names built from
            // outputName, so the cleanup below can find them by that folder.
            var tempPath = Path.Join(outputPath, "baseline_temp_data", "temp_" + outputName + "_land_clip");
            clippedLandVariantPath = await ClipLogic.Clip(log, landVariant, clipFeatureclass.GetPath().LocalPath, tempPath);

            if (clippedLandVariantPath == null)
            {
                debug.Stop();
                return null;
            }
        }
        else
        {
            log.Message("Clipping land variant", MessageType.Info);
            log.Info($"Sea to land, the main output {outputPath} will be the clipped land variant of {landVariant}");

            var outputPathLand = Path.Join(outputPath, outputName);

            clippedLandVariantPath = await ClipLogic.Clip(log, landVariant, clipFeatureclass.GetPath().LocalPath, outputPathLand);

            if (clippedLandVariantPath == null)
            {
                debug.Stop();
                return null;
            }
            log.Message("Clipping sea variant", MessageType.Info);


            var pathSea = Path.Join(outputPath, "baseline_temp_data", "temp_" + outputName + "_sea_clip");

            clippedSeaVariantPath = await ClipLogic.Clip(log, seaVariant, clipFeatureclass.GetPath().LocalPath, pathSea);

            if (clippedSeaVariantPath == null)
            {
                debug.Stop();
                return null;
            }
        }

        // Whatever the direction, the land result goes in as the land argument and the sea result
        // as the sea argument. Each merge method returns the variant that received the data, which
        // is the one written to outputPath/outputName.
        var outputVariant = new Variant(clippedLandVariantPath);
        var clippedSeaVariant = new Variant(clippedSeaVariantPath);

        Variant? merged;
        if (landToSea)
        {
            log.Message("Merging " + outputVariant.Name + " to " + clippedSeaVariant.Name, MessageType.Info);
            merged = await MergeLandToSea(log, outputPath, outputVariant, clippedSeaVariant, outputName);
        }
        else
        {
            log.Message("Merging " + clippedSeaVariant.Name + " to " + outputVariant.Name, MessageType.Info);
            merged = await MergeSeaToLand(log, outputPath, outputVariant, clippedSeaVariant, outputName);
        }

        if (merged == null)
        {
            debug.Stop();
            return null;
        }

        // Each subfolder is deleted on its own. The temporary folder itself is only deleted
        // recursively when all of them were removed, otherwise a warning is shown and the remains
        // are left for inspection.
        if (!LocalSettings.Instance.SaveIntermediate)
        {
            var success = true;
            var tempDirectory = new DirectoryInfo(Path.Join(outputPath, "baseline_temp_data"));

            foreach (var subDirectory in tempDirectory.GetDirectories())
            {
                if (!DirectoryLogic.DeleteDirectory(log, subDirectory.FullName))
                {
                    success = false;
                }
            }

            if (!success)
            {
                log.Message("Failed to remove all/some temporary results, check output directory", MessageType.Warning);
            }
            else
            {
                tempDirectory.Delete(true);
            }
        }

        debug.Stop();
        return merged;
    }

    /// <summary>
    /// Brings land data into the sea variant. The land variant is transformed into a temporary
    /// projected copy, then converted into a measure that is checked against the sea variant. That
    /// measure becomes the only entry of the sea variant's measure list and is assimilated. Returns
    /// the sea variant, or null when any step fails.
    /// </summary>
    public static async Task<Variant?> MergeLandToSea(ILog log, string outputDirectory, Variant landVariant, Variant seaVariant, string outputName)
    {
        //Project land variant to sea variant
        var transformed = TransformLogic.LandToSea(log, landVariant, Path.Join(outputDirectory, "baseline_temp_data", "temp_" + outputName + "_projected_land"));
        if (transformed == null)
        {
            return null;
        }

        //Transform to measure
        var measure = DirectoryLogic.VariantToMeasure(log, transformed, Path.Join(outputDirectory, "baseline_temp_data", "temp_" + outputName + "_projected_land_measure"), seaVariant);
        if (measure == null)
        {
            return null;
        }

        var measureList = new List<string>
        {
            measure.Path
        };

        //Set it in the measure list for assimilation
        VariantDataHelper.WriteAndReplaceMeasureList(seaVariant.Path, measureList, "# created from FunctionMergeLandSea");

        //Set surface type to sea, measure is missing the surface attribute
        measure.Surface = SurfaceType.Sea;

        //Assimilate the import variant
        var assimilitionResult = await AssimilationLogic.AssimulateMeasure(log, measure);
        
        if (!assimilitionResult.Succesful)
        {
            return null;
        }
        
        log.Message(assimilitionResult.Message ?? string.Empty, MessageType.Info);

        return seaVariant;
    }

    /// <summary>
    /// Mirrors MergeLandToSea in the other direction. The sea variant is transformed into the
    /// coordinate system of the land geodatabase, converted into a measure against the land
    /// variant, listed as the land variant's only measure, and assimilated with an extra false
    /// argument.
    /// </summary>
    public static async Task<Variant?> MergeSeaToLand(ILog log, string outputDirectory, Variant landVariant, Variant seaVariant, string outputName)
    {
        // The land geodatabase is opened only to read its projection WKT. If the geodatabase or
        // its projection is missing, the string "28992" is passed instead.
        using var landGdb = landVariant.GetGdb();

        //Project sea variant to land variant
        var transformed = TransformLogic.SeaToLand(log, seaVariant, Path.Join(outputDirectory, "baseline_temp_data", "temp_" + outputName + "_projected_sea"), landGdb?.GetProjection()?.Wkt ?? "28992");
        if (transformed == null)
        {
            return null;
        }

        //Transform to measure
        var measure = DirectoryLogic.VariantToMeasure(log, transformed, Path.Join(outputDirectory, "baseline_temp_data", "temp_" + outputName + "_projected_sea_measure"), landVariant);
        if (measure == null)
        {
            return null;
        }

        var measureList = new List<string>
        {
            measure.Path
        };

        //Set it in the measure list for assimilation
        VariantDataHelper.WriteAndReplaceMeasureList(landVariant.Path, measureList, "# created from FunctionMergeLandSea");

        //Set surface type to land, measure is missing the surface attribute
        measure.Surface = SurfaceType.Land;

        //Assimilate the import variant
        var assimilitionResult = await AssimilationLogic.AssimulateMeasure(log, measure, false);

        if (!assimilitionResult.Succesful)
        {
            return null;
        }
        
        log.Message(assimilitionResult.Message ?? string.Empty, MessageType.Info);

        return landVariant;
    }
}
