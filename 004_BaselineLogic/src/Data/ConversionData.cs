/*
 * Holds the settings for one conversion run: the run id, destination and SWAN file paths, depth
 * option, named return flags, the interpolation switch and a clip feature class.
 */
using ArcGIS.Core.Data;
using System.Collections.Generic;

namespace Baseline.Logic.Data;

/// <summary>
/// A modal for exchanging the data from the preprocessor to the converter.
/// </summary>
public class ConversionData
{
    public string RunId { get; set; }

    public string RoosterDestinationPath { get; set; } = string.Empty;

    public string SwanFilePath { get; set; } = string.Empty;

    public string DepthOption { get; set; } = string.Empty;

    public Dictionary<string, bool> ReturnItems { get; set; }

    public bool ElevationInterpolation { get; set; }

    public FeatureClass ClipFeatureClass { get; set; }

    public ConversionData(string runId, FeatureClass clipFeatureClass)
    {
        RunId = runId;
        // ReturnItems starts empty so flags can be added straight away, and the path and option
        // strings default to empty rather than null.
        ReturnItems = new Dictionary<string, bool>();
        ClipFeatureClass = clipFeatureClass;
    }
}
