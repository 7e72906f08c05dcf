// Stand-in for baswaq, the outside program that turns a computational grid into the grid files the core reads back.
// It reads its input file (code lines, each but 31 followed by its value) on standard input and writes its log on
// standard output. With 21 (an RGF grid file) or 26 (a rectilinear CGRID definition) and 31 it writes the grid files
// into the working folder: roos-id.asc ("id,m,n" per grid point, id = (n-1)*mmax+m), the points roos-bp_p.gen (grid
// points) and roos-ws_p.gen (cell centres), the cell polygons roos-ws_v.gen, roos-bp_v.gen, roos-u_v.gen and
// roos-v_v.gen, and the grid lines roos-m_l.gen and roos-n_l.gen. With 21 (a GRD file), 23 and 24 it writes the grid
// as an RGF file. With the model input (codes 41 and up, then 132) it writes, beside the exported files (with none, in
// the geometry folder of the working folder of 11), the model files the core reads back: rrbbw_v.gen (the grid cells
// whose centre lies in the sections of 41) and srrbbw_l.gen (their outer cell edges); ovlbw_l.gen/.asc and the run's <run id of 1>.fxw (the weir lines of 101, each with the values of its
// nearest weir point of 102/104, padded to baswaq's ten attributes; empty without 101) and shwvlbw_l.gen (the
// high-water-free lines of 151), these as given, not laid onto the grid lines. Other codes it only lists. The log's
// last line says it finished.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Baswaq
{
    /// <summary>
    /// Each input line is a code and, for every code except 31, the line after it is that code's
    /// value; codes are then looked up by their first occurrence. When 24 is present, the GRD grid
    /// of 21 is written out as RGF. Otherwise the grid comes from the CGRID definition of 26 or the
    /// RGF file of 21, and the grid and model files are written from it. Grids are held as x and y
    /// arrays indexed [m, n], and Shapes builds each ungenerate file whole before it is written.
    /// Any exception ends the run with its message on standard output and exit code 1; this
    /// includes a code that is needed but absent, an unreadable file, or too few grid values.
    /// Success returns 0.
    /// </summary>
    public static class Program
    {
        private static readonly CultureInfo En = CultureInfo.InvariantCulture;

        public static int Main(string[] args)
        {
            var codes = new List<KeyValuePair<string, string>>();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                codes.Add(new KeyValuePair<string, string>(line, line == "31" ? null : Console.In.ReadLine()));
            }
            Func<string, string> value = code => codes.Where(c => c.Key == code).Select(c => c.Value.Trim()).FirstOrDefault();
            Console.WriteLine("baswaq (stand-in)");
            try
            {
                double[,] x, y;
                if (value("24") != null)
                {
                    ReadGrd(value("21"), value("23"), out x, out y);
                    WriteRgf(value("24"), x, y);
                    Console.WriteLine("RGF file " + value("24") + " written");
                }
                else
                {
                    if (value("26") != null) Rectilinear(value("26"), out x, out y);
                    else ReadRgf(value("21"), out x, out y);
                    Console.WriteLine("Grid of " + x.GetLength(0) + " x " + x.GetLength(1) + " points read");
                    if (codes.Any(c => c.Key == "31")) WriteRooster(Directory.GetCurrentDirectory(), x, y);
                    foreach (var c in codes.Where(c => int.TryParse(c.Key, out int n) && n >= 41 && n != 132))
                        Console.WriteLine("Model input " + c.Key + ": " + c.Value);
                    WriteModelFiles(codes, x, y);
                }
                Console.WriteLine("Schrijven bestanden klaar");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }

        private static string Local(string path)
        {
            return path.Trim().Trim('\'', '"').Replace('\\', '/');
        }

        private static double[] Numbers(IEnumerable<string> lines)
        {
            var numbers = new List<double>();
            foreach (var l in lines)
            {
                var tokens = l.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (tokens[i].StartsWith("ETA=", StringComparison.OrdinalIgnoreCase))
                    {
                        if (tokens[i].Length == 4) i++;
                        continue;
                    }
                    numbers.Add(double.Parse(tokens[i], En));
                }
            }
            return numbers.ToArray();
        }

        /// <summary>CGRID XPC= YPC= ALPC= XLENC= YLENC= MXC= MYC=: MXC x MYC meshes, so one point more each way.</summary>
        private static void Rectilinear(string definition, out double[,] x, out double[,] y)
        {
            var v = definition.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1)
                .ToDictionary(t => t.Split('=')[0].ToUpperInvariant(), t => double.Parse(t.Split('=')[1], En));
            int mm = (int)v["MXC"] + 1, nn = (int)v["MYC"] + 1;
            double a = v["ALPC"] * Math.PI / 180, dx = v["XLENC"] / v["MXC"], dy = v["YLENC"] / v["MYC"];
            x = new double[mm, nn];
            y = new double[mm, nn];
            for (int m = 0; m < mm; m++)
                for (int n = 0; n < nn; n++)
                {
                    x[m, n] = v["XPC"] + m * dx * Math.Cos(a) - n * dy * Math.Sin(a);
                    y[m, n] = v["YPC"] + m * dx * Math.Sin(a) + n * dy * Math.Cos(a);
                }
        }

        /// <summary>An RGF file: '*' comments and "key = value" lines, then "mmax nmax", "0 0 0", the x rows and the y rows.</summary>
        private static void ReadRgf(string file, out double[,] x, out double[,] y)
        {
            var lines = File.ReadAllLines(Local(file)).Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("*") && !l.Contains("=") || l.Contains("ETA=")).ToList();
            var size = lines[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            var numbers = Numbers(lines.Skip(2));
            Fill(size[0], size[1], numbers, out x, out y);
        }

        /// <summary>A SWAN GRD file: the x values of every grid point, then the y values; the size comes from "1 1 mxc myc".</summary>
        private static void ReadGrd(string file, string minMax, out double[,] x, out double[,] y)
        {
            var mn = minMax.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            Fill(mn[2] - mn[0] + 2, mn[3] - mn[1] + 2, Numbers(File.ReadAllLines(Local(file))), out x, out y);
        }

        private static void Fill(int mm, int nn, double[] numbers, out double[,] x, out double[,] y)
        {
            if (numbers.Length < 2 * mm * nn)
                throw new InvalidDataException("The grid file holds " + numbers.Length + " values, " + 2 * mm * nn + " expected");
            x = new double[mm, nn];
            y = new double[mm, nn];
            for (int n = 0; n < nn; n++)
                for (int m = 0; m < mm; m++)
                {
                    x[m, n] = numbers[n * mm + m];
                    y[m, n] = numbers[mm * nn + n * mm + m];
                }
        }

        private static void WriteRgf(string file, double[,] x, double[,] y)
        {
            int mm = x.GetLength(0), nn = x.GetLength(1);
            var sb = new StringBuilder("* Written by the baswaq stand-in\nCoordinate System = Cartesian\n");
            sb.AppendFormat(En, "{0} {1}\n0 0 0\n", mm, nn);
            foreach (var grid in new[] { x, y })
                for (int n = 0; n < nn; n++)
                {
                    sb.AppendFormat(En, " ETA= {0,4}", n + 1);
                    for (int m = 0; m < mm; m++) sb.AppendFormat(En, " {0}", grid[m, n]);
                    sb.Append('\n');
                }
            File.WriteAllText(Local(file), sb.ToString());
        }

        private static void WriteRooster(string folder, double[,] x, double[,] y)
        {
            int mm = x.GetLength(0), nn = x.GetLength(1);
            Func<int, int, int> id = (m, n) => n * mm + m + 1;
            Func<double, double, string> xy = (a, b) => a.ToString("R", En) + "," + b.ToString("R", En);
            Func<int, int, string> corner = (m, n) => xy(x[m, n], y[m, n]);
            Func<int, int, string> centre = (m, n) => xy((x[m, n] + x[m + 1, n] + x[m, n + 1] + x[m + 1, n + 1]) / 4, (y[m, n] + y[m + 1, n] + y[m, n + 1] + y[m + 1, n + 1]) / 4);

            var ids = new StringBuilder();
            var bpPoints = new StringBuilder();
            var wsPoints = new StringBuilder();
            var ws = new Shapes();
            var bp = new Shapes();
            var u = new Shapes();
            var v = new Shapes();
            for (int n = 0; n < nn; n++)
                for (int m = 0; m < mm; m++)
                {
                    ids.AppendLine(id(m, n) + "," + (m + 1) + "," + (n + 1));
                    bpPoints.AppendLine(id(m, n) + "," + corner(m, n));
                    if (m + 1 < mm && n + 1 < nn)
                    {
                        wsPoints.AppendLine(id(m, n) + "," + centre(m, n));
                        ws.Add(id(m, n), corner(m, n), corner(m, n + 1), corner(m + 1, n + 1), corner(m + 1, n), corner(m, n));
                    }
                    if (m > 0 && n > 0 && m + 1 < mm && n + 1 < nn)
                        bp.Add(id(m, n), centre(m - 1, n - 1), centre(m - 1, n), centre(m, n), centre(m, n - 1), centre(m - 1, n - 1));
                    if (m > 0 && m + 1 < mm && n + 1 < nn)
                        u.Add(id(m, n), centre(m - 1, n), corner(m, n + 1), centre(m, n), corner(m, n), centre(m - 1, n));
                    if (n > 0 && n + 1 < nn && m + 1 < mm)
                        v.Add(id(m, n), centre(m, n - 1), corner(m, n), centre(m, n), corner(m + 1, n), centre(m, n - 1));
                }
            var mLines = new Shapes();
            for (int m = 0; m < mm; m++) mLines.Add(m + 1, Enumerable.Range(0, nn).Select(n => corner(m, n)).ToArray());
            var nLines = new Shapes();
            for (int n = 0; n < nn; n++) nLines.Add(n + 1, Enumerable.Range(0, mm).Select(m => corner(m, n)).ToArray());

            File.WriteAllText(Path.Combine(folder, "roos-id.asc"), ids.ToString());
            File.WriteAllText(Path.Combine(folder, "roos-bp_p.gen"), bpPoints + "END\n");
            File.WriteAllText(Path.Combine(folder, "roos-ws_p.gen"), wsPoints + "END\n");
            File.WriteAllText(Path.Combine(folder, "roos-ws_v.gen"), ws.ToString());
            File.WriteAllText(Path.Combine(folder, "roos-bp_v.gen"), bp.ToString());
            File.WriteAllText(Path.Combine(folder, "roos-u_v.gen"), u.ToString());
            File.WriteAllText(Path.Combine(folder, "roos-v_v.gen"), v.ToString());
            File.WriteAllText(Path.Combine(folder, "roos-m_l.gen"), mLines.ToString());
            File.WriteAllText(Path.Combine(folder, "roos-n_l.gen"), nLines.ToString());
            Console.WriteLine("Rooster files written in " + folder);
        }

        private static void WriteModelFiles(List<KeyValuePair<string, string>> codes, double[,] x, double[,] y)
        {
            Func<string, string> file = code => codes.Where(c => c.Key == code).Select(c => Local(c.Value)).FirstOrDefault();
            if (!codes.Any(c => c.Key == "132")) return;
            var input = codes.FirstOrDefault(c => int.TryParse(c.Key, out int n) && n >= 41 && n != 132);
            string folder = input.Key != null ? Path.GetDirectoryName(Local(input.Value)) : Path.Combine(Local(codes.First(c => c.Key == "11").Value), "geometry");
            Func<double, double, string> xy = (a, b) => a.ToString("R", En) + "," + b.ToString("R", En);
            if (file("41") != null)
            {
                var sections = ReadBlocks(file("41"));
                int mm = x.GetLength(0) - 1, nn = x.GetLength(1) - 1;
                var active = new bool[mm, nn];
                var cells = new Shapes();
                for (int n = 0; n < nn; n++)
                    for (int m = 0; m < mm; m++)
                    {
                        active[m, n] = Inside(sections, (x[m, n] + x[m + 1, n] + x[m, n + 1] + x[m + 1, n + 1]) / 4, (y[m, n] + y[m + 1, n] + y[m, n + 1] + y[m + 1, n + 1]) / 4);
                        if (active[m, n])
                            cells.Add(n * mm + m + 1, xy(x[m, n], y[m, n]), xy(x[m + 1, n], y[m + 1, n]), xy(x[m + 1, n + 1], y[m + 1, n + 1]), xy(x[m, n + 1], y[m, n + 1]), xy(x[m, n], y[m, n]));
                    }
                var edges = new Shapes();
                int edge = 0;
                Func<int, int, bool> on = (m, n) => m >= 0 && n >= 0 && m < mm && n < nn && active[m, n];
                for (int n = 0; n < nn; n++)
                    for (int m = 0; m < mm; m++)
                    {
                        if (!active[m, n]) continue;
                        if (!on(m, n - 1)) edges.Add(++edge, xy(x[m, n], y[m, n]), xy(x[m + 1, n], y[m + 1, n]));
                        if (!on(m + 1, n)) edges.Add(++edge, xy(x[m + 1, n], y[m + 1, n]), xy(x[m + 1, n + 1], y[m + 1, n + 1]));
                        if (!on(m, n + 1)) edges.Add(++edge, xy(x[m + 1, n + 1], y[m + 1, n + 1]), xy(x[m, n + 1], y[m, n + 1]));
                        if (!on(m - 1, n)) edges.Add(++edge, xy(x[m, n + 1], y[m, n + 1]), xy(x[m, n], y[m, n]));
                    }
                File.WriteAllText(Path.Combine(folder, "rrbbw_v.gen"), cells.ToString());
                File.WriteAllText(Path.Combine(folder, "srrbbw_l.gen"), edges.ToString());
            }
            var weirs = new Shapes();
            var attributes = new StringBuilder();
            if (file("101") != null)
            {
                var points = file("102") == null ? new List<double[]>() : File.ReadAllLines(file("102")).Where(l => l.Trim() != "END" && l.Trim().Length > 0)
                    .Select(l => Numbers(new[] { l })).ToList();
                var values = file("104") == null ? new Dictionary<int, string[]>() : File.ReadAllLines(file("104")).Where(l => l.Trim().Length > 0)
                    .Select(l => l.Split(',')).ToDictionary(a => int.Parse(a[0].Split('.')[0], En), a => a.Skip(1).ToArray());
                int id = 0;
                foreach (var line in ReadBlocks(file("101")))
                {
                    weirs.Add(++id, line.Item2.Select(p => xy(p[0], p[1])).ToArray());
                    var nearest = points.OrderBy(p => Distance(line.Item2, p[1], p[2])).FirstOrDefault();
                    string[] own;
                    if (nearest == null || !values.TryGetValue((int)nearest[0], out own)) own = new string[0];
                    attributes.AppendLine(string.Join(",", new[] { id.ToString(En) }.Concat(own.Select(v => v.Trim())).Concat(Enumerable.Repeat("0", 10)).Take(11)));
                }
            }
            File.WriteAllText(Path.Combine(folder, "ovlbw_l.gen"), weirs.ToString());
            File.WriteAllText(Path.Combine(folder, "ovlbw_l.asc"), attributes.ToString());
            File.WriteAllText(Path.Combine(folder, codes.First(c => c.Key == "1").Value.Trim() + ".fxw"), weirs.ToString());
            if (file("151") != null)
            {
                var lines = new Shapes();
                int id = 0;
                foreach (var line in ReadBlocks(file("151"))) lines.Add(++id, line.Item2.Select(p => xy(p[0], p[1])).ToArray());
                File.WriteAllText(Path.Combine(folder, "shwvlbw_l.gen"), lines.ToString());
            }
            Console.WriteLine("Model files written in " + folder);
        }

        /// <summary>The blocks of an ungenerate file: an id line, vertex lines, END; an END in place of an id ends it.</summary>
        private static List<Tuple<int, List<double[]>>> ReadBlocks(string file)
        {
            var blocks = new List<Tuple<int, List<double[]>>>();
            List<double[]> vertices = null;
            foreach (var raw in File.ReadAllLines(file))
            {
                var line = raw.Trim();
                if (line.Length == 0) continue;
                if (vertices == null)
                {
                    if (line == "END") break;
                    vertices = new List<double[]>();
                    blocks.Add(Tuple.Create((int)Numbers(new[] { line })[0], vertices));
                }
                else if (line == "END") vertices = null;
                else vertices.Add(Numbers(new[] { line }));
            }
            return blocks;
        }

        /// <summary>Even-odd rule over every ring, so the holes (id -99999) of a polygon lie outside it.</summary>
        private static bool Inside(List<Tuple<int, List<double[]>>> rings, double px, double py)
        {
            bool inside = false;
            foreach (var ring in rings)
                for (int i = 0, j = ring.Item2.Count - 1; i < ring.Item2.Count; j = i++)
                {
                    double[] a = ring.Item2[i], b = ring.Item2[j];
                    if ((a[1] > py) != (b[1] > py) && px < (b[0] - a[0]) * (py - a[1]) / (b[1] - a[1]) + a[0]) inside = !inside;
                }
            return inside;
        }

        private static double Distance(List<double[]> line, double px, double py)
        {
            double best = double.MaxValue;
            for (int i = 1; i < line.Count; i++)
            {
                double ax = line[i - 1][0], ay = line[i - 1][1], dx = line[i][0] - ax, dy = line[i][1] - ay;
                double t = dx == 0 && dy == 0 ? 0 : Math.Max(0, Math.Min(1, ((px - ax) * dx + (py - ay) * dy) / (dx * dx + dy * dy)));
                best = Math.Min(best, Math.Sqrt(Math.Pow(ax + t * dx - px, 2) + Math.Pow(ay + t * dy - py, 2)));
            }
            return best;
        }

        /// <summary>Ungenerate blocks: the id, its vertices "x,y", END; a last END closes the file.</summary>
        private sealed class Shapes
        {
            private readonly StringBuilder _text = new StringBuilder();
            public void Add(int id, params string[] vertices)
            {
                _text.AppendLine(id.ToString(En));
                foreach (var vertex in vertices) _text.AppendLine(vertex);
                _text.AppendLine("END");
            }
            public override string ToString() { return _text + "END\n"; }
        }
    }
}
