/*
 * Keeps per-user settings in a .NET appSettings configuration file and derives file paths from
 * them. The constructor fixes the template folders under LocalApplicationData\Baseline\Template.
 * It then either creates the file at path\fileName with every key set and saved, or opens the
 * existing file. In both cases AssignPropertiesToSettings copies each key into a field, falling
 * back to a default when the key is absent. Property setters write through SaveSetting, which
 * changes an existing key and saves the file at once. Path properties join a template folder, or
 * the assembly folder, with a configured file name.
 */
using System;
using System.IO;
using System.Configuration;

namespace Baseline
{
    public partial class Settings
    {
        private readonly string _configPath;
        private readonly Configuration _config;

        /// <summary>
        /// Each member's name, via ToString, is the appSettings key. Renaming a member changes the
        /// key that is read and written, so existing files fall back to the default for that entry.
        /// </summary>
        private enum BaselineConfigKey
        {
            Version,
            DataDirectory,
            LogFormat,
            ActiveVariant,
            MeasureLayer,
            VariantLayer,
            MeasureSeaLayer,
            VariantSeaLayer,
            TemplateGdb,
            EcotopeTranslationFile,
            SobekProfileTemplateFile,
            BaswaqRgfInputFile,
            BaswaqExecutable,
            BaswaqBodemhoogteInputFile,
            BaswaqWaquaInputFile,
            BaswaqLogFile,
            BaswaqRgfTemplateGdb,
            BaswaqWaquaTemplateGdb,
            BaswaqWaquaTemplateLayer,
            WaterLevelTemplateLayer,
            Waq2ProfExecutable,
            Waq2ProfInputFile,
            SaveBatchSettingsDefault,
            Projection
        }

        /// <summary>
        /// Defaults used when a key is written for a new file or is missing on read. The file and
        /// folder names are relative and are joined onto template folders by the path properties.
        /// </summary>
        private const string InitVersion = "0";
        private const string InitLogFormat = "plaintext";
        private const string TemplateDir = "Template";

        private const string TemplateMeasureDir = @"measure";
        private const string InitMeasureLayer = @"measure.lyr";
        private const string TemplateVariantDir = @"variant";
        private const string InitVariantLayer = @"variant.lyr";

        private const string TemplateMeasureSeaDir = @"measure_sea";
        private const string InitMeasureSeaLayer = @"measure_sea.lyr";
        private const string TemplateVariantSeaDir = @"variant_sea";
        private const string InitVariantSeaLayer = @"variant_sea.lyr";

        private const string TemplateBaswaqDir = @"baswaq";
        private const string TemplateBaswaqSeaDir = @"baswaq_sea";
        private const string TemplateWaterLevelDir = @"waterhoogte";
        private const string InitTemplateGdb = @"baseline.gdb";
      
        private const string InitEcotopeTranslationFile = "sleutel.asc";

        private const string InitSobekProfileTemplateFile = @"Profile_template.csv";

        private const string InitBaswaqExecutable = @"baswaq.exe";
        private const string InitBaswaqRgfInputFile = @"baswaq_rgf.inv";
        private const string InitBaswaqBodemhoogteInputFile = @"baswaq_bodemhoogte.inv";
        private const string InitBaswaqWaquaInputFile = @"baswaq_waqua.inv";
        private const string InitBaswaqLogFile = @"baswaq.log";
        private const string InitBaswaqRgfTemplateGdb = @"rooster.gdb";
        private const string InitBaswaqWaquaTemplateGdb = @"invoer.gdb";
        private const string InitBaswaqWaquaTemplateLayer = @"invoer.lyr";

        private const string InitWaterLevelTemplateLayer = @"waterhoogte.lyr";

        private const string InitWaq2ProfExecutable = "waq2prof.exe";
        private const string InitWaq2ProfInputFile = "waq2prof.inv";

        private const string InitSaveBatchSettingsDefault = "false";
        private const string InitProjection = "28992";

        private string _version;
        private string _dataDirectory;
        private string _logFormat;
        private string _activeVariantPath;

        /// <summary>
        /// Public fields are filled by AssignPropertiesToSettings. Assigning them changes only this
        /// instance and writes nothing to the config file.
        /// </summary>
        public string MeasureLayerFile;

        /// <summary>
        /// The template folder fields are set once in the constructor and always sit under
        /// LocalApplicationData\Baseline\Template, whatever path is handed to the constructor.
        /// </summary>
        private readonly string _userTemplatePath;
        private readonly string _userTemplateMeasurePath;
        public string UserTemplateVariantPath;
        public string VariantLayerFile;

        public string MeasureSeaLayerFile;
        private readonly string _userTemplateMeasureSeaPath;
        private readonly string _userTemplateVariantSeaPath;
        public string VariantSeaLayerFile;

        private readonly string _userTemplateBaswaqPath;
        private readonly string _userTemplateBaswaqSeaPath;
        private readonly string _userTemplateWaterLevelPath;

        public string TemplateGdb;

        private string _ecotopeTranslationFile;

        private string _baswaqExecutable;
        public string BaswaqRgfInputFile;
        private string _baswaqBodemhoogteInputFile;
        public string BaswaqWaquaInputFile;
        public string BaswaqLogFile;
        public string BaswaqRgfTemplateGdb;
        public string BaswaqWaquaTemplateGdb;
        private string _baswaqWaquaTemplateLayer;

        private string _waterlevelTemplateLayer;
        public string Waq2ProfExecutable;
        public string Waq2ProfInputFile;
        public string SaveBatchSettingsDefault;

        private string _projection;        
        
        #region Settings

        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                // The setter saves the new value but leaves _version unchanged, so the getter
                // returns the loaded value until Refresh re-reads the configuration. DataDirectory
                // and LogFormat behave the same way.
                SaveSetting(BaselineConfigKey.Version, value);
            }
        }

        public string DataDirectory
        {
            get
            {
                return _dataDirectory;
            }
            set
            {                
                SaveSetting(BaselineConfigKey.DataDirectory, value);
            }
        }

        /// <summary>
        /// Fixed folder name under LocalApplicationData. SettingsFactory uses it to locate the
        /// config file, and the constructor uses it to build the template folder.
        /// </summary>
        public static string BaselineAppDataFolder
        {
            get
            {
                return "Baseline";
            }
        }

        public LogFormat LogFormat
        {
            get
            {
                // Parsing ignores case, so the stored default "plaintext" gives PlainText and
                // "xml" gives Xml. A null or unrecognised value throws inside and falls back to
                // PlainText.
                try
                {
                    var logFormat = (LogFormat)Enum.Parse(typeof(LogFormat), _logFormat, true);
                    return logFormat;
                }
                catch (Exception)
                {
                    return LogFormat.PlainText;
                }
            }
            set
            {
                // Stores the enum name, for example "Xml", which the getter parses back.
                SaveSetting(BaselineConfigKey.LogFormat, value.ToString());
            }
        }

        public string ActiveVariantPath
        {
            get
            {
                return _activeVariantPath;
            }
            set
            {
                // This setter updates the field before saving, so the getter reflects the change
                // at once, even if SaveSetting then throws.
                _activeVariantPath = value;
                SaveSetting(BaselineConfigKey.ActiveVariant, value);    
            }
        }

        public string UserTemplateMeasureGdbPath
        {
            get
            {
                // With defaults this gives <LocalAppData>\Baseline\Template\measure\baseline.gdb.
                // Path.Combine returns the second part unchanged when it is rooted, so an absolute
                // name in the config overrides the template folder.
                return Path.Combine(_userTemplateMeasurePath, TemplateGdb);
            }
        }

        public string MeasureLayerFilePath
        {
            get
            {
                return Path.Combine(_userTemplateMeasurePath, MeasureLayerFile);
            }
        }

        public string UserTemplateVariantGdbPath
        {
            get
            {
                return Path.Combine(UserTemplateVariantPath, TemplateGdb);
            }
        }

        public string VariantLayerFilePath
        {
            get
            {
                return Path.Combine(UserTemplateVariantPath, VariantLayerFile);
            }
        }

        public string UserTemplateMeasureSeaGdbPath
        {
            get
            {
                // The sea paths reuse the same TemplateGdb name as the land paths and differ from
                // them only in folder, measure_sea or variant_sea.
                return Path.Combine(_userTemplateMeasureSeaPath, TemplateGdb);
            }
        }

        public string UserTemplateVariantSeaGdbPath
        {
            get
            {
                return Path.Combine(_userTemplateVariantSeaPath, TemplateGdb);
            }
        }

        public string MeasureSeaLayerFilePath
        {
            get
            {
                return Path.Combine(_userTemplateMeasureSeaPath, MeasureSeaLayerFile);
            }
        }

        public string VariantSeaLayerFilePath
        {
            get
            {
                return Path.Combine(_userTemplateVariantSeaPath, VariantSeaLayerFile);
            }
        }

        /// <summary>
        /// Fixed name, not read from the config, so UserInputModuleGdbPath always ends in
        /// Template\scriptTemplate.gdb.
        /// </summary>
        public string InputModuleGdb
        {
            get
            {
                return "scriptTemplate.gdb";
            }
        }

        public string UserInputModuleGdbPath
        {
            get
            {
                return Path.Combine(_userTemplatePath, InputModuleGdb);
            }
        }

        public string TemplateEcotopeTranslationFileFullName
        {
            get
            {
                return Path.Combine(_userTemplatePath, _ecotopeTranslationFile);
            }
        }
   
        public string BaswaqExecutableFullName
        {
            get
            {
                // Executables resolve against the folder of the running assembly rather than the
                // user template folder, for example <assembly folder>\baswaq.exe with the default
                // name.
                return Path.Combine(SystemHelper.AssemblyDir, _baswaqExecutable);
            }
        }

        public string BaswaqBodemhoogteInputFileFullName
        {
            get
            {
                return Path.Combine(_userTemplateBaswaqPath, _baswaqBodemhoogteInputFile);
            }
        }

        public string UserTemplateBaswaqRgfGdbPath
        {
            get
            {
                return Path.Combine(_userTemplateBaswaqPath, BaswaqRgfTemplateGdb);
            }
        }

        public string UserTemplateBaswaqWaquaGdbPath
        {
            get
            {
                return Path.Combine(_userTemplateBaswaqPath, BaswaqWaquaTemplateGdb);
            }
        }

        public string UserTemplateBaswaqWaquaLayerPath
        {
            get
            {
                return Path.Combine(_userTemplateBaswaqPath, _baswaqWaquaTemplateLayer);
            }
        }

        public string UserTemplateBaswaqWaquaSeaGdbPath
        {
            get
            {
                // The Baswaq sea paths combine the same gdb names as the land paths with the
                // baswaq_sea folder.
                return Path.Combine(_userTemplateBaswaqSeaPath, BaswaqWaquaTemplateGdb);
            }
        }

        public string UserTemplateBaswaqRgfSeaGdbPath
        {
            get
            {
                return Path.Combine(_userTemplateBaswaqSeaPath, BaswaqRgfTemplateGdb);
            }
        }

        public string WaterLevelTemplateLayerPath
        {
            get
            {
                return Path.Combine(_userTemplateWaterLevelPath, _waterlevelTemplateLayer);
            }
        }

        public string Waq2ProfExecutableFullName
        {
            get
            {
                // This reads the public field, so a name assigned in code is used here without
                // ever being saved.
                return Path.Combine(SystemHelper.AssemblyDir, Waq2ProfExecutable);
            }
        }

        public string Projection
        {
            get
            {
                return _projection;
            }
            set
            {
                // Like ActiveVariantPath, the field is updated before saving, so the getter sees
                // the new value immediately.
                _projection = value;
                SaveSetting(BaselineConfigKey.Projection, value);
            }
        }
        #endregion Settings

        /// <summary>
        /// path is the folder holding the config file and fileName is its name. Only the config
        /// file location comes from the arguments; the template folders do not.
        /// </summary>
        public Settings(string path, string fileName)
        {
            // Joined with a literal backslash, so the result is a Windows-style path.
            string applicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                                       "\\" + BaselineAppDataFolder;
            _configPath = path;
            string fullFileName = Path.Combine(path, fileName);
           
            _userTemplatePath = Path.Combine(applicationDataPath, TemplateDir);
            _userTemplateMeasurePath = Path.Combine(_userTemplatePath, TemplateMeasureDir);
            UserTemplateVariantPath = Path.Combine(_userTemplatePath, TemplateVariantDir);

            _userTemplateBaswaqPath = Path.Combine(_userTemplatePath, TemplateBaswaqDir);
            _userTemplateBaswaqSeaPath = Path.Combine(_userTemplatePath, TemplateBaswaqSeaDir);
            _userTemplateWaterLevelPath = Path.Combine(_userTemplatePath, TemplateWaterLevelDir);

            _userTemplateMeasureSeaPath = Path.Combine(_userTemplatePath, TemplateMeasureSeaDir);
            _userTemplateVariantSeaPath = Path.Combine(_userTemplatePath, TemplateVariantSeaDir);
            // For a missing file, the mapped configuration is opened for a path that does not yet
            // exist, filled with every key and saved, which creates the file. SaveSetting needs
            // these entries because it only changes existing keys.
            if (!File.Exists(fullFileName))
            {
                var configFileMap = new ExeConfigurationFileMap { ExeConfigFilename = fullFileName };

                _config = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);

                // _version, _dataDirectory and _activeVariantPath have not been assigned yet and
                // are still null here. These three keys therefore start without an Init constant.
                _config.AppSettings.Settings.Add(BaselineConfigKey.Version.ToString(), _version);
                _config.AppSettings.Settings.Add(BaselineConfigKey.DataDirectory.ToString(), _dataDirectory);
                _config.AppSettings.Settings.Add(BaselineConfigKey.LogFormat.ToString(), InitLogFormat);
                _config.AppSettings.Settings.Add(BaselineConfigKey.ActiveVariant.ToString(), _activeVariantPath);
                _config.AppSettings.Settings.Add(BaselineConfigKey.MeasureLayer.ToString(), InitMeasureLayer);
                _config.AppSettings.Settings.Add(BaselineConfigKey.VariantLayer.ToString(), InitVariantLayer);
                _config.AppSettings.Settings.Add(BaselineConfigKey.MeasureSeaLayer.ToString(), InitMeasureSeaLayer);
                _config.AppSettings.Settings.Add(BaselineConfigKey.VariantSeaLayer.ToString(), InitVariantSeaLayer);
                _config.AppSettings.Settings.Add(BaselineConfigKey.TemplateGdb.ToString(), InitTemplateGdb);
                _config.AppSettings.Settings.Add(BaselineConfigKey.EcotopeTranslationFile.ToString(), InitEcotopeTranslationFile);
                _config.AppSettings.Settings.Add(BaselineConfigKey.SobekProfileTemplateFile.ToString(),
                                                 InitSobekProfileTemplateFile);
                _config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqExecutable.ToString(), InitBaswaqExecutable);
                _config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqRgfInputFile.ToString(), InitBaswaqRgfInputFile);
                _config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqBodemhoogteInputFile.ToString(),
                                                 InitBaswaqBodemhoogteInputFile);
                _config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqWaquaInputFile.ToString(),
                                                 InitBaswaqWaquaInputFile);
                _config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqLogFile.ToString(), InitBaswaqLogFile);
                _config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqRgfTemplateGdb.ToString(),
                                                 InitBaswaqRgfTemplateGdb);
                _config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqWaquaTemplateGdb.ToString(),
                                                 InitBaswaqWaquaTemplateGdb);
                _config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqWaquaTemplateLayer.ToString(),
                                                 InitBaswaqWaquaTemplateLayer);
                _config.AppSettings.Settings.Add(BaselineConfigKey.WaterLevelTemplateLayer.ToString(),
                                                 InitWaterLevelTemplateLayer);
                _config.AppSettings.Settings.Add(BaselineConfigKey.Waq2ProfExecutable.ToString(), InitWaq2ProfExecutable);
                _config.AppSettings.Settings.Add(BaselineConfigKey.Waq2ProfInputFile.ToString(), InitWaq2ProfInputFile);
                _config.AppSettings.Settings.Add(BaselineConfigKey.SaveBatchSettingsDefault.ToString(),
                                                 InitSaveBatchSettingsDefault);
                _config.AppSettings.Settings.Add(BaselineConfigKey.Projection.ToString(), InitProjection);
                // Saving writes the new file to disk; without this call the defaults would exist
                // only in memory.
                _config.Save(ConfigurationSaveMode.Minimal, false);
            }
            else
            {
                var configFileMap = new ExeConfigurationFileMap();

                try
                {
                    configFileMap.ExeConfigFilename = fullFileName;
                    _config = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
                }
                catch
                {
                    // Any failure opening an existing file becomes a plain Exception naming the
                    // file. The original exception is not attached as an inner exception.
                    throw new Exception(@"Can not open settings file (" + fullFileName + @")");
                }

            }

            // This runs in both branches, so the fields always come from the configuration object,
            // including values just written for a new file.
            AssignPropertiesToSettings();
            
        }

        /// <summary>
        /// Copies each key into its field, with the second argument used when a key is missing.
        /// DataDirectory and ActiveVariant pass their current field as the fallback, so a missing
        /// key keeps the earlier value on Refresh and stays null on first load.
        /// </summary>
        private void AssignPropertiesToSettings()
        {
            _version = GetStringValue(BaselineConfigKey.Version, InitVersion);
            _dataDirectory = GetStringValue(BaselineConfigKey.DataDirectory, _dataDirectory);
            _logFormat = GetStringValue(BaselineConfigKey.LogFormat, InitLogFormat);
            _activeVariantPath = GetStringValue(BaselineConfigKey.ActiveVariant, _activeVariantPath);
            MeasureLayerFile = GetStringValue(BaselineConfigKey.MeasureLayer, InitMeasureLayer);
            VariantLayerFile = GetStringValue(BaselineConfigKey.VariantLayer, InitVariantLayer);
            MeasureSeaLayerFile = GetStringValue(BaselineConfigKey.MeasureSeaLayer, InitMeasureSeaLayer);
            VariantSeaLayerFile = GetStringValue(BaselineConfigKey.VariantSeaLayer, InitVariantSeaLayer);
            TemplateGdb = GetStringValue(BaselineConfigKey.TemplateGdb, InitTemplateGdb);
            _ecotopeTranslationFile = GetStringValue(BaselineConfigKey.EcotopeTranslationFile, InitEcotopeTranslationFile);
            _baswaqExecutable = GetStringValue(BaselineConfigKey.BaswaqExecutable, InitBaswaqExecutable);
            BaswaqRgfInputFile = GetStringValue(BaselineConfigKey.BaswaqRgfInputFile, InitBaswaqRgfInputFile);
            _baswaqBodemhoogteInputFile = GetStringValue(BaselineConfigKey.BaswaqBodemhoogteInputFile, InitBaswaqBodemhoogteInputFile);
            BaswaqWaquaInputFile = GetStringValue(BaselineConfigKey.BaswaqWaquaInputFile, InitBaswaqWaquaInputFile);
            BaswaqLogFile = GetStringValue(BaselineConfigKey.BaswaqLogFile, InitBaswaqLogFile);
            BaswaqRgfTemplateGdb = GetStringValue(BaselineConfigKey.BaswaqRgfTemplateGdb, InitBaswaqRgfTemplateGdb);
            BaswaqWaquaTemplateGdb = GetStringValue(BaselineConfigKey.BaswaqWaquaTemplateGdb, InitBaswaqWaquaTemplateGdb);
            _baswaqWaquaTemplateLayer = GetStringValue(BaselineConfigKey.BaswaqWaquaTemplateLayer, InitBaswaqWaquaTemplateLayer);
            _waterlevelTemplateLayer = GetStringValue(BaselineConfigKey.WaterLevelTemplateLayer, InitWaterLevelTemplateLayer);
            Waq2ProfExecutable = GetStringValue(BaselineConfigKey.Waq2ProfExecutable, InitWaq2ProfExecutable);
            Waq2ProfInputFile = GetStringValue(BaselineConfigKey.Waq2ProfInputFile, InitWaq2ProfInputFile);
            SaveBatchSettingsDefault = GetStringValue(BaselineConfigKey.SaveBatchSettingsDefault, InitSaveBatchSettingsDefault);
            _projection = GetStringValue(BaselineConfigKey.Projection, InitProjection);
        }
        
        /// <summary>
        /// Returns the folder passed to the constructor, not the full file name.
        /// </summary>
        public string ConfigPath
        {
            get
            {
                return _configPath;
            }
        }

        public void Refresh()
        {
            // RefreshSection drops ConfigurationManager's cached appSettings section. The
            // following AssignPropertiesToSettings re-reads every key from _config, so values
            // saved by setters since construction reach the fields.
            ConfigurationManager.RefreshSection("appSettings"); 
            AssignPropertiesToSettings();
        }

        #region Private methodes
        /// <summary>
        /// Update a instance-settings to given value
        /// </summary>
        /// <param name="settingsKeyValue">The key-value for app.config </param>
        private void SaveSetting(BaselineConfigKey baselineConfigKey, string settingsKeyValue)
        {
            try
            {
                // For a key the file lacks, the indexer yields null and .Value throws, and the
                // catch reports that key; the entry is never added. Each call saves the whole
                // file, so setting several properties writes it several times.
                _config.AppSettings.Settings[baselineConfigKey.ToString()].Value = settingsKeyValue;
                _config.Save(ConfigurationSaveMode.Minimal, false);
            }
            catch (Exception)
            {
                throw new BaselineException("Writing config key setting '" + baselineConfigKey + "' failed. Make sure this entry is present in config file (c:\\Users\\<your username>\\AppData\\Local\\Baseline\\Baseline.user.config)");
            }
        }

        /// <summary>
        /// Returns the string-value for a specifieded instance-key
        /// </summary>
        /// <param name="baselineConfigKey">The key</param>		
        /// <returns>The value as a string</returns>
        private string GetStringValue(BaselineConfigKey baselineConfigKey, string defaultValue)
        {
            string value;
            try
            {
                // A missing key makes the indexer yield null and .Value throw, and the catch
                // returns defaultValue. A key that is present is returned as stored, even if it is
                // empty.
                value = _config.AppSettings.Settings[baselineConfigKey.ToString()].Value;
            }
            catch
            {
                return defaultValue;
            }
            return value;
        }
        #endregion Private methodes
    }
}
