/*
 * Exercises VariantDataHelper on folders that FunctionAddVariantOrMeasure makes under a new data
 * directory named baseline, holding one area called rhine. The tests cover how a folder is
 * recognised as a variant, a measure or a sea variant. They check the states a variant folder and
 * a data directory can be in, and how checking a variant stores its data directory in the
 * settings. They also check how the measure list resolves its relative paths. The class joins the
 * BaselineSystem collection because it shares the singleton and its settings.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Baseline.Core.Tests
{
    [Collection("BaselineSystem")]
    public class VariantDataHelperTests
    {
        /// <summary>
        /// Returns the area path and hands back its parent, the data directory, through dataDir.
        /// The name baseline matters: a data directory named data is reported Invalid further down.
        /// </summary>
        private static string NewArea(out string dataDir)
        {
            dataDir = UserFolder.NewFolder("baseline");
            var area = Path.Combine(dataDir, "rhine");
            Directory.CreateDirectory(area);
            return area;
        }

        [Fact]
        public void AddVariantAndMeasureBuildsTheirFoldersFromTheTemplates()
        {
            UserFolder.Start();
            string dataDir;
            var area = NewArea(out dataDir);

            // The values are the type, the sea flag as text, the area folder and the new name, in
            // the order the function reads them.
            new FunctionAddVariantOrMeasure().Execute(new List<string> { "Variant", "false", area, "v1" });
            new FunctionAddVariantOrMeasure().Execute(new List<string> { "Measure", "false", area, "m1" });

            var variant = Path.Combine(area, "v1");
            var measure = Path.Combine(area, "m1");
            Assert.True(VariantDataHelper.ExistsBaselineGdb(variant));
            Assert.Equal(VariantType.Variant, VariantDataHelper.DetermineVariantType(variant));
            Assert.Equal(VariantType.Measure, VariantDataHelper.DetermineVariantType(measure));
            Assert.False(VariantDataHelper.IsSeaVariant(variant));
            Assert.Equal(VariantDirState.Exists, VariantDataHelper.CheckStateVariantDir(variant));
            // The log folder sits inside the variant's meta-info subdirectory.
            Assert.Equal(Path.Combine(VariantDataHelper.VariantSubDirectory(variant, DataProtocol.Directories.MetaInfo).FullName, DataProtocol.Directories.Logs),
                VariantDataHelper.LogPath(variant));
        }

        [Fact]
        public void SeaVariantIsKnownByItsElevationRaster()
        {
            UserFolder.Start();
            string dataDir;
            var area = NewArea(out dataDir);

            // Passing "true" as the second value makes a sea variant, which IsSeaVariant then
            // recognises.
            new FunctionAddVariantOrMeasure().Execute(new List<string> { "Variant", "true", area, "sea1" });

            Assert.True(VariantDataHelper.IsSeaVariant(Path.Combine(area, "sea1")));
        }

        [Fact]
        public void VariantFolderStates()
        {
            UserFolder.Start();
            string dataDir;
            var area = NewArea(out dataDir);
            var emptyVariant = Path.Combine(area, "empty");
            Directory.CreateDirectory(emptyVariant);
            var spaced = Path.Combine(area, "with space");
            Directory.CreateDirectory(spaced);
            // This variant path lies under a data directory named data rather than baseline, so it
            // counts as Invalid even though the folder exists.
            var outside = UserFolder.NewFolder("data", "area", "variant");

            // An empty path yields Empty, the same state as an existing variant folder that has no
            // content.
            Assert.Equal(VariantDirState.Empty, VariantDataHelper.CheckStateVariantDir(""));
            Assert.Equal(VariantDirState.NotExists, VariantDataHelper.CheckStateVariantDir(Path.Combine(area, "missing")));
            // This folder exists but is empty, so the ContainsWhiteSpaces result shows that spaces
            // are caught before content is checked.
            Assert.Equal(VariantDirState.ContainsWhiteSpaces, VariantDataHelper.CheckStateVariantDir(spaced));
            Assert.Equal(VariantDirState.Invalid, VariantDataHelper.CheckStateVariantDir(outside));
            Assert.Equal(VariantDirState.Empty, VariantDataHelper.CheckStateVariantDir(emptyVariant));
        }

        [Fact]
        public void DataDirectoryMustBeNamedBaselineAndIsTakenOverFromAVariant()
        {
            var system = UserFolder.Start();
            string dataDir;
            var area = NewArea(out dataDir);
            var variant = Path.Combine(area, "v2");
            Directory.CreateDirectory(variant);

            Assert.Equal(DataDirState.Invalid, VariantDataHelper.CheckDataDir(UserFolder.NewFolder("data")));
            // Checking a variant stores its data directory as DataDirectory in the settings, and
            // the next assertions rely on that.
            VariantDataHelper.CheckStateVariantDir(variant);
            Assert.Equal(dataDir, system.Settings.DataDirectory);
            // Once the directory is stored, checking the same directory reports Equal.
            Assert.Equal(DataDirState.Equal, VariantDataHelper.CheckDataDir(dataDir));
            Assert.Equal(area, VariantDataHelper.GetAreaDir(variant));
            Assert.Equal("rhine", VariantDataHelper.GetAreaName(variant));
        }

        [Fact]
        public void AddingAVariantTwiceIsRefused()
        {
            UserFolder.Start();
            string dataDir;
            var area = NewArea(out dataDir);
            new FunctionAddVariantOrMeasure().Execute(new List<string> { "Variant", "false", area, "twice" });

            Assert.Throws<BaselineException>(() => new FunctionAddVariantOrMeasure().Execute(new List<string> { "Variant", "false", area, "twice" }));
        }

        [Fact]
        public void MeasureListResolvesRelativePathsAndStopsAtAMissingMeasure()
        {
            UserFolder.Start();
            string dataDir;
            var area = NewArea(out dataDir);
            new FunctionAddVariantOrMeasure().Execute(new List<string> { "Variant", "false", area, "v3" });
            new FunctionAddVariantOrMeasure().Execute(new List<string> { "Measure", "false", area, "m3" });
            var variant = Path.Combine(area, "v3");
            var listFile = Path.Combine(VariantDataHelper.VariantSubDirectory(variant, DataProtocol.Directories.Lijsten).FullName, DataProtocol.Files.MeasureList);

            // The line starting with # is skipped. On the other line, the text after # and the
            // trailing spaces are dropped. The path ..\m3 is then resolved from the variant's
            // folder to the sibling measure m3.
            File.WriteAllText(listFile, "# measures\n..\\m3   # the dike\n");
            List<Measure> measures;
            Assert.True(VariantDataHelper.ReadMeasureFile(variant, out measures, false));
            Assert.Single(measures);
            Assert.Equal("m3", measures[0].Name);

            // A listed measure that doesn't exist makes the read return false, or throw
            // BaselineException when the last argument is true.
            File.WriteAllText(listFile, "..\\m3\n..\\gone\n");
            Assert.False(VariantDataHelper.ReadMeasureFile(variant, out measures, false));
            Assert.Throws<BaselineException>(() => VariantDataHelper.ReadMeasureFile(variant, out measures, true));
        }
    }
}
