/*
 * Checks how BaselineSystem starts in a fresh user folder. Starting writes the settings file and
 * the assembly's version, and installs the template geodatabases, layer files and translation
 * file. On a later start the templates are wiped and extracted again when the stored version
 * differs, and kept when it matches. Whether a function may start is decided from the last
 * non-blank line of the user's log. Each restart drops the shared singleton with DisposeInstance
 * before calling UserFolder.Start again.
 */
using System;
using System.IO;
using System.Reflection;
using ESRI.ArcGIS.Geodatabase;
using Xunit;

namespace Baseline.Core.Tests
{
    [Collection("BaselineSystem")]
    public class BaselineSystemTests
    {
        [Fact]
        public void StartUpCreatesSettingsAndInstallsProjectedTemplates()
        {
            var system = UserFolder.Start();
            var settings = system.Settings;

            Assert.True(File.Exists(Path.Combine(UserFolder.BaselineFolder, "Baseline.user.config")));
            // The stored version must equal the assembly's version, so that a version change is
            // recognised on a later start.
            Assert.Equal(AssemblyName.GetAssemblyName(typeof(BaselineSystem).Assembly.Location).Version.ToString(), settings.Version);
            foreach (var gdb in new[] { settings.UserTemplateVariantGdbPath, settings.UserTemplateMeasureGdbPath, settings.UserTemplateVariantSeaGdbPath,
                                        settings.UserTemplateMeasureSeaGdbPath, settings.UserTemplateBaswaqWaquaGdbPath, settings.UserTemplateBaswaqRgfSeaGdbPath })
            {
                Assert.True(Directory.Exists(gdb), gdb);
            }
            Assert.True(File.Exists(settings.VariantLayerFilePath));
            Assert.True(File.Exists(settings.WaterLevelTemplateLayerPath));
            Assert.True(File.Exists(settings.TemplateEcotopeTranslationFileFullName));

            // Projected templates take the projection of the settings; the sea templates stay geographic.
            var variant = GdbWorkspaceHelper.OpenGdb(settings.UserTemplateVariantGdbPath);
            var sea = GdbWorkspaceHelper.OpenGdb(settings.UserTemplateVariantSeaGdbPath);
            // The projection is stored as text, so it is parsed before it is compared with the
            // factory code of the opened template workspace.
            Assert.Equal(int.Parse(settings.Projection), GdbWorkspaceHelper.DetermineSpatialReference(variant).FactoryCode);
            Assert.Equal(4326, GdbWorkspaceHelper.DetermineSpatialReference(sea).FactoryCode);
        }

        [Fact]
        public void VersionChangeWipesTheTemplatesAndExtractsThemAgain()
        {
            var system = UserFolder.Start();
            var settings = system.Settings;
            // The template extraction does not make this file, so its removal proves the folder
            // was wiped rather than overwritten.
            var stray = Path.Combine(settings.UserTemplateVariantGdbPath, "stray.fc");
            File.WriteAllText(stray, "left from an older version");
            // Storing a version that differs from the assembly's makes the next start treat the
            // installed templates as out of date.
            settings.Version = "0.0.0.1";

            // Dropping the singleton makes GetInstance start the system again, so the version
            // check runs anew.
            BaselineSystem.DisposeInstance();
            var restarted = UserFolder.Start();

            Assert.False(File.Exists(stray));
            Assert.True(Directory.Exists(restarted.Settings.UserTemplateVariantGdbPath));
            Assert.NotEqual("0.0.0.1", restarted.Settings.Version);
        }

        [Fact]
        public void SameVersionKeepsTheUserTemplates()
        {
            var settings = UserFolder.Start().Settings;
            var own = Path.Combine(settings.UserTemplateMeasureGdbPath, "own.tab");
            // This file is written into a measure template; with the version unchanged, the
            // restart must leave it in place.
            File.WriteAllText(own, "#TABLE\nOBJECTID:OID\n");

            BaselineSystem.DisposeInstance();
            UserFolder.Start();

            Assert.True(File.Exists(own));
        }

        /// <summary>
        /// Each case is a whole log. Trailing blank and whitespace-only lines are skipped, so the
        /// first case is judged by its "finished" line. A last line that ends a function,
        /// initialises the extension, or opens or closes the log allows a start. A function still
        /// activated, or an empty log, refuses it.
        /// </summary>
        [Theory]
        [InlineData("2024-01-01 10:00 INFO Function FunctionClip finished\n\n  \n", true)]
        [InlineData("Baseline Extension initialized", true)]
        [InlineData("[start log for {user}]", true)]
        [InlineData("[end log for {user}]", true)]
        [InlineData("Function FunctionClip finished\nFunction FunctionErase activated", false)]
        [InlineData("", false)]
        public void CanStartFunctionReadsTheLastNonBlankLine(string log, bool canStart)
        {
            var system = UserFolder.Start();
            var logFile = Path.Combine(UserFolder.BaselineFolder, "Baseline." + Environment.UserName + ".log");
            // The {user} marker becomes the current user name, the same name the log file path
            // above is built from.
            File.WriteAllText(logFile, log.Replace("{user}", Environment.UserName));

            Assert.Equal(canStart, system.CanStartFunction());
        }
    }
}
