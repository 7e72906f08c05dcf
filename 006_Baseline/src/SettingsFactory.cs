/*
 * Each call builds a new instance for the per-user folder LocalApplicationData\Baseline, so the
 * file is opened, or for Settings created with defaults, on every call. The two methods differ
 * only in the type built and the file name.
 */
using System;

namespace Baseline
{
    public class SettingsFactory
    {
        public Settings GetSettings()
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" +
                                 Settings.BaselineAppDataFolder;
            var settings = new Settings(appDataPath, "Baseline.user.config");
            return settings;
        }
        
        public CompareSettings GetCompareSettings()
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" +
                                 Settings.BaselineAppDataFolder;
            var compareSettings = new CompareSettings(appDataPath, "BaselineCompare.user.config");
            return compareSettings;
        }
    }
}
