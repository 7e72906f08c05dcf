/*
 * BaselineSystem is a lazily created singleton that holds the user's Settings and CompareSettings,
 * an en-US culture for number formatting, a change-recording flag, the logger, map and
 * geoprocessing helpers, and two ArcGIS extension references. The first GetInstance call runs
 * InitializeInstance, which loads settings, sets up log4net, resets the user's template folder and
 * config when the assembly version changes, and then restores any missing template geodatabases,
 * layer files and support files from the Template folder beside the assembly into the user's local
 * appdata. DisposeInstance clears the static reference, so the next GetInstance repeats the whole
 * initialization. CanStartFunction reads the user's log file to judge from its last line whether a
 * new function may start.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Baseline;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SpatialAnalystTools;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.Geoprocessing;
using System.Reflection;
using log4net.Config;

namespace Baseline
{
    public partial class BaselineSystem
    {
        #region fields

        /// <summary>
        /// The single shared instance; it is created by InitializeInstance and set back to null by
        /// DisposeInstance.
        /// </summary>
        private static BaselineSystem _instance;
        private IExtension _extension;
        private IExtension _compareExtension;

        private Settings _settings;
        private CompareSettings _compareSettings;

        private CultureInfo _enCultureInfo;

        /// <summary>
        /// Reset to false on every initialization.
        /// </summary>
        private bool _recordChanges;

        #endregion fields

        #region properties

        public Settings Settings
        {
            get
            {
                // Each read reloads the settings through Refresh, so callers that need several
                // values in a row can keep the returned object in a local. The getter and setter
                // go through the static _instance, not this.
                _instance._settings.Refresh();
                return _instance._settings;
            }
            set
            {
                _instance._settings = value;
            }
        }

        public CompareSettings CompareSettings
        {
            get
            {
                // Initialization leaves this field null, so a value must be assigned through the
                // setter before the getter is read, because the getter calls Refresh on the field.
                _instance._compareSettings.Refresh();
                return _instance._compareSettings;
            }
            set
            {
                _instance._compareSettings = value;
            }
        }

        public CultureInfo EnCultureInfo
        {
            get
            {
                return _enCultureInfo;
            }
        }

        public bool RecordChanges
        {
            get { return _recordChanges; }
            set { _recordChanges = value; }
        }

        public BaselineLogger Log
        {
            get;
            set;
        }

        public MapHelper MapHelper
        {
            get;
            set;
        }

        public GeoProcessor GeoProcessor
        {
            get;
            set;
        }

        public IExtension Extension
        {
            get
            {
                return _extension;
            }
            set
            {
                _extension = value;
            }
        }

        public IExtension CompareExtension
        {
            get
            {
                return _compareExtension;
            }
            set
            {
                _compareExtension = value;
            }
        }

        public Boolean IsExtensionEnabled
        {
            get
            {
                // True only when an extension is set, it implements IExtensionConfig and its state
                // is esriESEnabled; any other case gives false.
                Boolean isExtensionEnabled = false;

                if (_extension != null)
                {
                    if (_extension is IExtensionConfig && (_extension as IExtensionConfig).State == esriExtensionState.esriESEnabled)
                    {
                        isExtensionEnabled = true;
                    }
                }
                return isExtensionEnabled;
            }
        }

        public esriExtensionState StateCompareExtension
        {
            get
            {
                // A missing extension, or one without IExtensionConfig, reads as
                // esriESUnavailable.
                if (this._compareExtension != null)
                {
                    if (this._compareExtension is IExtensionConfig)
                    {
                        return (this._compareExtension as IExtensionConfig).State;
                    }
                }

                return esriExtensionState.esriESUnavailable;
            }
            set
            {
                // When there is no configurable compare extension, the assigned state is dropped
                // without error.
                if (this._compareExtension != null)
                {
                    if (this._compareExtension is IExtensionConfig)
                    {
                        (this._compareExtension as IExtensionConfig).State = value;
                    }
                }
            }
        }

        #endregion properties

        #region initialization

        /// <summary>
        /// Private constructor to prevent direct instantiation
        /// </summary>
        private BaselineSystem()
        {
        }

        /// <summary>
        /// This instantiates this class as a singleton.
        /// </summary>
        /// <returns>A BaselineSystem instance</returns>
        public static BaselineSystem GetInstance()
        {
            // The first call builds and initializes the instance; later calls return the same
            // object until DisposeInstance clears it.
            if (_instance == null)
            {
                InitializeInstance();
            }

            return _instance;
        }

        private static void InitializeInstance()
        {
            _instance = new BaselineSystem();

            SettingsFactory sf = new SettingsFactory();

            // Settings must be loaded first because the logger is constructed from them.
            _instance._settings = sf.GetSettings();

            _instance.Log = new BaselineLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, _instance._settings);

            // The log path is built per user under local appdata, for example
            // <LocalAppData>\<BaselineAppDataFolder>\Baseline.<user>.log; CanStartFunction builds
            // the same path to read it back.
            string logFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + Settings.BaselineAppDataFolder + @"\" + "Baseline." + System.Environment.UserName + ".log";

            // These global properties are set before the configuration below is loaded, so the
            // appenders defined in the config file can use them.
            log4net.GlobalContext.Properties["LogName"] = logFile;
            log4net.GlobalContext.Properties["LogUser"] = System.Environment.UserName;
            log4net.GlobalContext.Properties["BaselineAssemblyVersion"] = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            log4net.GlobalContext.Properties["ArcGISVersion"] = LicenseManager.ArcGisVersion();

            // Configure and watch the logger object and its config file
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + @"\Baseline.UI.dll.config"));

            // Logging through log4net is written only after ConfigureAndWatch has loaded the
            // configuration.
            _instance.Log.Info(EnumLogType.TypeINF, "Baseline instance initializing");

            string baselineVersion = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version.ToString();
            _instance.Log.Info(EnumLogType.TypeINF, "Baseline version: " + baselineVersion + ", (" + Assembly.GetExecutingAssembly().Location + ")");

            // Any exception in the steps below is logged rather than rethrown, so GetInstance
            // still returns an instance whose remaining steps were skipped; for example, a failure
            // before the culture line leaves EnCultureInfo null.
            try
            {
                // A stored version that differs from the running assembly's version clears the
                // user's Template folder and deletes the user config file. The settings are then
                // loaded again and stamped with the new version, so the template checks below
                // rebuild everything from the shipped templates.
                if (_instance._settings.Version != baselineVersion)
                {
                    _instance.Log.Info(EnumLogType.TypeINF, "Version change detected (from " + _instance._settings.Version + " to " + baselineVersion + "), the template directory and baseline config file will be deleted and created again");

                    IOHelper.DeleteDirectoryContents(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + Settings.BaselineAppDataFolder + @"\Template", false);
                    System.IO.File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + Settings.BaselineAppDataFolder + @"\Baseline.user.config");

                    _instance._settings = sf.GetSettings();
                    _instance._settings.Version = baselineVersion;
                }

                _instance._compareSettings = null;

                // Passing false ignores the user's regional overrides. The empty group separator
                // keeps thousands unseparated, so 1234.5 formatted with "N1" gives "1234.5"
                // instead of "1,234.5".
                _instance._enCultureInfo = new System.Globalization.CultureInfo("en-US", false);
                _instance._enCultureInfo.NumberFormat.NumberGroupSeparator = string.Empty;

                _instance._recordChanges = false;

                // Templates are checked last, after the settings have been refreshed by any
                // version reset above.
                CheckTemplates(_instance._settings);
            }
            catch (Exception ex)
            {
                _instance.Log.Error(EnumLogType.TypeINF, string.Format("Error during initialization of Baseline. Check the template folder in the user's appdata and the template FGDB's: {0}", ex));
            }
        }

        /// <summary>
        /// Copies the required template files and gdb's to the user's appdata and sets the projection of the projected templates
        /// </summary>
        /// <param name="settings"></param>
        private static void CheckTemplates(Settings settings)
        {
            CopyTemplateFilesAndGdbs(settings);
            // Only a Projection setting that parses as an integer leads to the projected templates
            // being updated; an empty or non-numeric value skips that step, and iTargetProjection
            // is left at 0 but unused.
            int iTargetProjection = 0;


            if (int.TryParse(settings.Projection, out iTargetProjection))
            {
                _instance.Log.Info(EnumLogType.TypeINF, string.Format("Current Projection system in configuration: {0}, will check PROJECTED templates", iTargetProjection));
                GdbWorkspaceHelper.SetProjectedTemplatesProjection(settings, iTargetProjection);
            }

        }

        /// <summary>
        /// Extract the template GDB from the zipped source file and move it to the target path within the user's appdata.
        /// </summary>
        /// <param name="targetPath"></param>
        /// <param name="sourcePath"></param>
        /// <param name="nameSourceGdbZip"></param>
        private static void ExtractAndCopyGdbToUserFolder(string targetPath, string sourcePath, string nameSourceGdbZip)
        {
            // The name of the target's parent folder selects the source subfolder. A target of
            // ...\Template\variant\x.gdb gives dir ...\Template\variant and varDir "variant", so
            // the archive is read from <sourcePath>\variant\<nameSourceGdbZip> and unpacked into
            // dir, overwriting existing files without asking.
            string dir = Directory.GetParent(targetPath).FullName;
            if (!Directory.Exists(dir))
            {
                DirectoryInfo di = new DirectoryInfo(dir);
                di.Create();
            }

            string varDir = Path.GetFileName(dir);

            Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(sourcePath + @"\" + varDir + @"\" + nameSourceGdbZip);
            zip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;
            zip.ExtractAll(dir);

            _instance.Log.Info(EnumLogType.TypeINF, "   Template GDB extracted from " + nameSourceGdbZip + " and copied to " + dir);
        }

        /// <summary>
        /// Copies the template Gdb to the user's appdata
        /// </summary>
        /// <param name="settings"></param>
        private static void CopyTemplateFilesAndGdbs(Settings settings)
        {
            // Every template source is read from the Template folder next to the running assembly.
            string sourcePath = SystemHelper.AssemblyDir + @"\Template";

            _instance.Log.Info(EnumLogType.TypeINF, "Checking if template files need to be copied to the User's appdata folder...");

            // Each item is restored only if it is missing, so deleting a single template from
            // appdata brings back just that one on the next initialization.
            if (!Directory.Exists(settings.UserTemplateVariantGdbPath))
            {
                ExtractAndCopyGdbToUserFolder(settings.UserTemplateVariantGdbPath, sourcePath, @"baselinevariant.gdb.zip");

            }
            if (!Directory.Exists(settings.UserTemplateMeasureGdbPath))
            {
                ExtractAndCopyGdbToUserFolder(settings.UserTemplateMeasureGdbPath, sourcePath, @"baselinemeasure.gdb.zip");

            }

            if (!Directory.Exists(settings.UserTemplateVariantSeaGdbPath))
            {
                ExtractAndCopyGdbToUserFolder(settings.UserTemplateVariantSeaGdbPath, sourcePath, @"baselinevariantSea.gdb.zip");

            }
            if (!Directory.Exists(settings.UserTemplateMeasureSeaGdbPath))
            {
                ExtractAndCopyGdbToUserFolder(settings.UserTemplateMeasureSeaGdbPath, sourcePath, @"baselinemeasureSea.gdb.zip");

            }

            // This archive is read from the root of the Template folder, not from a subfolder, and
            // is unpacked into the parent folder of the input module geodatabase.
            if (!Directory.Exists(settings.UserInputModuleGdbPath))
            {
                string targetDirName = Directory.GetParent(settings.UserInputModuleGdbPath).FullName;
                string varDir = Path.GetFileName(targetDirName);
                Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(sourcePath + @"\scriptTemplate.gdb.zip");
                zip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;
                zip.ExtractAll(targetDirName);

                _instance.Log.Info(EnumLogType.TypeINF, "   scriptTemplate GDB copied and extracted");
            }
            // Both the invoer and rooster archives go into the same folder. The layer file and the
            // .inv input file are then copied with File.Copy without overwrite, which throws if a
            // target already exists; the exception reaches the catch in InitializeInstance and the
            // remaining checks are skipped.
            if (!Directory.Exists(settings.UserTemplateBaswaqWaquaGdbPath))
            {
                string dirvar = Directory.GetParent(settings.UserTemplateBaswaqWaquaGdbPath).FullName;
                if (!Directory.Exists(dirvar))
                {
                    DirectoryInfo di = new DirectoryInfo(dirvar);
                    di.Create();
                }

                string varDir = Path.GetFileName(dirvar);

                Ionic.Zip.ZipFile invoerZip = new Ionic.Zip.ZipFile(sourcePath + @"\" + varDir + @"\invoer.gdb.zip");
                invoerZip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;
                invoerZip.ExtractAll(dirvar);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template invoer GDB copied and extracted");
                Ionic.Zip.ZipFile roosterZip = new Ionic.Zip.ZipFile(sourcePath + @"\" + varDir + @"\rooster.gdb.zip");
                roosterZip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;
                roosterZip.ExtractAll(dirvar);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template rooster GDB copied and extracted");
                // Copy the template files for the layer and input files
                File.Copy(sourcePath + @"\" + varDir + @"\invoer.lyr", settings.UserTemplateBaswaqWaquaLayerPath);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template baswaq layerfile copied");
                File.Copy(sourcePath + @"\" + varDir + @"\baswaq_bodemhoogte.inv", settings.BaswaqBodemhoogteInputFileFullName);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template variant layer copied");
            }
            // The sea variant unpacks the same two archives from its own subfolder but copies no
            // layer or input file.
            if (!Directory.Exists(settings.UserTemplateBaswaqWaquaSeaGdbPath))
            {
                string dirvar = Directory.GetParent(settings.UserTemplateBaswaqWaquaSeaGdbPath).FullName;
                if (!Directory.Exists(dirvar))
                {
                    DirectoryInfo di = new DirectoryInfo(dirvar);
                    di.Create();
                }

                string varDir = Path.GetFileName(dirvar);

                Ionic.Zip.ZipFile invoerZip = new Ionic.Zip.ZipFile(sourcePath + @"\" + varDir + @"\invoer.gdb.zip");
                invoerZip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;
                invoerZip.ExtractAll(dirvar);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template invoer sea GDB copied and extracted to: " + settings.UserTemplateBaswaqRgfSeaGdbPath);
                Ionic.Zip.ZipFile roosterZip = new Ionic.Zip.ZipFile(sourcePath + @"\" + varDir + @"\rooster.gdb.zip");
                roosterZip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;
                roosterZip.ExtractAll(dirvar);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template rooster sea  GDB copied and extracted to : " + settings.UserTemplateBaswaqWaquaSeaGdbPath);

            }

            // Each layer file is checked and copied on its own, from a fixed subfolder of the
            // Template folder. File.Copy runs only when the target is absent, so it does not meet
            // an existing file here.
            if (!File.Exists(settings.VariantLayerFilePath))
            {
                // Copy the template layer file
                File.Copy(sourcePath + @"\variant\Variant.lyr", settings.VariantLayerFilePath);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template variant layerfile copied to " + settings.VariantLayerFilePath);
            }
            if (!File.Exists(settings.MeasureLayerFilePath))
            {
                // Copy the template layer file
                File.Copy(sourcePath + @"\measure\measure.lyr", settings.MeasureLayerFilePath);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template measure layerfile copied to " + settings.MeasureLayerFilePath);
            }

            if (!File.Exists(settings.VariantSeaLayerFilePath))
            {
                // Copy the template layer file
                File.Copy(sourcePath + @"\variant_sea\variant_sea.lyr", settings.VariantSeaLayerFilePath);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template variantSea layerfile copied to " + settings.VariantSeaLayerFilePath);
            }
            if (!File.Exists(settings.MeasureSeaLayerFilePath))
            {
                // Copy the template layer file
                File.Copy(sourcePath + @"\measure_sea\measure_sea.lyr", settings.MeasureSeaLayerFilePath);
                _instance.Log.Info(EnumLogType.TypeINF, "   Template measureSea layerfile copied to " + settings.MeasureSeaLayerFilePath);
            }
            // The absence of the template layer file triggers a copy of the whole waterhoogte
            // folder into that file's directory.
            if (!File.Exists(settings.WaterLevelTemplateLayerPath))
            {
                // Copy the template layer directory
                IOHelper.CopyDirectory(sourcePath + @"\waterhoogte", Path.GetDirectoryName(settings.WaterLevelTemplateLayerPath), true);
            }

            // The translation file is copied from the root of the Template folder.
            if (!File.Exists(settings.TemplateEcotopeTranslationFileFullName))
            {
                // Copy the template translation file
                File.Copy(sourcePath + @"\sleutel.asc", settings.TemplateEcotopeTranslationFileFullName);
            }

        }
        #endregion initialization

        #region cleanup

        /// <summary>
        /// Requires an existing instance, since _instance is dereferenced without a check;
        /// afterwards the next GetInstance repeats the full initialization, including the template
        /// checks.
        /// </summary>
        public static void DisposeInstance()
        {
            _instance.Dispose();
            _instance = null;
        }

        /// <summary>
        /// Has no body, so DisposeInstance only drops the static reference.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion cleanup

        #region public methods

        /// <summary>
        /// Reads the whole user log and keeps its last non-blank line. True only if that line,
        /// trimmed and compared case-insensitively, ends with "finished" or "Extension
        /// initialized", or equals the start or end marker for the current user. For example, "...
        /// Calculation finished" gives true and "... Calculation started" gives false.
        /// </summary>
        public bool CanStartFunction()
        {
            bool result = false;
            string lastLogLine = string.Empty;


            // FileShare.ReadWrite lets the file be opened while the logger still holds it for
            // writing. FileMode.Open throws when the log file does not exist yet.
            using (FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + Settings.BaselineAppDataFolder + @"\" + "Baseline." + System.Environment.UserName + ".log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var sr = new StreamReader(fs))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Blank lines are skipped so that trailing empty lines do not hide the
                        // last real entry.
                        if (!line.Trim().Equals(string.Empty))
                        {
                            lastLogLine = line;
                        }
                    }
                }
            }
            // An empty log leaves lastLogLine empty, which matches none of the conditions and
            // gives false.
            if (
                lastLogLine.Trim().EndsWith("finished", StringComparison.InvariantCultureIgnoreCase)
                ||
                lastLogLine.Trim().EndsWith("Extension initialized", StringComparison.InvariantCultureIgnoreCase)
                ||
                lastLogLine.Trim().Equals(@"[start log for " + System.Environment.UserName + "]", StringComparison.InvariantCultureIgnoreCase)
                ||
                lastLogLine.Trim().Equals(@"[end log for " + System.Environment.UserName + "]", StringComparison.InvariantCultureIgnoreCase)
                )
            {
                result = true;
            }


            return result;

        }

        #endregion methods

    }
}
