using System.IO;
using System.Linq;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>Cluster ecotopes from its dialog: the ecotopes dissolved on their roughness code from the user's key file.</summary>
    [Collection("Jobs")]
    public class ClusterEcotopesTests
    {
        [Fact]
        public void EcotopesAreDissolvedOnTheirRoughnessCodeKeepingTheFirstKenmerk()
        {
            var system = Stand.Start();
            var variant = ConversionWaquaTests.OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            // no roughness ecotopes yet, so the dialog asks nothing more; the job takes the template's class
            File.Delete(Path.Combine(variant, "baseline.gdb", "ruwheid", "ecotopen_ruwheid.fc"));
            Data.Add(variant, "ruwheid/ecotopen.fc",
                "1|POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))|a|k1",
                "2|POLYGON ((10 0, 20 0, 20 10, 10 10, 10 0))|b|k2",
                "3|POLYGON ((40 0, 50 0, 50 10, 40 10, 40 0))|c|k3");
            var key = system.Settings.EcotopeTranslationFileFullName;
            File.WriteAllText(key, "ECOTOOP,RUWHEIDSCODE\na,102\nb,102\nc,105\n");
            try
            {
                var input = Dialog.Run(() => new FunctionClusterEcotopesUI().Execute(false), dialog => { });
                Assert.Equal(variant, input);
                var function = new FunctionClusterEcotopes(input);
                function.Validate();
                function.Execute();
            }
            finally
            {
                File.Delete(key);
            }

            // the two touching ecotopes of code 102 become one polygon with the first KENMERK
            var rows = Data.Rows(variant, "ruwheid/ecotopen_ruwheid.fc").Select(r => r.Split('\t')).ToList();
            Assert.Equal(new[] { "102|k1", "105|k3" }, rows.Select(r => r[2] + "|" + r[3]).OrderBy(x => x));
            var merged = new NetTopologySuite.IO.WKTReader().Read(rows.Single(r => r[2] == "102")[1]);
            Assert.Equal(200, merged.Area, 6);
            // the code field was only lent to the ecotopes
            Assert.DoesNotContain("RUWHEIDSCODE", File.ReadAllLines(Path.Combine(variant, "baseline.gdb", "ruwheid", "ecotopen.fc"))[1]);
        }
    }
}
