using System.Configuration;
using System.IO;

namespace Baseline
{
    /// <summary>
    /// The names under which the older functions and commands read the settings: each points at the
    /// setting of the same job. WaqIni's program, input and log file follow the Waq2Prof ones (beside
    /// the assembly, in the working folder); the language is kept under its own key.
    /// </summary>
    public partial class Settings
    {
        private const string LanguageKey = "Language";
        private const string InitLanguage = "en-US";

        public string ActiveVariant
        {
            get { return ActiveVariantPath; }
            set { ActiveVariantPath = value; }
        }

        /// <summary>The older template variant: its baseline.gdb holds the older protocol's datasets that the older functions copy (shipped in the program's Template folder).</summary>
        public string TemplateVariantPath => Path.Combine(SystemHelper.AssemblyDir, "Template", "legacy", "variant");
        public string TemplateVariantGeoDatabasePath => Path.Combine(TemplateVariantPath, TemplateGdb);
        public string MeasureGeoDatabasePath => UserTemplateMeasureGdbPath;
        public string BaswaqWaquaTemplateGeoDatabasePath => UserTemplateBaswaqWaquaGdbPath;
        public string BaswaqRgfTemplateGeoDatabasePath => UserTemplateBaswaqRgfGdbPath;
        public string BaswaqRgfTemplateGeoDatabase => BaswaqRgfTemplateGdb;
        public string TemplateGeoDatabase => TemplateGdb;

        /// <summary>The user's own ecotope key, beside the user config file; the template key is used when it is absent.</summary>
        public string EcotopeTranslationFileFullName => Path.Combine(_configPath, _ecotopeTranslationFile);

        public string WaqIniExecutableFullName => Path.Combine(SystemHelper.AssemblyDir, "waqini.exe");
        public string WaqIniInputFile => "waqini.inv";
        public string WaqIniLogFile => "waqini.log";

        public string Language
        {
            get
            {
                KeyValueConfigurationElement element = _config.AppSettings.Settings[LanguageKey];
                return element == null ? InitLanguage : element.Value;
            }
            set
            {
                if (_config.AppSettings.Settings[LanguageKey] == null)
                    _config.AppSettings.Settings.Add(LanguageKey, value);
                else
                    _config.AppSettings.Settings[LanguageKey].Value = value;
                _config.Save(ConfigurationSaveMode.Minimal, false);
            }
        }
    }
}
