/*
 * Keeps four compare settings in the appSettings section of a mapped exe configuration file. The
 * constructor creates that file with default values if it is missing, or opens it if it exists,
 * and then loads every field from it. Each property setter updates its field and at once writes
 * the new value back to disk through SaveSetting. Refresh opens the file again and reloads the
 * fields, so changes made on disk by others become visible. The config object must be open before
 * any value is read or saved, which the constructor guarantees.
 */
using System;
using System.Configuration;
using System.IO;

namespace Baseline
{
    /// <summary>
    /// CompareSettings class met settings voor Baseline
    /// </summary>
    public class CompareSettings
    {
        private string configPath = null;
        private string configFullFileName = null;
        /// <summary>
        /// Assigned by the constructor and replaced by Refresh; SaveSetting skips the write while
        /// it is null.
        /// </summary>
        private Configuration config = null;

        /// <summary>
        /// Path of the configuration file
        /// </summary>
        public string ConfigPath
        {
            get { return configPath; }
        }

        /// <summary>
        /// Each member's ToString() is the appSettings key in the file, so renaming a member
        /// changes the key. Existing files would then yield defaults for the string settings and an
        /// exception for SelectAllTests.
        /// </summary>
        private enum BaselineCompareConfigKey
        {
            SelectAllTests,
            TestDefinitionFile,              
            CompareDir,
            ResultDir
        }


        #region private fields: baseline compare settings        
        private const bool InitSelectAllTests = true;
        private bool selectAllTests;

        private const string InitTestDefinitionFile = "";
        private string testDefinitionFile;

        private const string InitCompareDir = "";
        private string compareDir;

        private const string InitResultDir = "";
        private string resultDir;
        #endregion


        #region public access to fields: baseline compare settings
        /// <summary>
        /// Gets or sets the select all tests.
        /// </summary>
        /// <value>The select all tests.</value>
        public bool SelectAllTests
        {
            get { return selectAllTests; }
            // bool.ToString() writes "True" or "False", which GetBoolValue reads back with
            // bool.Parse.
            set
            {
                selectAllTests = value;
                SaveSetting(BaselineCompareConfigKey.SelectAllTests, value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets the test definition file.
        /// </summary>
        /// <value>The test definition file.</value>
        public string TestDefinitionFile
        {
            get { return testDefinitionFile; }
            set
            {
                testDefinitionFile = value;
                SaveSetting(BaselineCompareConfigKey.TestDefinitionFile, value);
            }
        }

        /// <summary>
        /// Gets or sets the compare dir.
        /// </summary>
        /// <value>The compare dir.</value>
        public string CompareDir
        {
            get { return compareDir; }
            set
            {
                compareDir = value;
                SaveSetting(BaselineCompareConfigKey.CompareDir, value);
            }
        }

        /// <summary>
        /// Gets or sets the result dir.
        /// </summary>
        /// <value>The result dir.</value>
        public string ResultDir
        {
            get { return resultDir; }
            set
            {
                resultDir = value;
                SaveSetting(BaselineCompareConfigKey.ResultDir, value);
            }
        }
        #endregion



        /// <summary>
        /// Initializes a new instance of the <see cref="CompareSettings"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="fileName">Name of the file.</param>
        public CompareSettings(string path, string fileName)
        {            
            configPath = path;
            configFullFileName = Path.Combine(path, fileName);

            // A new file gets all four keys with their defaults, so later SaveSetting calls find
            // every key present.
            if (false == File.Exists(configFullFileName))
            {
                var map = new ExeConfigurationFileMap { ExeConfigFilename = configFullFileName };
                config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

                config.AppSettings.Settings.Add(BaselineCompareConfigKey.SelectAllTests.ToString(), InitSelectAllTests.ToString());
                config.AppSettings.Settings.Add(BaselineCompareConfigKey.TestDefinitionFile.ToString(), InitTestDefinitionFile);
                config.AppSettings.Settings.Add(BaselineCompareConfigKey.CompareDir.ToString(), InitCompareDir);
                config.AppSettings.Settings.Add(BaselineCompareConfigKey.ResultDir.ToString(), InitResultDir);

                // Minimal mode writes only properties that differ from inherited values; false
                // means unmodified sections are not forced into the file.
                config.Save(ConfigurationSaveMode.Minimal, false);
            }
            else
            {
                var map = new ExeConfigurationFileMap();
                // Any failure while opening an existing file is turned into one exception whose
                // message names the file.
                try
                {
                    map.ExeConfigFilename = configFullFileName;
                    config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                }
                catch
                {
                    throw new Exception("Can not open settings file (" + configFullFileName + ")");
                }
            }

            // Unlike the string settings, the boolean has no default: a missing key or a value
            // such as "yes" makes bool.Parse fail, and the constructor throws.
            selectAllTests = GetBoolValue(BaselineCompareConfigKey.SelectAllTests.ToString());
            testDefinitionFile = GetStringValue(BaselineCompareConfigKey.TestDefinitionFile, InitTestDefinitionFile);
            compareDir = GetStringValue(BaselineCompareConfigKey.CompareDir, InitCompareDir);
            resultDir = GetStringValue(BaselineCompareConfigKey.ResultDir, InitResultDir);
        }


        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // RefreshSection works on the application's own configuration, not on this mapped
            // file, so the mapped file is opened again to pick up changes made on disk in the
            // meantime.
            ConfigurationManager.RefreshSection("appSettings");
            var map = new ExeConfigurationFileMap { ExeConfigFilename = configFullFileName };
            config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            
            // Reloaded with the same rules as in the constructor, so a missing or invalid
            // SelectAllTests makes Refresh throw.
            selectAllTests = GetBoolValue(BaselineCompareConfigKey.SelectAllTests.ToString());
            testDefinitionFile = GetStringValue(BaselineCompareConfigKey.TestDefinitionFile, InitTestDefinitionFile);
            compareDir = GetStringValue(BaselineCompareConfigKey.CompareDir, InitCompareDir);
            resultDir = GetStringValue(BaselineCompareConfigKey.ResultDir, InitResultDir);
        }
        
        /// <summary>
        /// Writes one key and saves the file immediately. If the key was removed from the file by
        /// hand, the indexer yields null and the assignment throws a NullReferenceException.
        /// </summary>
        private void SaveSetting(BaselineCompareConfigKey baselineCompareConfigKey, string settingsKeyValue)
        {
            if (null != config)
            {
                config.AppSettings.Settings[baselineCompareConfigKey.ToString()].Value = settingsKeyValue;
                config.Save(ConfigurationSaveMode.Minimal, false);
            }
        }

        private string GetStringValue(BaselineCompareConfigKey baselineCompareConfigKey, string defaultValue)
        {
            try
            {
                // A missing key makes the indexer return null, and reading .Value throws; the
                // catch turns this into defaultValue. For example, a file without CompareDir gives
                // "".
                return config.AppSettings.Settings[baselineCompareConfigKey.ToString()].Value;
            }
            catch
            {
                return defaultValue;
            }
        }

        private int GetIntegerValue(string key)
        {
            try
            {
                // int.Parse fails on an empty value as well as a missing one, and both cases end
                // in the same exception naming the key and the file.
                return int.Parse(config.AppSettings.Settings[key].Value);
            }
            catch
            {
                throw new Exception("Fout tijdens lezen van instelling: " + key + " in " + configFullFileName);
            }
        }

        private double GetDoubleValue(string key)
        {
            try
            {
                // double.Parse uses the current culture, so a stored "1.5" may be read as 1.5 or
                // fail, depending on the machine's decimal separator.
                return double.Parse(config.AppSettings.Settings[key].Value);
            }
            catch
            {
                throw new Exception("Fout tijdens het lezen van instelling : " + key + " in " + configFullFileName);
            }
        }

        private bool GetBoolValue(string key)
        {
            try
            {
                return bool.Parse(config.AppSettings.Settings[key].Value);
            }
            catch
            {
                throw new Exception("Fout tijdens het lezen van instelling : " + key + " in " + configFullFileName);
            }
        }
    }
}
