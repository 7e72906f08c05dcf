/*
 * Runs WaqIni directly on a folder of empty input files, twice. With all files present it expects
 * an empty result and the initieel_waterstandsveld file. After plascel.asc is deleted, it expects
 * the result to name waqini and the log file to report the missing file.
 */
using System.IO;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>The waqini run of the WAQUA initial water level job: its input file and the program through its batch file.</summary>
    [Collection("Jobs")]
    public class WaqIniTests
    {
        [Fact]
        public void WaqIniRunsOnTheCellFilesInItsFolderAndWritesTheSecondSimbox()
        {
            var system = Stand.Start();
            var folder = Stand.NewFolder("initieel");
            var rgf = Path.Combine(folder, "grid.rgf");
            foreach (var f in new[] { rgf, Path.Combine(folder, "simbox"), Path.Combine(folder, "plascel.asc"), Path.Combine(folder, "zomcel.asc") })
                File.WriteAllText(f, "");

            var waqIni = new WaqIni(system, folder);
            // The rgf goes in as a full path; the simbox and the two cell files go in by name
            // only, and all of them sit in the folder given to the constructor.
            waqIni.CreateInputFile(rgf, "simbox", "plascel.asc", "zomcel.asc");
            // An empty string from Execute means the run succeeded.
            Assert.Equal("", waqIni.Execute());
            Assert.True(File.Exists(Path.Combine(folder, "initieel_waterstandsveld")));

            File.Delete(Path.Combine(folder, "plascel.asc"));
            // The second run reuses the input file written above, so the deleted cell file is the
            // only difference.
            Assert.Contains("waqini", waqIni.Execute());
            Assert.Contains("plas_cel not found", File.ReadAllText(Path.Combine(folder, system.Settings.WaqIniLogFile)));
        }
    }
}
