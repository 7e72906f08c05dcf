using System;
using System.IO;

namespace Baseline.Core.Tests
{
    /// <summary>
    /// Every test run gets its own user folder (LOCALAPPDATA under Mono is XDG_DATA_HOME), set before BaselineSystem
    /// first starts, so the settings file, templates and log of a run start from nothing.
    /// </summary>
    public static class UserFolder
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "baseline-core-tests-" + Guid.NewGuid().ToString("N"));

        static UserFolder()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
        }

        public static string BaselineFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Settings.BaselineAppDataFolder); }
        }

        /// <summary>Starts the core as the extension does: the system, then its geoprocessor (no map here).</summary>
        public static BaselineSystem Start()
        {
            Directory.CreateDirectory(Root);
            var system = BaselineSystem.GetInstance();
            if (system.GeoProcessor == null) system.GeoProcessor = new GeoProcessor(null);
            return system;
        }

        /// <summary>A new empty folder under the run's root.</summary>
        public static string NewFolder(params string[] parts)
        {
            var path = Path.Combine(Root, Guid.NewGuid().ToString("N").Substring(0, 8));
            foreach (var p in parts) path = Path.Combine(path, p);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>The tests share the BaselineSystem singleton and its user folder, so they run one after the other.</summary>
    [Xunit.CollectionDefinition("BaselineSystem", DisableParallelization = true)]
    public class BaselineSystemCollection { }
}
