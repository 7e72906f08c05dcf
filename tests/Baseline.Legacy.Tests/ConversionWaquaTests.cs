using System;
using System.Collections.Generic;
using System.IO;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Legacy.Tests
{
    /// <summary>The WAQUA conversion command's dialog on a variant of the older protocol, and the core's answer to it.</summary>
    [Collection("Jobs")]
    public class ConversionWaquaTests
    {
        /// <summary>A variant holding a copy of the older template geodatabase.</summary>
        internal static string OlderVariant(string name)
        {
            var variant = Path.Combine(Stand.NewArea(), name);
            var template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "legacy", "variant", "baseline.gdb");
            foreach (var file in Directory.GetFiles(template, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(variant, "baseline.gdb", file.Substring(template.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return variant;
        }

        [Fact]
        public void WaquaDialogReturnsItsValuesAndTheCoreNamesOnlySwanAConversion()
        {
            var system = Stand.Start();
            var variant = OlderVariant("v1");
            system.Settings.ActiveVariant = variant;
            File.AppendAllText(Path.Combine(variant, "baseline.gdb", "ruwheid", "ruwheid_vlakken.fc"), "1\tPOLYGON ((0 0, 10 0, 10 10, 0 0))\t102\tgras\n");
            var rgf = Path.Combine(variant, "grid.rgf");
            File.WriteAllText(rgf, "");

            var input = (List<object>)Dialog.Run(() => new FunctionConversionModelUI(ModelType.Waqua).Execute(false, false, false, false, false),
                rows => rows.Text(2, "run1").Text(4, rgf));

            Assert.Equal(new object[] { variant, "run1" }, input.GetRange(0, 2));
            Assert.Equal(rgf, input[3]);
            var elements = (Dictionary<string, bool>)input[4];
            Assert.False(elements["secties"]);
            Assert.True(elements["ruwheid_vlakken"]);
            Assert.False(elements["overlaten"]);
            Assert.Equal("none", input[5]);
            Assert.Throws<BaselineException>(() => new FunctionConversionModel(ModelType.Waqua, input));
        }
    }
}
