/*
 * Holds the add-in's folder and file locations and its user settings in one lazily created
 * instance. On construction it reads the version and install path from the registry, then opens a
 * settings file in the per-user data folder. If that file is missing it is created from the
 * current defaults; if it exists, its values are read back into the properties. Properties with
 * setters write the new value to the file at once, but only for keys already in it. Path members
 * build every location from the local application data folder or the install path, and the
 * template helpers pick subfolders by variant type and surface.
 */
using ArcGIS.Desktop.Core;
using System.Configuration;
using System.IO;

namespace Baseline.Logic.Util;

public class LocalSettings
{
    //Registry settings
    public const string RegistryPathComputer = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quarovan\Baseline";
    public const string RegistryPathUser = @"HKEY_CURRENT_USER\Software\Quarovan\Baseline";

    //Installation paths/files
    public const string SettingsFile = "settings.settings";
    public const string LogFile = "log-file.log";

    //Folders
    public const string InstallFolder = "Baseline";
    public const string QuarovanFolder = "Quarovan";
    /// <summary>
    /// Constant interpolation makes this BaselineUserData.
    /// </summary>
    public const string UserDataFolder = $"{InstallFolder}UserData";
    public const string TemplatesFolder = "templates";
    public const string DefaultTemplatesFolder = "default_templates";
    public const string ToolboxFolder = "toolbox";
    public const string ExecutablesFolder = "executables";
    public const string HelpFolder = "help";

    //Tool settings
    public const string DefaultPythonEnvironment = "arcgispro-py3";
    public const string BaselinePythonEnvironment = "arcgispro-py3-baseline";
    public const string ToolboxName = "BaselineTools.atbx";

    //Config Keys
    private enum BaselineConfigKey
    {
        /// <summary>
        /// Member names, through ToString, are the appSettings keys in the settings file, so
        /// renaming a member leaves any value stored under the old name unread. Not every member is
        /// written by CreateConfig or read by MapConfig.
        /// </summary>
        Version,
        DataDirectory,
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
        Projection,
        SaveIntermediate,
        CloseToolAfterRun
    }

    private static LocalSettings? _instance;
    /// <summary>
    /// Created on first access, so the registry reads and settings file work in the constructor
    /// happen then.
    /// </summary>
    public static LocalSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalSettings();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Stays null if opening the settings file throws. GetValue, SaveValue and Save all check for
    /// null, so the instance then runs on in-memory defaults only.
    /// </summary>
    private Configuration Config { get; }

    public Version? MaxProVersion { get; private set; }
    /// <summary>
    /// Folder names under the templates roots, chosen by GetTemplateFolder and GetTemplateLayerPath
    /// from variant type and surface.
    /// </summary>
    public string Variant { get; private set; } = "variant";
    public string VariantSea { get; private set; } = "variant_sea";
    public string Measure { get; private set; } = "measure";
    public string MeasureSea { get; private set; } = "measure_sea";
    public string Baswaq { get; private set; } = "baswaq";
    public string BaswaqSea { get; private set; } = "baswaq_sea";
    public string VariantLayer { get; private set; } = "variant.lyrx";
    public string VariantSeaLayer { get; private set; } = "variant_sea.lyrx";
    public string MeasureLayer { get; private set; } = "measure.lyrx";
    public string MeasureSeaLayer { get; private set; } = "measure_sea.lyrx";
    public string InputModuleGdb { get; private set; } = "scriptTemplate.gdb";

    /// <summary>
    /// The in-memory value is set before SaveValue, so it takes effect even when the key is absent
    /// from the file and nothing is written.
    /// </summary>
    public string ActiveVariant
    {
        get => activeVariant;
        set
        {
            activeVariant = value;
            SaveValue(BaselineConfigKey.ActiveVariant, value);
        }
    }

    public string DataDirectory
    {
        get => dataDirectory;
        set
        {
            dataDirectory = value;
            SaveValue(BaselineConfigKey.DataDirectory, value);
        }
    }

    /// <summary>
    /// Stored in the file as a decimal string and parsed back with int.TryParse in MapConfig.
    /// </summary>
    public int Projection
    {
        get => projection;
        set
        {
            projection = value;
            SaveValue(BaselineConfigKey.Projection, value.ToString());
        }
    }

    public bool SaveIntermediate
    {
        get => saveIntermediate;
        set
        {
            saveIntermediate = value;
            SaveValue(BaselineConfigKey.SaveIntermediate, value.ToString());
        }
    }

    /// <summary>
    /// Taken from the registry, or "Not installed" when no string value is found, and compared with
    /// ConfigVersion by IsUserDataUpToDate.
    /// </summary>
    public string Version { get; private set; }
    public string InstallationPath { get; private set; }
    public bool CloseToolAfterRun { get; private set; }
    public bool SaveBatchSettingsDefault { get; private set; }

    public static string UserInstallPath => Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), QuarovanFolder, InstallFolder);
    public static string ProgramInstallPath => Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), QuarovanFolder, InstallFolder);
    /// <summary>
    /// Sits beside the install folder, not inside it; for example
    /// LocalApplicationData\Quarovan\BaselineUserData.
    /// </summary>
    public static string UserDataPath => Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), QuarovanFolder,
        UserDataFolder);
    public static string UserQuarovanPath => Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), QuarovanFolder);

    public static string TemplatesPath => Path.Join(UserDataPath, TemplatesFolder);
    public static string DefaultTemplatesPath => Path.Join(UserDataPath, DefaultTemplatesFolder);
    public static string ExecutablesPath => Path.Join(UserDataPath, ExecutablesFolder);
    public static string SettingsPath => Path.Join(UserDataPath, SettingsFile);
    public static string LogFilePath => Path.Join(UserDataPath, LogFile);

    /// <summary>
    /// The archives and the toolbox are read from the install path, while the unpacked templates
    /// and executables live under UserDataPath.
    /// </summary>
    public string InstalledTemplatesPath => Path.Join(InstallationPath, "templates.zip");
    public string InstalledExecutablesPath => Path.Join(InstallationPath, "executables.zip");
    public string ToolboxPath => Path.Join(InstallationPath, ToolboxFolder, ToolboxName);

    public string DefaultInputModuleGdbPath => Path.Join(DefaultTemplatesPath, InputModuleGdb);
    public string InputModuleGdbPath => Path.Join(TemplatesPath, InputModuleGdb);
    /// <summary>
    /// Unlike Waq2ProfExecutablePath below, which resolves under the install path, this executable
    /// resolves under the user data folder.
    /// </summary>
    public string BaswaqExecutablePath => Path.Join(UserDataPath, ExecutablesFolder, BaswaqExecutable);
    public string Waq2ProfExecutablePath => Path.Join(InstallationPath, ExecutablesFolder, Waq2ProfExecutable);

    /// <summary>
    /// Always uses the non-sea Baswaq folder, whatever the surface.
    /// </summary>
    public string BaswaqInvoerLayerFile => Path.Join(TemplatesPath, Baswaq, BaswaqWaquaTemplateLayer);

    /// <summary>
    /// A plain string comparison. When neither registry key holds a string, InstallationPath falls
    /// back to UserInstallPath and this is true. Any difference in case or a trailing separator
    /// makes it false.
    /// </summary>
    public bool IsInstalledLocal => InstallationPath == UserInstallPath;

    public Version MinProVersion { get; private set; } = new(3, 0);

    #region Config Settings (appsettings, Settings.Designer.cs)

    /// <summary>
    /// Empty until MapConfig runs. When the constructor has just created the file it takes the
    /// CreateConfig branch, so this stays empty and IsUserDataUpToDate returns false until Refresh
    /// is called.
    /// </summary>
    public string ConfigVersion { get; private set; } = string.Empty;
    public string TemplateWaterLevelDir { get; private set; } = "waterhoogte";
    public string EcotopeTranslationFile { get; private set; } = "sleutel.asc";
    public string SobekProfileTemplateFile { get; private set; } = "Profile_template.csv";
    public string BaswaqExecutable { get; private set; } = "baswaq.exe";
    public string BaswaqRgfInputFile { get; private set; } = "baswaq_rgf.inv";
    public string BaswaqBodemhoogteInputFile { get; private set; } = "baswaq_bodemhoogte.inv";
    public string BaswaqWaquaInputFile { get; private set; } = "baswaq_waqua.inv";
    public string BaswaqLogFile { get; private set; } = "baswaq.log";
    public string BaswaqRgfTemplateGdb { get; private set; } = "rooster.gdb";
    public string BaswaqWaquaTemplateGdb { get; private set; } = "invoer.gdb";
    public string BaswaqWaquaTemplateLayer { get; private set; } = "invoer.lyrx";

    public string WaterLevelTemplateLayer { get; private set; } = "waterhoogte.lyrx";

    public string Waq2ProfExecutable { get; private set; } = "waq2prof.exe";
    public string Waq2ProfInputFile { get; private set; } = "waq2prof.inv";

    //Saved in user file
    private string activeVariant = string.Empty;
    private string dataDirectory = string.Empty;
    // ReSharper disable once InconsistentNaming
    private int projection = 28992;
    private bool saveIntermediate;

    #endregion Config Settings (appsettings, Settings.Designer.cs)

    public LocalSettings()
    {
        Version = GetRegistryValue(nameof(Version), "Not installed");
        // The default is a string, so T is inferred as string and a registry value of any other
        // type is ignored.
        InstallationPath = GetRegistryValue(nameof(InstallationPath), GetDefaultInstallationPath());

        // Sampled before opening because the branch below depends on whether the file existed
        // beforehand, not on whether the open succeeds.
        var existedbefore = File.Exists(SettingsPath);
        try
        {
            var configFile = new ExeConfigurationFileMap { ExeConfigFilename = SettingsPath };
            Config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);

            // New file: write all defaults into it. Existing file: read values out of it, with
            // each missing key keeping its default.
            if (Config != null && !existedbefore)
            {
                CreateConfig(Config);
            }
            else
            {
                MapConfig();
            }
        }
        catch (Exception ex)
        {
            // Also catches a FormatException from Convert.ToBoolean in MapConfig, when the file
            // holds a value other than True or False. Properties assigned before that point keep
            // the file's values; the rest keep their defaults.
            LogLogic.Instance.Error(ex);
            LogLogic.Instance.Error("Failed to retrieve settings, using default values");
        }
    }

    /// <summary>
    /// Adds each current in-memory value under its enum name and then saves once. Called from the
    /// constructor, the values are the defaults plus the registry Version.
    /// </summary>
    public void CreateConfig(Configuration config)
    {
        config.AppSettings.Settings.Add(BaselineConfigKey.Version.ToString(), Version);
        config.AppSettings.Settings.Add(BaselineConfigKey.SaveBatchSettingsDefault.ToString(), SaveBatchSettingsDefault.ToString());
        config.AppSettings.Settings.Add(BaselineConfigKey.SaveIntermediate.ToString(), SaveIntermediate.ToString());
        config.AppSettings.Settings.Add(BaselineConfigKey.CloseToolAfterRun.ToString(), CloseToolAfterRun.ToString());
        config.AppSettings.Settings.Add(BaselineConfigKey.DataDirectory.ToString(), DataDirectory);
        config.AppSettings.Settings.Add(BaselineConfigKey.ActiveVariant.ToString(), ActiveVariant);
        config.AppSettings.Settings.Add(BaselineConfigKey.Projection.ToString(), Projection.ToString());

        config.AppSettings.Settings.Add(BaselineConfigKey.EcotopeTranslationFile.ToString(), EcotopeTranslationFile);
        config.AppSettings.Settings.Add(BaselineConfigKey.SobekProfileTemplateFile.ToString(), SobekProfileTemplateFile);

        config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqExecutable.ToString(), BaswaqExecutable);
        config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqRgfInputFile.ToString(), BaswaqRgfInputFile);
        config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqBodemhoogteInputFile.ToString(), BaswaqBodemhoogteInputFile);
        config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqWaquaInputFile.ToString(), BaswaqWaquaInputFile);
        config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqLogFile.ToString(), BaswaqLogFile);
        config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqRgfTemplateGdb.ToString(), BaswaqRgfTemplateGdb);
        config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqWaquaTemplateGdb.ToString(), BaswaqWaquaTemplateGdb);
        config.AppSettings.Settings.Add(BaselineConfigKey.BaswaqWaquaTemplateLayer.ToString(), BaswaqWaquaTemplateLayer);

        config.AppSettings.Settings.Add(BaselineConfigKey.WaterLevelTemplateLayer.ToString(), WaterLevelTemplateLayer);

        config.AppSettings.Settings.Add(BaselineConfigKey.Waq2ProfExecutable.ToString(), Waq2ProfExecutable);
        config.AppSettings.Settings.Add(BaselineConfigKey.Waq2ProfInputFile.ToString(), Waq2ProfInputFile);

        Save();
    }

    public void MapConfig()
    {
        // Falls back to the registry Version when the file has no Version key, which makes
        // IsUserDataUpToDate true in that case.
        ConfigVersion = GetValue(BaselineConfigKey.Version, Version);
        // Convert.ToBoolean accepts True or False in any letter case and throws on anything else.
        SaveBatchSettingsDefault = Convert.ToBoolean(GetValue(BaselineConfigKey.SaveBatchSettingsDefault, SaveBatchSettingsDefault.ToString()));
        // Assigned through the property, so its setter writes the value back and saves the file
        // during loading, unlike the neighbouring properties.
        SaveIntermediate = Convert.ToBoolean(GetValue(BaselineConfigKey.SaveIntermediate, SaveIntermediate.ToString()));
        CloseToolAfterRun = Convert.ToBoolean(GetValue(BaselineConfigKey.CloseToolAfterRun, CloseToolAfterRun.ToString()));

        dataDirectory = GetValue(BaselineConfigKey.DataDirectory, dataDirectory);
        activeVariant = GetValue(BaselineConfigKey.ActiveVariant, activeVariant);

        // A non-numeric value is skipped, leaving the previous projection in place.
        if (int.TryParse(GetValue(BaselineConfigKey.Projection, projection.ToString()), out var value))
        {
            projection = value;
        }

        EcotopeTranslationFile = GetValue(BaselineConfigKey.EcotopeTranslationFile, EcotopeTranslationFile);

        BaswaqExecutable = GetValue(BaselineConfigKey.BaswaqExecutable, BaswaqExecutable);
        BaswaqRgfInputFile = GetValue(BaselineConfigKey.BaswaqRgfInputFile, BaswaqRgfInputFile);
        BaswaqBodemhoogteInputFile = GetValue(BaselineConfigKey.BaswaqBodemhoogteInputFile, BaswaqBodemhoogteInputFile);
        BaswaqWaquaInputFile = GetValue(BaselineConfigKey.BaswaqWaquaInputFile, BaswaqWaquaInputFile);
        BaswaqLogFile = GetValue(BaselineConfigKey.BaswaqLogFile, BaswaqLogFile);
        BaswaqRgfTemplateGdb = GetValue(BaselineConfigKey.BaswaqRgfTemplateGdb, BaswaqRgfTemplateGdb);
        BaswaqWaquaTemplateGdb = GetValue(BaselineConfigKey.BaswaqWaquaTemplateGdb, BaswaqWaquaTemplateGdb);
        BaswaqWaquaTemplateLayer = GetValue(BaselineConfigKey.BaswaqWaquaTemplateLayer, BaswaqWaquaTemplateLayer);

        WaterLevelTemplateLayer = GetValue(BaselineConfigKey.WaterLevelTemplateLayer, WaterLevelTemplateLayer);

        Waq2ProfExecutable = GetValue(BaselineConfigKey.Waq2ProfExecutable, Waq2ProfExecutable);
        Waq2ProfInputFile = GetValue(BaselineConfigKey.Waq2ProfInputFile, Waq2ProfInputFile);
    }

    /// <summary>
    /// Writes only Version to the file. ConfigVersion in memory stays unchanged until MapConfig
    /// runs again.
    /// </summary>
    public void UpdateConfig()
    {
        SaveValue(BaselineConfigKey.Version, Version);
    }

    public bool IsUserDataUpToDate()
    {
        return ConfigVersion == Version;
    }

    /// <summary>
    /// The value is returned only if its boxed type matches T exactly. For example, a DWORD comes
    /// back as int, so a string request for it returns defaultValue.
    /// </summary>
    public static T GetRegistryValue<T>(string key, T defaultValue)
    {
        // Precedence groups this as: not Windows gives null; otherwise the machine key, then the
        // user key when the machine key has no value.
        object? value = !OperatingSystem.IsWindows() ? null : Microsoft.Win32.Registry.GetValue(RegistryPathComputer, key, null) ??
          Microsoft.Win32.Registry.GetValue(RegistryPathUser, key, null);

        if (value is T t)
        {
            return t;
        }
        else
        {
            return defaultValue;
        }
    }

    private static string GetDefaultInstallationPath()
    {
        return UserInstallPath;
    }

    private string GetValue(BaselineConfigKey baselineConfigKey, string defaultValue)
    {
        // The key must already exist in the file; otherwise the caller's default is returned, and
        // it is also returned when Config is null.
        if (Config != null && Config.AppSettings.Settings.AllKeys.Contains(baselineConfigKey.ToString()))
        {
            return Config.AppSettings.Settings[baselineConfigKey.ToString()].Value;
        }

        return defaultValue;
    }

    private void SaveValue(BaselineConfigKey baselineConfigKey, string value)
    {
        // Missing keys are not added, so a value set for a key absent from the file lasts only for
        // this session. Each successful call saves the whole file right away.
        if (Config != null && Config.AppSettings.Settings.AllKeys.Contains(baselineConfigKey.ToString()))
        {
            Config.AppSettings.Settings[baselineConfigKey.ToString()].Value = value;
            Save();
        }
    }


    public void Refresh()
    {
        // Clears the cached appSettings section, then re-reads every value into the properties
        // through MapConfig. Any FormatException from MapConfig reaches the caller here, since it
        // is not caught.
        ConfigurationManager.RefreshSection("appSettings");
        MapConfig();
    }

    public void Save()
    {
        try
        {
            // Modified mode writes only the changed settings. Failures are logged rather than
            // thrown, so a setter never fails on a write error.
            Config?.Save(ConfigurationSaveMode.Modified, false);
        }
        catch (Exception ex)
        {
            LogLogic.Instance.Error(ex);
            LogLogic.Instance.Error("Failed to save settings");
        }
    }

    public string GetTemplate(VariantType type, Enums.SurfaceType surface)
    {
        // For example, Measure with Sea gives TemplatesPath\measure_sea.
        return Path.Join(TemplatesPath, GetTemplateFolder(type, surface));
    }

    public string GetTemplateDatasetPath(VariantType type, Enums.SurfaceType surface, string datasetName = "", string featureclassName = "")
    {
        // For example, Measure, Sea, "ds", "fc" gives
        // TemplatesPath\measure_sea\baseline.gdb\ds\fc; Path.Join skips empty parts, so the
        // defaults end the path at baseline.gdb.
        return Path.Join(GetTemplate(type, surface), "baseline.gdb", datasetName, featureclassName);
    }

    public string GetBaswaqGeodatabasePath(Enums.SurfaceType surface, Enums.BaswaqType baswaqType)
    {
        // For example, Sea with Rgf gives TemplatesPath\baswaq_sea\rooster.gdb; any other
        // BaswaqType takes the Waqua geodatabase.
        return Path.Join(TemplatesPath, surface == Enums.SurfaceType.Sea ? BaswaqSea : Baswaq,
            baswaqType == Enums.BaswaqType.Rgf ? BaswaqRgfTemplateGdb : BaswaqWaquaTemplateGdb);
    }

    public string GetDefaultTemplate(VariantType type, Enums.SurfaceType surface)
    {
        return Path.Join(DefaultTemplatesPath, GetTemplateFolder(type, surface));
    }

    public string GetDefaultBaswaqGeodatabase(Enums.SurfaceType surface, string geodatabaseName)
    {
        return Path.Join(DefaultTemplatesPath, surface == Enums.SurfaceType.Sea ? BaswaqSea : Baswaq, geodatabaseName);
    }

    public string GetTemplateLayerPath(VariantType type, Enums.SurfaceType surface)
    {
        // Any VariantType other than Measure gets the variant layer, so for example Measure with a
        // non-sea surface gives measure\measure.lyrx.
        var layer = type switch
        {
            VariantType.Measure => surface == Enums.SurfaceType.Sea ? Path.Join(MeasureSea, MeasureSeaLayer) : Path.Join(Measure, MeasureLayer),
            _ => surface == Enums.SurfaceType.Sea ? Path.Join(VariantSea, VariantSeaLayer) : Path.Join(Variant, VariantLayer)
        };

        return Path.Join(TemplatesPath, layer);
    }

    private string GetTemplateFolder(VariantType type, Enums.SurfaceType surface)
    {
        return type switch
        {
            VariantType.Measure => surface == Enums.SurfaceType.Sea ? MeasureSea : Measure,
            _ => surface == Enums.SurfaceType.Sea ? VariantSea : Variant
        };
    }
}
