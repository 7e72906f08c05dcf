using ArcGIS.Core.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using System;
using System.IO;

namespace Baseline.Logic.Data;

public class BaselineDirectory
{
    public string Path { get; set; }

    public SurfaceType Surface { get; set; } = SurfaceType.Unknown;

    public string Name { get; set; } 

    public string GdbPath { get; set; }

    public VariantType Type { get; set; }

    public bool IsValid { get; set; } = true;

    /// <summary>
    /// The constructor opens the geodatabase to detect the surface type; a missing database leaves
    /// Surface as Unknown and logs a warning.
    /// </summary>
    public BaselineDirectory(string path, VariantType type, string name = null)
    {
        Path = path;
        Name = name ?? System.IO.Path.GetFileName(path);
        Type = type;
        // GdbPath is derived from path before the database is opened, so GetGdb depends on it.
        GdbPath = GeodatabaseHelper.GetPathToBaselineDatabase(path);

        using var baselineGeodatabase = GetGdb();
        Surface = baselineGeodatabase is null ? SurfaceType.Unknown : baselineGeodatabase.GetSurface();

        if (Surface == SurfaceType.Unknown)
        {
            LogLogic.Instance.Warn($"Could not detect surface type of {type} {Name}");
        }
    }

    /// <summary>
    /// Retrieves the Geodatabase from a <see cref="BaselineDirectory"/>.
    /// </summary>
    /// <returns>Null when Geodatabase doesn't exists</returns>
    public Geodatabase GetGdb()
    {
        // Any failure, such as a missing or invalid path, gives null instead of an exception.
        try
        {
            return new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(GdbPath)));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Get the absolute path of <paramref name="file"/> based on name of <see cref="GdbPath"/>.
    /// </summary>
    /// <param name="dataset"></param>
    /// <param name="file"></param>
    /// <returns></returns>
    public string GetPath(string dataset, string file)
    {
        // For example, GdbPath "C:\a.gdb", dataset "ds" and file "fc" give "C:\a.gdb\ds\fc".
        return System.IO.Path.Join(GdbPath, dataset, file);
    }

    /// <summary>
    /// Get the absolute path of <paramref name="file"/> based on name of <see cref="GdbPath"/>.
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public string GetPath(string file)
    {
        return System.IO.Path.Join(GdbPath, file);
    }
}
