// Stand-in for waq2prof, the outside program that turns a WAQUA schematisation into SOBEK profiles or roughness.
// It is started with its input file ("key, value" lines) as argument and writes its log on standard output: each
// key it read, then whether it made profiles or roughness. It refuses (exit code 1) an input file, SOBEK folder
// or SDS file that does not exist.
using System;
using System.IO;
using System.Linq;

namespace Waq2Prof
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("waq2prof (stand-in)");
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.WriteLine("input file not found");
                return 1;
            }
            var lines = File.ReadAllLines(args[0]).Where(l => l.Contains(",")).Select(l => l.Split(new[] { ',' }, 2)).ToList();
            Func<string, string> value = key => lines.Where(p => p[0].Trim() == key).Select(p => p[1].Trim()).FirstOrDefault();
            foreach (var p in lines)
                Console.WriteLine("{0} = {1}", p[0].Trim(), p[1].Trim());
            foreach (var path in new[] { value("sobekdir"), value("SDS-file") })
            {
                if (path == null || !(Directory.Exists(path) || File.Exists(path)))
                {
                    Console.WriteLine("not found: " + path);
                    return 1;
                }
            }
            Console.WriteLine(value("maakruwheid") == "1" ? "roughness made" : "profiles made");
            return 0;
        }
    }
}
