// Stand-in store behind ArcGIS.Core.Data: a workspace is a folder (a file geodatabase a folder named
// *.gdb), a feature dataset a sub-folder, and a table, feature class, raster or terrain one text
// (JSON) file "<name>.json" with its fields and rows; geometry is kept as WKT.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ArcGIS.Core.Data
{
    /// <summary>Contents of one dataset file.</summary>
    public class StoredDataset
    {
        /// <summary>Table, FeatureClass, RasterDataset, MosaicDataset, Terrain.</summary>
        public string Kind { get; set; } = "Table";
        public string? ShapeType { get; set; }
        public bool HasZ { get; set; }
        public int Wkid { get; set; }
        public List<StoredField> Fields { get; set; } = new();
        public List<List<string?>> Rows { get; set; } = new();
        public List<string> Indexes { get; set; } = new();
        public long NextObjectId { get; set; } = 1;
    }

    public class StoredField
    {
        public string Name { get; set; } = "";
        public FieldType Type { get; set; }
    }

    /// <summary>Path handling and file access of the store.</summary>
    public static class FileStore
    {
        public const string Extension = ".json";
        public const string DatasetInfoFile = "_dataset.json";

        private static readonly JsonSerializerOptions Options = new()
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>The folder behind "memory" / "in_memory" paths.</summary>
        public static string MemoryFolder { get; } = Path.Combine(Path.GetTempPath(), $"pro-standin-memory-{Environment.ProcessId}");

        /// <summary>Turns a Windows-style or memory path into a path of this machine.</summary>
        public static string Normalize(string path)
        {
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                path = new Uri(path).LocalPath;
            path = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            foreach (var memory in new[] { "memory", "in_memory" })
            {
                if (path.Equals(memory, StringComparison.OrdinalIgnoreCase))
                    return Ensure(MemoryFolder);
                if (path.StartsWith(memory + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    return Path.Combine(Ensure(MemoryFolder), path[(memory.Length + 1)..]);
            }
            return path.Length > 1 ? path.TrimEnd(Path.DirectorySeparatorChar) : path;
        }

        private static string Ensure(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Normalize(Uri uri) => Normalize(uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString);

        /// <summary>File of the dataset at a full path (workspace\[dataset\]name), or null when none.</summary>
        public static string? FindDatasetFile(string datasetPath)
        {
            var path = Normalize(datasetPath);
            if (File.Exists(path + Extension)) return path + Extension;
            var folder = Path.GetDirectoryName(path);
            var name = Path.GetFileName(path);
            if (folder != null && Directory.Exists(folder))
                return FindInWorkspace(folder, name);
            return null;
        }

        /// <summary>Finds a dataset by name at the root of the workspace or in one of its feature datasets.</summary>
        public static string? FindInWorkspace(string workspace, string name)
        {
            var direct = Path.Combine(workspace, name + Extension);
            if (File.Exists(direct)) return direct;
            if (!Directory.Exists(workspace)) return null;
            foreach (var sub in Directory.GetDirectories(workspace))
            {
                var candidate = Path.Combine(sub, name + Extension);
                if (File.Exists(candidate)) return candidate;
            }
            return null;
        }

        public static StoredDataset Read(string file) =>
            JsonSerializer.Deserialize<StoredDataset>(File.ReadAllText(file), Options) ?? new StoredDataset();

        public static void Write(string file, StoredDataset data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            File.WriteAllText(file, JsonSerializer.Serialize(data, Options));
        }

        /// <summary>Spatial reference (wkid) of a feature dataset folder.</summary>
        public static int ReadDatasetWkid(string folder)
        {
            var info = Path.Combine(folder, DatasetInfoFile);
            return File.Exists(info) ? Read(info).Wkid : 0;
        }

        public static void WriteDatasetInfo(string folder, int wkid)
        {
            Directory.CreateDirectory(folder);
            Write(Path.Combine(folder, DatasetInfoFile), new StoredDataset { Kind = "FeatureDataset", Wkid = wkid });
        }

        public static bool IsDatasetFile(string file) =>
            file.EndsWith(Extension, StringComparison.OrdinalIgnoreCase) && Path.GetFileName(file) != DatasetInfoFile;

        public static string ToText(object? value) => value switch
        {
            null or DBNull => null!,
            Geometry.Geometry g => g.ToString(),
            DateTime d => d.ToString("o", CultureInfo.InvariantCulture),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()!
        };

        public static object? FromText(string? text, FieldType type, Geometry.SpatialReference? sr)
        {
            if (text == null) return null;
            var c = CultureInfo.InvariantCulture;
            return type switch
            {
                FieldType.SmallInteger => short.Parse(text, c),
                FieldType.Integer => int.Parse(text, c),
                FieldType.BigInteger or FieldType.OID => long.Parse(text, c),
                FieldType.Single => float.Parse(text, c),
                FieldType.Double => double.Parse(text, c),
                FieldType.Date => DateTime.Parse(text, c, DateTimeStyles.RoundtripKind),
                FieldType.Geometry => Geometry.Geometry.Wrap(new NetTopologySuite.IO.WKTReader().Read(text), sr),
                _ => text
            };
        }
    }
}
