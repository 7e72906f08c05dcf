// Stand-in for the ArcGIS Pro system tools on features and tables (analysis, conversion, editing,
// linear referencing, data management) that the add-in calls: small real work on the file-backed
// store, with the geometry done by NetTopologySuite.
using System.Globalization;
using ArcGIS.Core.Data;
using NetTopologySuite.Operation.Union;
using NetTopologySuite.Simplify;
using NG = NetTopologySuite.Geometries;

namespace ArcGIS.Desktop.Core.Geoprocessing
{
    internal static partial class SystemTools
    {
        /// <summary>
        /// Tools here load whole datasets from the file-backed store, work on their rows in memory
        /// with NetTopologySuite geometry read from WKT, and write the result as a file; unlike
        /// ArcGIS Pro, no layer selection limits the rows a tool reads.
        /// </summary>
        private static readonly NetTopologySuite.IO.WKTReader Reader = new();

        private static (string File, StoredDataset Data) Load(string path)
        {
            var file = FileStore.FindDatasetFile(path);
            // A layer made by a tool (a route event layer) is found by its name alone.
            if (file == null && !path.Contains('\\') && !path.Contains('/'))
                file = FileStore.FindDatasetFile(Path.Combine("memory", path));
            if (file == null) throw new IOException($"{path} does not exist.");
            return (file, FileStore.Read(file));
        }

        /// <summary>The file an output goes to; an existing output is replaced only with overwriteoutput set.</summary>
        private static string OutputFile(string path, bool overwrite)
        {
            var existing = FileStore.FindDatasetFile(path);
            if (existing != null && !overwrite) throw new IOException($"{path} already exists.");
            return existing ?? FileStore.Normalize(path) + FileStore.Extension;
        }

        private static StoredDataset Schema(StoredDataset source, IEnumerable<StoredField>? fields = null, string? shapeType = null) => new()
        {
            Kind = source.Kind,
            ShapeType = shapeType ?? source.ShapeType,
            HasZ = source.HasZ,
            Wkid = source.Wkid,
            Fields = (fields ?? source.Fields).Select(f => new StoredField { Name = f.Name, Type = f.Type }).ToList()
        };

        private static int ShapeIndex(StoredDataset data) => data.Fields.FindIndex(f => f.Type == FieldType.Geometry);
        private static int OidIndex(StoredDataset data) => data.Fields.FindIndex(f => f.Type == FieldType.OID);

        private static NG.Geometry? Shape(StoredDataset data, List<string?> row)
        {
            int i = ShapeIndex(data);
            return i < 0 || i >= row.Count || row[i] == null ? null : Reader.Read(row[i]);
        }

        private static void Add(StoredDataset data, List<string?> values, NG.Geometry? shape = null)
        {
            var row = values.ToList();
            while (row.Count < data.Fields.Count) row.Add(null);
            int oid = OidIndex(data);
            if (oid >= 0) row[oid] = (data.NextObjectId++).ToString(CultureInfo.InvariantCulture);
            int s = ShapeIndex(data);
            if (shape != null && s >= 0) row[s] = shape.AsText();
            data.Rows.Add(row);
        }

        /// <summary>Values of a row in the order of the target's fields, matched by name.</summary>
        private static List<string?> MapRow(StoredDataset source, List<string?> row, StoredDataset target) =>
            target.Fields.Select(f =>
            {
                int i = source.Fields.FindIndex(s => s.Name.Equals(f.Name, StringComparison.OrdinalIgnoreCase) || (s.Type == FieldType.Geometry && f.Type == FieldType.Geometry));
                return i < 0 || i >= row.Count ? null : row[i];
            }).ToList();

        private static NG.Geometry UnionOf(StoredDataset data) =>
            UnaryUnionOp.Union(data.Rows.Select(r => Shape(data, r)).Where(g => g != null && !g.IsEmpty).Select(g => g!.IsValid ? g : g.Buffer(0)).ToList())
            ?? NG.GeometryFactory.Default.CreateGeometryCollection();

        /// <summary>Keeps the parts of a result that have the dimension of the input (a polygon clip may give lines and points too).</summary>
        private static NG.Geometry Keep(NG.Geometry g, NG.Dimension dimension)
        {
            if (g is not NG.GeometryCollection || g is NG.MultiPoint || g is NG.MultiLineString || g is NG.MultiPolygon)
                return g.Dimension == dimension ? g : NG.GeometryFactory.Default.CreateGeometryCollection();
            var parts = Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).Where(p => p.Dimension == dimension).ToList();
            return NG.GeometryFactory.Default.BuildGeometry(parts);
        }

        private static void Write(string output, bool overwrite, StoredDataset data) => FileStore.Write(OutputFile(output, overwrite), data);

        /// <summary>Runs an overlay of each input feature with the union of the overlay features.</summary>
        private static void Overlay(IReadOnlyList<string> v, bool overwrite, Func<NG.Geometry, NG.Geometry, NG.Geometry> operation)
        {
            var (_, input) = Load(v[0]);
            var (_, overlay) = Load(v[1]);
            var union = UnionOf(overlay);
            var output = Schema(input);
            foreach (var row in input.Rows)
            {
                var shape = Shape(input, row);
                if (shape == null) continue;
                var result = Keep(operation(shape.IsValid ? shape : shape.Buffer(0), union), shape.Dimension);
                if (!result.IsEmpty) Add(output, row, result);
            }
            Write(v[2], overwrite, output);
        }

        private static void Clip(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages) => Overlay(v, overwrite, (a, b) => a.Intersection(b));

        /// <summary>
        /// input raster, rectangle, output, template features, no data, "ClippingGeometry": the cells
        /// (stored as points with their VALUE) inside the template features.
        /// </summary>
        private static void ClipRaster(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages) =>
            Overlay(new[] { v[0], v[3], v[2] }, overwrite, (a, b) => a.Intersection(b));

        /// <summary>
        /// inputs, target raster: the cells of the inputs put into the target raster in place, a cell replacing the
        /// target's cell at its place (mosaic operator LAST).
        /// </summary>
        private static void Mosaic(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (file, target) = Load(v[1]);
            foreach (var input in v[0].Split(';', StringSplitOptions.RemoveEmptyEntries).Select(i => Load(i.Trim('\'', ' ')).Data))
                foreach (var row in input.Rows)
                {
                    var cell = Shape(input, row)?.Coordinate;
                    target.Rows.RemoveAll(r => Shape(target, r)?.Coordinate.Equals2D(cell) == true);
                    Add(target, MapRow(input, row, target));
                }
            FileStore.Write(file, target);
        }

        private static void Erase(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages) => Overlay(v, overwrite, (a, b) => a.Difference(b));

        /// <summary>The input features outside the update features, then the update features, in the input's fields.</summary>
        private static void Update(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (_, input) = Load(v[0]);
            var (_, update) = Load(v[1]);
            var union = UnionOf(update);
            var output = Schema(input);
            foreach (var row in input.Rows)
            {
                var shape = Shape(input, row);
                if (shape == null) continue;
                var rest = Keep(shape.Difference(union), shape.Dimension);
                if (!rest.IsEmpty) Add(output, row, rest);
            }
            foreach (var row in update.Rows)
                Add(output, MapRow(update, row, output));
            Write(v[2], overwrite, output);
        }

        private static void Buffer(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (_, input) = Load(v[0]);
            // Only the leading number of the distance is read and its unit is dropped, whereas
            // ArcGIS Pro converts a linear unit such as "5 Kilometers"; a distance field and the
            // line side, end type and dissolve parameters are not applied here.
            var distance = double.Parse(v[2].Split(' ')[0], CultureInfo.InvariantCulture);
            var output = Schema(input, shapeType: "Polygon");
            foreach (var row in input.Rows)
            {
                var shape = Shape(input, row);
                if (shape != null) Add(output, row, shape.Buffer(distance));
            }
            Write(v[1], overwrite, output);
        }

        /// <summary>Select, ExportFeatures and ExportTable: the rows that meet the where clause.</summary>
        private static void Export(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (_, input) = Load(v[0]);
            var where = v.Count > 2 ? v[2] : null;
            var output = Schema(input);
            var sr = ArcGIS.Core.Geometry.SpatialReferenceBuilder.CreateSpatialReference(input.Wkid);
            foreach (var row in input.Rows)
            {
                bool match = WhereClause.Matches(where, name =>
                {
                    int i = input.Fields.FindIndex(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                    if (i < 0) throw new InvalidOperationException($"Field {name} does not exist.");
                    return FileStore.FromText(row[i], input.Fields[i].Type, sr);
                });
                if (match) Add(output, row);
            }
            Write(v[1], overwrite, output);
        }

        private static void CopyFeatures(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (_, input) = Load(v[0]);
            var output = Schema(input);
            foreach (var row in input.Rows) Add(output, row);
            Write(v[1], overwrite, output);
        }

        /// <summary>One feature per part, with the object id of the feature it came from in ORIG_FID.</summary>
        private static void MultipartToSinglepart(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (_, input) = Load(v[0]);
            var output = Schema(input);
            output.Fields.Add(new StoredField { Name = "ORIG_FID", Type = FieldType.Integer });
            int oid = OidIndex(input);
            foreach (var row in input.Rows)
            {
                var shape = Shape(input, row);
                if (shape == null) continue;
                for (int i = 0; i < shape.NumGeometries; i++)
                {
                    var values = MapRow(input, row, output);
                    values[^1] = oid >= 0 ? row[oid] : null;
                    Add(output, values, shape.GetGeometryN(i));
                }
            }
            Write(v[1], overwrite, output);
        }

        /// <summary>Deletes features without geometry and makes invalid polygons valid, in place.</summary>
        private static void RepairGeometry(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (file, data) = Load(v[0]);
            int s = ShapeIndex(data);
            // Empty and null shapes are always deleted here, because the delete-null parameter
            // (v[1]) is not read; ArcGIS Pro keeps them with KEEP_NULL and repairs more kinds of
            // problem than invalid polygons.
            if (s < 0) throw new InvalidOperationException($"{v[0]} has no geometry.");
            data.Rows = data.Rows.Where(r => r[s] != null && !Reader.Read(r[s]).IsEmpty).ToList();
            foreach (var row in data.Rows)
            {
                var shape = Reader.Read(row[s]);
                if (!shape.IsValid && shape.Dimension == NG.Dimension.Surface) row[s] = shape.Buffer(0).AsText();
            }
            FileStore.Write(file, data);
        }

        /// <summary>Simplifies lines and polygon outlines within the tolerance (Douglas-Peucker), in place.</summary>
        private static void Generalize(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (file, data) = Load(v[0]);
            // The tolerance must be a plain number here, while ArcGIS Pro also takes a linear unit
            // such as "10 Meters", which this parse rejects.
            double tolerance = v.Count > 1 && v[1] != "" ? double.Parse(v[1], CultureInfo.InvariantCulture) : 0;
            int s = ShapeIndex(data);
            foreach (var row in data.Rows.Where(r => r[s] != null))
                row[s] = TopologyPreservingSimplifier.Simplify(Reader.Read(row[s]), tolerance).AsText();
            FileStore.Write(file, data);
        }

        /// <summary>The rows of all inputs in one new dataset with the fields of the first input.</summary>
        private static void Merge(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var inputs = v[0].Split(';', StringSplitOptions.RemoveEmptyEntries).Select(i => Load(i.Trim('\'', ' ')).Data).ToList();
            var output = Schema(inputs[0]);
            foreach (var input in inputs)
                foreach (var row in input.Rows)
                    Add(output, MapRow(input, row, output));
            Write(v[1], overwrite, output);
        }

        /// <summary>Unions the features with equal values in the dissolve fields; SINGLE_PART splits the results.</summary>
        private static void Dissolve(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (_, input) = Load(v[0]);
            var names = (v.Count > 2 ? v[2] : "").Split(';', StringSplitOptions.RemoveEmptyEntries);
            var indexes = names.Select(n => input.Fields.FindIndex(f => f.Name.Equals(n, StringComparison.OrdinalIgnoreCase))).ToList();
            if (indexes.Any(i => i < 0)) throw new InvalidOperationException("Dissolve field does not exist.");
            var fields = new List<StoredField> { new() { Name = "OBJECTID", Type = FieldType.OID } };
            fields.AddRange(indexes.Select(i => input.Fields[i]));
            fields.Add(new StoredField { Name = "Shape", Type = FieldType.Geometry });
            var output = Schema(input, fields);
            // The statistics fields (v[3]) and the unsplit-lines option are not read, so no
            // summary fields are made as they are in ArcGIS Pro.
            bool single = v.Count > 4 && v[4] == "SINGLE_PART";
            foreach (var group in input.Rows.GroupBy(r => string.Join("\u0001", indexes.Select(i => r[i]))))
            {
                var union = UnaryUnionOp.Union(group.Select(r => Shape(input, r)).Where(g => g != null).ToList()!);
                if (union == null) continue;
                var values = new List<string?> { null };
                values.AddRange(indexes.Select(i => group.First()[i]));
                values.Add(null);
                for (int p = 0; p < (single ? union.NumGeometries : 1); p++)
                    Add(output, values, single ? union.GetGeometryN(p) : union);
            }
            Write(v[1], overwrite, output);
        }

        private static void PolygonToLine(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (_, input) = Load(v[0]);
            var output = Schema(input, shapeType: "Polyline");
            foreach (var row in input.Rows)
            {
                var shape = Shape(input, row);
                if (shape != null) Add(output, row, shape.Boundary);
            }
            Write(v[1], overwrite, output);
        }

        private static FieldType TypeOf(string name) => name.ToUpperInvariant() switch
        {
            "SHORT" => FieldType.SmallInteger,
            "LONG" => FieldType.Integer,
            "BIGINTEGER" => FieldType.BigInteger,
            "FLOAT" => FieldType.Single,
            "DOUBLE" => FieldType.Double,
            "DATE" => FieldType.Date,
            _ => FieldType.String
        };

        private static void AddField(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (file, data) = Load(v[0]);
            if (data.Fields.Any(f => f.Name.Equals(v[1], StringComparison.OrdinalIgnoreCase)))
            {
                messages.Add(new GPMessage(GPMessageType.Warning, $"A field named {v[1]} already exists."));
                return;
            }
            data.Fields.Add(new StoredField { Name = v[1], Type = TypeOf(v[2]) });
            foreach (var row in data.Rows) row.Add(null);
            FileStore.Write(file, data);
        }

        private static void DeleteField(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (file, data) = Load(v[0]);
            foreach (var name in v[1].Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = data.Fields.FindIndex(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (i < 0) throw new InvalidOperationException($"Field {name} does not exist.");
                data.Fields.RemoveAt(i);
                foreach (var row in data.Rows) if (i < row.Count) row.RemoveAt(i);
            }
            FileStore.Write(file, data);
        }

        private static void AlterField(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (file, data) = Load(v[0]);
            var field = data.Fields.Find(f => f.Name.Equals(v[1], StringComparison.OrdinalIgnoreCase)) ?? throw new InvalidOperationException($"Field {v[1]} does not exist.");
            // Only the name changes here; ArcGIS Pro's Alter Field also takes an alias, type,
            // length and nullability, which are ignored.
            field.Name = v[2];
            FileStore.Write(file, data);
        }

        /// <summary>Expressions of the forms the add-in uses: None, a number, a quoted text, or !field!.</summary>
        private static void CalculateField(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (file, data) = Load(v[0]);
            int target = data.Fields.FindIndex(f => f.Name.Equals(v[1], StringComparison.OrdinalIgnoreCase));
            if (target < 0) throw new InvalidOperationException($"Field {v[1]} does not exist.");
            var expression = v[2].Trim();
            Func<List<string?>, string?> value;
            if (expression == "None") value = _ => null;
            else if (expression.Length > 1 && expression[0] == '!' && expression[^1] == '!')
            {
                int source = data.Fields.FindIndex(f => f.Name.Equals(expression[1..^1], StringComparison.OrdinalIgnoreCase));
                if (source < 0) throw new InvalidOperationException($"Field {expression} does not exist.");
                value = row => row[source];
            }
            else if (expression.Length > 1 && (expression[0] == '"' || expression[0] == '\'') && expression[^1] == expression[0]) value = _ => expression[1..^1];
            else if (double.TryParse(expression, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) value = _ => expression;
            else throw new NotSupportedException($"Expression {expression} is not supported.");
            foreach (var row in data.Rows) row[target] = value(row);
            FileStore.Write(file, data);
        }

        /// <summary>workspace, name, geometry type, template, has M, has Z, spatial reference.</summary>
        private static void CreateFeatureclass(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var workspace = FileStore.Normalize(v[0]);
            StoredDataset? template = v.Count > 3 && v[3] != "" ? Load(v[3]).Data : null;
            var data = template != null ? Schema(template) : new StoredDataset
            {
                Kind = "FeatureClass",
                Fields = { new StoredField { Name = "OBJECTID", Type = FieldType.OID }, new StoredField { Name = "Shape", Type = FieldType.Geometry } }
            };
            data.Kind = "FeatureClass";
            if (v.Count > 2 && v[2] != "")
                data.ShapeType = v[2].ToUpperInvariant() switch { "POLYGON" => "Polygon", "POLYLINE" => "Polyline", "MULTIPOINT" => "Multipoint", _ => "Point" };
            // The has-M parameter (v[4]) is not read, so M values are never enabled as they can be
            // in ArcGIS Pro, and the spatial reference is taken only as a numeric code.
            if (v.Count > 5 && v[5] == "ENABLED") data.HasZ = true;
            if (v.Count > 6 && int.TryParse(v[6], out var wkid)) data.Wkid = wkid;
            else if (data.Wkid == 0) data.Wkid = FileStore.ReadDatasetWkid(workspace);
            Write(Path.Combine(workspace, v[1]), overwrite, data);
        }

        /// <summary>Records the spatial reference of a feature dataset (and its contents) or of one dataset.</summary>
        private static void DefineProjection(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var path = FileStore.Normalize(v[0]);
            int wkid = int.Parse(v[1], CultureInfo.InvariantCulture);
            var files = new List<string>();
            if (Directory.Exists(path))
            {
                FileStore.WriteDatasetInfo(path, wkid);
                files.AddRange(Directory.GetFiles(path).Where(FileStore.IsDatasetFile));
            }
            else files.Add(Load(v[0]).File);
            foreach (var file in files)
            {
                var data = FileStore.Read(file);
                data.Wkid = wkid;
                FileStore.Write(file, data);
            }
        }

        /// <summary>
        /// routes, route id field, event table, event properties ("id POINT measure"), output layer, -, error field:
        /// a point event layer in the memory workspace with the event rows and, as asked, LOC_ERROR
        /// telling whether the event's route was found.
        /// </summary>
        private static void MakeRouteEventLayer(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var (_, routes) = Load(v[0]);
            var (_, events) = Load(v[2]);
            int routeId = routes.Fields.FindIndex(f => f.Name.Equals(v[1], StringComparison.OrdinalIgnoreCase));
            var properties = v[3].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int eventId = events.Fields.FindIndex(f => f.Name.Equals(properties[0], StringComparison.OrdinalIgnoreCase));
            if (routeId < 0 || eventId < 0) throw new InvalidOperationException("Route identifier field does not exist.");
            var ids = routes.Rows.Select(r => r[routeId]).ToHashSet();
            bool errorField = v.Count > 6 && v[6] == "ERROR_FIELD";
            var output = Schema(events);
            if (errorField) output.Fields.Add(new StoredField { Name = "LOC_ERROR", Type = FieldType.String });
            // Event rows are copied unchanged and no point is placed along a route by its measure,
            // whereas ArcGIS Pro gives each event a shape from its route; LOC_ERROR here only
            // records whether the route id exists.
            foreach (var row in events.Rows)
            {
                var values = row.ToList();
                if (errorField) values.Add(ids.Contains(row[eventId]) ? "NO ERROR" : "ROUTE NOT FOUND");
                output.Rows.Add(values);
            }
            output.NextObjectId = events.NextObjectId;
            var name = v[4].Contains('\\') || v[4].Contains('/') ? v[4] : Path.Combine("memory", v[4]);
            FileStore.Write(OutputFile(name, true), output);
        }
    }
}
