// Stand-in for waqini, the outside program that makes a WAQUA initial water-level field. It reads waqini.inv in the
// working folder ("key = 'value'" lines), writes its log on standard output and, when the grid file, the first SIMBOX
// file and the lake and summer-bed cell files exist, writes the second SIMBOX file naming them (no water levels are
// computed); otherwise it exits with 1.
using System;
using System.IO;
using System.Linq;

namespace WaqIni
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("waqini (stand-in)");
            if (!File.Exists("waqini.inv"))
            {
                Console.WriteLine("input file waqini.inv not found");
                return 1;
            }
            var pairs = File.ReadAllLines("waqini.inv").Where(l => l.Contains("=")).Select(l => l.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim().Trim('\''));
            foreach (var key in new[] { "rgf_file", "sim_box_1_file", "plas_cel", "zom_cel" })
            {
                string value;
                if (!pairs.TryGetValue(key, out value) || !File.Exists(value))
                {
                    Console.WriteLine(key + " not found: " + value);
                    return 1;
                }
                Console.WriteLine(key + " = " + value);
            }
            File.WriteAllLines(pairs["sim_box_2_file"], new[] { "# initial water level field (stand-in)", pairs["sim_box_1_file"], pairs["plas_cel"], pairs["zom_cel"] });
            Console.WriteLine(pairs["sim_box_2_file"] + " written");
            return 0;
        }
    }
}
