// Stand-in for the ArcGIS Pro system geoprocessing tools that the add-in calls, working on the
// file-backed store. Tools not written here answer as failed ("not available"); 3D Analyst (3d.*)
// and Spatial Analyst (sa.*) tools answer as failed for want of a licence.
using ArcGIS.Core.Data;

namespace ArcGIS.Desktop.Core.Geoprocessing
{
    internal static partial class SystemTools
    {
        /// <summary>
        /// Run looks the tool name up in Tools and calls the method with the values, an overwrite
        /// flag and the message list, then wraps the outcome in a result; every exception becomes
        /// code 999999 rather than ArcGIS Pro's own error codes, and only overwriteoutput is read
        /// from the environment.
        /// </summary>
        private delegate void Tool(IReadOnlyList<string> values, bool overwrite, List<IGPMessage> messages);

        /// <summary>
        /// Compact has an empty body here, while ArcGIS Pro compacts a geodatabase.
        /// </summary>
        private static readonly Dictionary<string, Tool> Tools = new(StringComparer.OrdinalIgnoreCase)
        {
            ["management.Copy"] = Copy,
            ["management.Delete"] = Delete,
            ["management.DeleteRows"] = DeleteRows,
            ["management.Append"] = Append,
            ["management.CopyFeatures"] = CopyFeatures,
            ["management.MultipartToSinglepart"] = MultipartToSinglepart,
            ["management.RepairGeometry"] = RepairGeometry,
            ["management.Merge"] = Merge,
            ["management.Dissolve"] = Dissolve,
            ["management.PolygonToLine"] = PolygonToLine,
            ["management.AddField"] = AddField,
            ["management.DeleteField"] = DeleteField,
            ["management.AlterField"] = AlterField,
            ["management.CalculateField"] = CalculateField,
            ["management.CreateFeatureclass"] = CreateFeatureclass,
            ["management.DefineProjection"] = DefineProjection,
            ["management.Project"] = Project,
            ["management.Mosaic"] = Mosaic,
            ["management.Compact"] = (v, o, m) => { },
            ["analysis.Clip"] = Clip,
            ["management.Clip"] = ClipRaster,
            ["analysis.Erase"] = Erase,
            ["analysis.Update"] = Update,
            ["analysis.Buffer"] = Buffer,
            ["analysis.Select"] = Export,
            ["conversion.ExportFeatures"] = Export,
            ["conversion.ExportTable"] = Export,
            ["edit.Generalize"] = Generalize,
            ["lr.MakeRouteEventLayer"] = MakeRouteEventLayer,
        };

        public static IGPResult Run(string tool, IReadOnlyList<string> values, IDictionary<string, string> env)
        {
            var messages = new List<IGPMessage> { new GPMessage(GPMessageType.ProcessStart, $"Start {tool}") };
            if (tool.StartsWith("3d.", StringComparison.OrdinalIgnoreCase) || tool.StartsWith("sa.", StringComparison.OrdinalIgnoreCase))
                return Failed(messages, 10, $"{tool}: the {(tool.StartsWith("3d.") ? "3D Analyst" : "Spatial Analyst")} extension license is not available.");
            if (!Tools.TryGetValue(tool, out var run))
                return Failed(messages, 1, $"{tool}: tool not available.");
            bool overwrite = env.TryGetValue("overwriteoutput", out var o) && o == "true";
            try
            {
                run(values, overwrite, messages);
            }
            catch (Exception e)
            {
                return Failed(messages, 999999, $"{tool}: {e.Message}");
            }
            messages.Add(new GPMessage(GPMessageType.ProcessStop, $"Succeeded {tool}"));
            return new GPResult { ReturnValue = values.Count > 1 ? values[1] : values.FirstOrDefault() ?? "", Values = values, Messages = messages };
        }

        private static IGPResult Failed(List<IGPMessage> messages, int code, string text)
        {
            messages.Add(new GPMessage(GPMessageType.Error, text, code));
            return new GPResult { IsFailed = true, ErrorCode = code, Messages = messages };
        }

        /// <summary>Copies a workspace folder or a dataset to the output path.</summary>
        private static void Copy(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var input = FileStore.Normalize(v[0]);
            var output = FileStore.Normalize(v[1]);
            if (Directory.Exists(input))
            {
                if (Directory.Exists(output))
                {
                    if (!overwrite) throw new IOException($"{v[1]} already exists.");
                    Directory.Delete(output, true);
                }
                CopyFolder(input, output);
                return;
            }
            var file = FileStore.FindDatasetFile(input) ?? throw new IOException($"{v[0]} does not exist.");
            if (File.Exists(output + FileStore.Extension) && !overwrite) throw new IOException($"{v[1]} already exists.");
            Directory.CreateDirectory(Path.GetDirectoryName(output)!);
            File.Copy(file, output + FileStore.Extension, true);
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>Deletes each given workspace or dataset (a list is ';'-separated).</summary>
        private static void Delete(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            foreach (var item in v[0].Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var path = FileStore.Normalize(item.Trim('\'', ' '));
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                    continue;
                }
                var file = FileStore.FindDatasetFile(path) ?? throw new IOException($"{item} does not exist.");
                File.Delete(file);
            }
        }

        /// <summary>
        /// Every row is cleared, whereas ArcGIS Pro deletes only the selected rows of a layer or
        /// view that has a selection.
        /// </summary>
        private static void DeleteRows(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var file = FileStore.FindDatasetFile(v[0]) ?? throw new IOException($"{v[0]} does not exist.");
            var data = FileStore.Read(file);
            data.Rows.Clear();
            FileStore.Write(file, data);
        }

        /// <summary>Adds the rows of the inputs to the target, by field name (schema type NO_TEST: missing fields stay empty).</summary>
        private static void Append(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            // The field-mapping parameter is ignored, and TEST here checks only that fields exist,
            // not their types as ArcGIS Pro does.
            var targetFile = FileStore.FindDatasetFile(v[1]) ?? throw new IOException($"{v[1]} does not exist.");
            var target = FileStore.Read(targetFile);
            var test = v.Count < 3 || string.IsNullOrEmpty(v[2]) || v[2].Equals("TEST", StringComparison.OrdinalIgnoreCase);
            foreach (var input in v[0].Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var source = FileStore.Read(FileStore.FindDatasetFile(input) ?? throw new IOException($"{input} does not exist."));
                var map = target.Fields.Select(f => source.Fields.FindIndex(s =>
                    string.Equals(s.Name, f.Name, StringComparison.OrdinalIgnoreCase) || (s.Type == FieldType.Geometry && f.Type == FieldType.Geometry))).ToList();
                if (test && target.Fields.Where(f => f.Type != FieldType.OID).Select((f, i) => map[target.Fields.IndexOf(f)]).Any(i => i < 0))
                    throw new InvalidOperationException("The schemas of input and target do not match.");
                foreach (var row in source.Rows)
                {
                    long id = target.NextObjectId++;
                    target.Rows.Add(target.Fields.Select((f, i) => f.Type == FieldType.OID ? id.ToString() : map[i] < 0 ? null : row[map[i]]).ToList());
                }
            }
            FileStore.Write(targetFile, target);
        }
    }
}
