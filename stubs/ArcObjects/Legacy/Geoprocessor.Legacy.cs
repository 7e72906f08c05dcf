// Stand-in for ArcObjects namespace ESRI.ArcGIS.Geoprocessor: the further system tools that the older functions of
// Baseline.Core run (weirs, SOBEK-WAQUA relation, WAQUA initial water level ...), on the file-backed store: Calculate
// Field with the expression forms those functions write (a field "[NAME]", a number, "number + [NAME]" or "[NAME] /
// [NAME]"; a missing Shape_Area/Shape_Length is the shape's own), Statistics, Merge, Select, Table Select, Rename,
// Create Table, and the polygon overlays Union and Intersect (output fields "FID_<input>" and each input's fields, a
// clashing name taking "_1"; a polygon output gets Shape_Length and Shape_Area as a file geodatabase keeps them), and
// Select Layer By Attribute: a feature layer keeps the selection, and Calculate Field given that layer (or its name in
// the host's map) works on the selected rows only; Transform Route Events: point events (route id NUMMER or NUMBER,
// MEASURE) placed on the old routes and given the id and measure of each target route through that place. A tool given
// a layer file (.lyr) reads its layer's rows, joined to the layer's table when it has one. Other tools stay
// unavailable.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geoprocessor
{
    internal static partial class SystemTools
    {
        private static bool RunLegacy(IGPProcess p, bool overwrite, GeoProcessorResultImpl result)
        {
            var calculate = p as DataManagementTools.CalculateField;
            if (calculate != null)
            {
                var layer = Layer(calculate.in_table);
                var table = layer == null ? Table(calculate.in_table) : Table(layer.FeatureClass);
                int o = table.OidIndex;
                var rows = layer == null || layer.SelectedOids == null ? table.Rows : table.Rows.Where(r => layer.SelectedOids.Contains(Convert.ToInt32(r[o]))).ToList();
                // The tool's expression_type is not read: every expression goes through the
                // pattern matching in CalculateField, whereas ArcGIS runs it as VB or Python code.
                CalculateField(table, rows, Text(calculate.field), Text(calculate.expression));
                return true;
            }
            var selectLayer = p as DataManagementTools.SelectLayerByAttribute;
            if (selectLayer != null)
            {
                var layer = Layer(selectLayer.in_layer_or_view);
                if (layer == null) throw new ArgumentException("ERROR 000732: Layer " + Geoprocessor.Name(selectLayer.in_layer_or_view) + " does not exist.");
                var table = Table(layer.FeatureClass);
                int o = table.OidIndex;
                // selection_type is not read: each call replaces the layer's selection with the
                // rows matching the where clause, as NEW_SELECTION does in ArcGIS, so
                // ADD_TO_SELECTION, SUBSET_SELECTION, REMOVE_FROM_SELECTION and CLEAR_SELECTION
                // all act as a new selection here.
                layer.SelectedOids = table.Select(new QueryFilterClass { WhereClause = Text(selectLayer.where_clause) }).Select(r => Convert.ToInt32(r[o])).ToList();
                return true;
            }
            var statistics = p as AnalysisTools.Statistics;
            if (statistics != null) { result.ReturnValue = Statistics(statistics, overwrite); return true; }
            var merge = p as DataManagementTools.Merge;
            if (merge != null) { result.ReturnValue = Merge(Inputs(merge.inputs), merge.output, overwrite); return true; }
            var select = p as AnalysisTools.Select;
            if (select != null) { result.ReturnValue = SelectRows(select.in_features, select.out_feature_class, select.where_clause, overwrite); return true; }
            var tableSelect = p as AnalysisTools.TableSelect;
            if (tableSelect != null) { result.ReturnValue = SelectRows(tableSelect.in_table, tableSelect.out_table, tableSelect.where_clause, overwrite); return true; }
            var rename = p as DataManagementTools.Rename;
            if (rename != null)
            {
                var d = Target.Of(rename.in_data).Existing;
                if (d == null) throw new ArgumentException("Dataset " + Geoprocessor.Name(rename.in_data) + " does not exist.");
                d.Rename(Target.Of(rename.out_data).Name);
                return true;
            }
            var createTable = p as DataManagementTools.CreateTable;
            if (createTable != null)
            {
                // template and config_keyword are not read: the table gets only OBJECTID, whereas
                // ArcGIS copies the template's fields into it.
                result.ReturnValue = NewTable(Target.Of(Text(createTable.out_path) + "/" + Text(createTable.out_name)).Prepare(overwrite),
                    new List<IField>(), null, 0, esriGeometryType.esriGeometryNull);
                return true;
            }
            var union = p as AnalysisTools.Union;
            if (union != null) { result.ReturnValue = Overlay(Inputs(union.in_features), union.out_feature_class, overwrite, true); return true; }
            var intersect = p as AnalysisTools.Intersect;
            if (intersect != null) { result.ReturnValue = Overlay(Inputs(intersect.in_features), intersect.out_feature_class, overwrite, false); return true; }
            var transform = p as LinearReferencingTools.TransformRouteEvents;
            if (transform != null) { result.ReturnValue = TransformRouteEvents(transform, overwrite); return true; }
            return false;
        }

        /// <summary>Each event located on its old route, then once per target route within 0.001 of that place.</summary>
        private static TableImpl TransformRouteEvents(LinearReferencingTools.TransformRouteEvents transform, bool overwrite)
        {
            TableImpl events = Table(transform.in_table), routes = Table(transform.in_routes), targets = Table(transform.target_routes);
            // in_event_properties, route_id_field, target_route_id_field and cluster_tolerance are
            // not read: the id field is found by the names NUMMER or NUMBER, and MeasureAt matches
            // a target route within a fixed 0.001 instead of the given tolerance.
            string idName = events.FindField("NUMMER") >= 0 ? "NUMMER" : "NUMBER";
            int id = events.FindField(idName), measure = events.FindField("MEASURE"), routeId = routes.FindField(idName), targetId = targets.FindField(idName);
            if (id < 0 || measure < 0 || routeId < 0 || targetId < 0) throw new ArgumentException("ERROR 000728: Field " + idName + " or MEASURE does not exist within table.");
            var lines = routes.Rows.Where(r => r[routes.ShapeIndex] is PolylineClass).ToLookup(r => Convert.ToString(r[routeId], CultureInfo.InvariantCulture), r => (PolylineClass)r[routes.ShapeIndex]);
            var rows = new List<object[]>();
            foreach (var e in events.Rows)
            {
                if (e[measure] is DBNull) continue;
                var point = lines[Convert.ToString(e[id], CultureInfo.InvariantCulture)]
                    .Select(l => Location.RouteEventSourceNameClass.At(l, Convert.ToDouble(e[measure], CultureInfo.InvariantCulture))).FirstOrDefault(x => x != null);
                if (point == null) continue;
                foreach (var t in targets.Rows.Where(r => r[targets.ShapeIndex] is PolylineClass))
                {
                    double m = MeasureAt((PolylineClass)t[targets.ShapeIndex], point.X, point.Y);
                    if (double.IsNaN(m)) continue;
                    var row = (object[])e.Clone();
                    row[id] = As(events.Fields.get_Field(id).Type, t[targetId]);
                    row[measure] = m;
                    rows.Add(row);
                }
            }
            return TableImpl.CreateLike(events, Target.Of(transform.out_table).Prepare(overwrite), rows);
        }

        /// <summary>The line's measure at the point (interpolated on the nearest segment), NaN when the point is off the line.</summary>
        private static double MeasureAt(PolylineClass line, double x, double y)
        {
            double best = 0.001, m = double.NaN;
            foreach (var part in line.Parts)
                for (int i = 0; i + 1 < part.Points.Count; i++)
                {
                    IPoint a = part.Points[i], b = part.Points[i + 1];
                    double dx = b.X - a.X, dy = b.Y - a.Y, l2 = dx * dx + dy * dy;
                    double t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / l2));
                    double d = Math.Sqrt(Math.Pow(a.X + t * dx - x, 2) + Math.Pow(a.Y + t * dy - y, 2));
                    if (d <= best) { best = d; m = a.M + t * (b.M - a.M); }
                }
            return m;
        }

        private static List<TableImpl> Inputs(object value)
        {
            var text = value as string;
            if (text == null) return new List<TableImpl> { Table(value) };
            return text.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => Table(s)).ToList();
        }

        private static readonly Regex FieldForm = new Regex(@"^\s*\[(\w+)\]\s*$");
        private static readonly Regex SumForm = new Regex(@"^\s*(-?[0-9]+(?:\.[0-9]+)?)\s*\+\s*\[(\w+)\]\s*$");
        private static readonly Regex QuotientForm = new Regex(@"^\s*\[(\w+)\]\s*/\s*\[(\w+)\]\s*$");
        private static readonly Regex NumberForm = new Regex(@"^\s*(-?[0-9]+(?:\.[0-9]+)?)\s*$");

        /// <summary>A feature layer given to a tool, or named as a layer of the host's map (a name, not a path).</summary>
        private static Carto.FeatureLayerClass Layer(object value)
        {
            var name = value as string;
            if (name != null && name.IndexOfAny(new[] { '\\', '/' }) < 0) return Carto.MapClass.FindFeatureLayer(name);
            return value as Carto.FeatureLayerClass;
        }

        /// <summary>Sets the field of the rows (all, or a layer's selected ones) to the expression's value.</summary>
        private static void CalculateField(TableImpl table, List<object[]> rows, string field, string expression)
        {
            int target = table.FindField(field);
            if (target < 0) throw new ArgumentException("ERROR 000728: Field " + field + " does not exist within table.");
            Func<object[], object> value;
            Match m;
            if ((m = FieldForm.Match(expression)).Success)
            {
                string name = m.Groups[1].Value;
                value = FieldValue(table, name);
            }
            else if ((m = SumForm.Match(expression)).Success)
            {
                double number = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                var read = FieldValue(table, m.Groups[2].Value);
                value = r => { var v = read(r); return v is DBNull ? v : (object)(number + Convert.ToDouble(v, CultureInfo.InvariantCulture)); };
            }
            else if ((m = QuotientForm.Match(expression)).Success)
            {
                Func<object[], object> dividend = FieldValue(table, m.Groups[1].Value), divisor = FieldValue(table, m.Groups[2].Value);
                value = r =>
                {
                    object a = dividend(r), b = divisor(r);
                    return a is DBNull || b is DBNull ? DBNull.Value : (object)(Convert.ToDouble(a, CultureInfo.InvariantCulture) / Convert.ToDouble(b, CultureInfo.InvariantCulture));
                };
            }
            else if ((m = NumberForm.Match(expression)).Success)
            {
                double number = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                value = r => number;
            }
            else throw new ArgumentException("ERROR 000539: The stand-in calculates field copies, numbers, number + field and field / field only, not " + expression + ".");
            var type = table.Fields.get_Field(target).Type;
            foreach (var row in rows) row[target] = As(type, value(row));
            table.Save();
        }

        /// <summary>A field's value per row; Shape_Area and Shape_Length that the store does not keep are the shape's.</summary>
        private static Func<object[], object> FieldValue(TableImpl table, string name)
        {
            int i = table.FindField(name);
            if (i >= 0) return r => r[i];
            int s = table.ShapeIndex;
            if (s >= 0 && name.Equals("Shape_Area", StringComparison.OrdinalIgnoreCase))
                return r => r[s] is GeometryBase ? (object)((GeometryBase)r[s]).ToNts().Area : DBNull.Value;
            if (s >= 0 && name.Equals("Shape_Length", StringComparison.OrdinalIgnoreCase))
                return r => r[s] is GeometryBase ? (object)((GeometryBase)r[s]).ToNts().Length : DBNull.Value;
            throw new ArgumentException("ERROR 000539: Field " + name + " does not exist within table.");
        }

        private static object As(esriFieldType type, object value)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            var c = CultureInfo.InvariantCulture;
            switch (type)
            {
                case esriFieldType.esriFieldTypeInteger: return Convert.ToInt32(Math.Round(Convert.ToDouble(value, c)));
                case esriFieldType.esriFieldTypeSmallInteger: return Convert.ToInt16(Math.Round(Convert.ToDouble(value, c)));
                case esriFieldType.esriFieldTypeSingle: return Convert.ToSingle(value, c);
                case esriFieldType.esriFieldTypeDouble: return Convert.ToDouble(value, c);
                case esriFieldType.esriFieldTypeString: return Convert.ToString(value, c);
                default: return value;
            }
        }

        /// <summary>Statistics without case field: one row, FREQUENCY and "&lt;STAT&gt;_&lt;field&gt;" per "field stat" pair.</summary>
        private static TableImpl Statistics(AnalysisTools.Statistics statistics, bool overwrite)
        {
            var source = Table(statistics.in_table);
            // case_field is not read, so the output always has a single row over all input rows,
            // whereas ArcGIS writes one row for each case value.
            var pairs = Text(statistics.statistics_fields).Split(';').Select(s => s.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(s => s.Length == 2).ToList();
            var fields = new List<IField> { TableImpl.NewField("FREQUENCY", esriFieldType.esriFieldTypeInteger, 0) };
            var values = new List<object> { source.Rows.Count };
            foreach (var pair in pairs)
            {
                int i = source.FindField(pair[0]);
                if (i < 0) throw new ArgumentException("ERROR 000728: Field " + pair[0] + " does not exist within table.");
                var numbers = source.Rows.Where(r => !(r[i] is DBNull)).Select(r => Convert.ToDouble(r[i], CultureInfo.InvariantCulture)).ToList();
                string stat = pair[1].ToUpperInvariant();
                object v;
                switch (stat)
                {
                    case "MAX": v = numbers.Count > 0 ? (object)numbers.Max() : DBNull.Value; break;
                    case "MIN": v = numbers.Count > 0 ? (object)numbers.Min() : DBNull.Value; break;
                    case "SUM": v = numbers.Sum(); break;
                    case "MEAN": v = numbers.Count > 0 ? (object)numbers.Average() : DBNull.Value; break;
                    case "COUNT": v = numbers.Count; break;
                    // RANGE, STD, FIRST, LAST and the other statistics that ArcGIS accepts raise
                    // this error here.
                    default: throw new ArgumentException("ERROR 000800: Statistic " + pair[1] + " is not supported by the stand-in.");
                }
                fields.Add(TableImpl.NewField(stat + "_" + pair[0], esriFieldType.esriFieldTypeDouble, 0));
                values.Add(v);
            }
            var table = NewTable(Target.Of(statistics.out_table).Prepare(overwrite), fields, null, 0, esriGeometryType.esriGeometryNull);
            table.InsertValues(new object[] { DBNull.Value }.Concat(values).ToArray());
            table.Save();
            return table;
        }

        /// <summary>Merge: the inputs' rows in one new dataset with the fields of all inputs (first input's first).</summary>
        private static TableImpl Merge(List<TableImpl> inputs, object output, bool overwrite)
        {
            // field_mappings is not read: output fields are matched to input fields by name only,
            // with no renaming, merging rules or type changes as ArcGIS field maps allow.
            var first = inputs[0];
            var fields = new List<IField>();
            foreach (var input in inputs)
                for (int i = 0; i < input.Fields.FieldCount; i++)
                {
                    var f = input.Fields.get_Field(i);
                    if (f.Type == esriFieldType.esriFieldTypeOID || f.Type == esriFieldType.esriFieldTypeGeometry) continue;
                    if (!fields.Any(x => x.Name.Equals(f.Name, StringComparison.OrdinalIgnoreCase))) fields.Add(f);
                }
            var target = Target.Of(output);
            // an existing output is replaced where it stands (in its feature dataset)
            if (target.Existing != null && target.FeatureDataset == null) target.FeatureDataset = target.Existing.Parent;
            var table = NewTable(target.Prepare(overwrite), fields, first.ShapeFieldName, first.Srid, first.ShapeType);
            foreach (var input in inputs)
                foreach (var row in input.Rows)
                    table.InsertValues(Enumerable.Range(0, table.Fields.FieldCount).Select(i =>
                    {
                        var f = table.Fields.get_Field(i);
                        if (f.Type == esriFieldType.esriFieldTypeOID) return DBNull.Value;
                        int j = f.Type == esriFieldType.esriFieldTypeGeometry ? input.ShapeIndex : input.FindField(f.Name);
                        return j >= 0 ? As(f.Type, row[j]) : DBNull.Value;
                    }).ToArray());
            table.Save();
            return table;
        }

        /// <summary>
        /// The rows of a layer file's layer: its feature class, or with a table joined the joined rows, whose fields a
        /// where clause names unqualified (the side that has it) or as "table.field".
        /// </summary>
        private static TableImpl LayerFileTable(string file)
        {
            var layerFile = new Carto.LayerFileClass();
            if (!layerFile.get_IsPresent(file)) throw new ArgumentException("Dataset " + file + " does not exist or is not supported.");
            layerFile.Open(file);
            var layer = layerFile.Layer as Carto.FeatureLayerClass;
            var features = layer == null ? null : layer.FeatureClass as TableImpl;
            if (features == null) throw new ArgumentException("Dataset " + file + " does not exist or is not supported.");
            features.EnsureLoaded();
            var join = layer.RelationshipClass as RelationshipClassImpl;
            if (join == null) return features;
            var table = (TableImpl)join.OriginClass;
            table.EnsureLoaded();
            return TableImpl.Joined(features, join.OriginForeignKey, table, join.OriginPrimaryKey);
        }

        private static TableImpl SelectRows(object input, object output, object where, bool overwrite)
        {
            var source = Table(input);
            var text = Text(where);
            if (source.JoinNames != null)
            {
                var pieces = text.Split('\'');
                for (int i = 0; i < pieces.Length; i += 2)
                    pieces[i] = Regex.Replace(pieces[i], @"\b([A-Za-z_]\w*)(?:\.([A-Za-z_]\w*))?\b", m =>
                    {
                        string name;
                        if (m.Groups[2].Success) return m.Groups[1].Value + "_" + m.Groups[2].Value;
                        return source.JoinNames.TryGetValue(m.Value, out name) && name != null ? name : m.Value;
                    });
                text = string.Join("'", pieces);
            }
            var filter = new QueryFilterClass { WhereClause = text };
            return TableImpl.CreateLike(source, Target.Of(output).Prepare(overwrite), source.Select(filter).Select(r => (object[])r.Clone()).ToList());
        }

        /// <summary>
        /// Union (every piece of every input, the attributes of the inputs it lies in, FID -1 and blank values of the
        /// others) or Intersect (the pieces inside all inputs) of polygon classes, input by input.
        /// </summary>
        private static TableImpl Overlay(List<TableImpl> inputs, object output, bool overwrite, bool union)
        {
            // join_attributes and cluster_tolerance (and Union's gaps) are not read: every input's
            // attributes are always kept and geometries are overlaid exactly, and only polygon
            // pieces are kept, whereas ArcGIS Intersect also takes line and point inputs.
            var fields = new List<IField>();
            var layer = new List<KeyValuePair<Nts.Geometry, object[]>>();
            for (int k = 0; k < inputs.Count; k++)
            {
                var input = inputs[k];
                var own = new List<int>();
                for (int i = 0; i < input.Fields.FieldCount; i++)
                {
                    var f = input.Fields.get_Field(i);
                    if (f.Type == esriFieldType.esriFieldTypeOID || f.Type == esriFieldType.esriFieldTypeGeometry) continue;
                    if (f.Name.Equals("Shape_Area", StringComparison.OrdinalIgnoreCase) || f.Name.Equals("Shape_Length", StringComparison.OrdinalIgnoreCase)) continue;
                    own.Add(i);
                }
                var added = new List<IField> { TableImpl.NewField(Unique(fields, "FID_" + input.Name), esriFieldType.esriFieldTypeInteger, 0) };
                foreach (int i in own)
                {
                    var f = input.Fields.get_Field(i);
                    added.Add(TableImpl.NewField(Unique(fields.Concat(added).ToList(), f.Name), f.Type, f.Length));
                }
                int s = input.ShapeIndex, o = input.OidIndex;
                var features = input.Rows.Where(r => r[s] is GeometryBase).Select(r => new KeyValuePair<Nts.Geometry, object[]>(((GeometryBase)r[s]).ToNts(),
                    new object[] { o >= 0 ? r[o] : -1 }.Concat(own.Select(i => r[i])).ToArray())).ToList();
                var blank = added.Select((f, i) => i == 0 ? (object)(-1) : Blank(f.Type)).ToArray();
                if (k == 0) layer = features;
                else
                {
                    var blankBefore = fields.Select((f, i) => Blank(f.Type)).ToArray();
                    for (int i = 0; i < blankBefore.Length; i++) if (fields[i].Name.StartsWith("FID_", StringComparison.Ordinal)) blankBefore[i] = -1;
                    var next = new List<KeyValuePair<Nts.Geometry, object[]>>();
                    foreach (var a in layer)
                        foreach (var b in features)
                        {
                            var piece = Keep(a.Key.Intersection(b.Key), esriGeometryType.esriGeometryPolygon);
                            if (piece != null && piece.Area > 1e-9) next.Add(Piece(piece, a.Value, b.Value));
                        }
                    if (union)
                    {
                        var all = Combine(features.Select(x => x.Key));
                        foreach (var a in layer) Add(next, all == null ? a.Key : a.Key.Difference(all), a.Value, blank);
                        var previous = Combine(layer.Select(x => x.Key));
                        foreach (var b in features) Add(next, previous == null ? b.Key : b.Key.Difference(previous), blankBefore, b.Value);
                    }
                    layer = next;
                }
                fields.AddRange(added);
            }
            var shape = inputs[0].ShapeFieldName ?? "Shape";
            fields.Add(TableImpl.NewField("Shape_Length", esriFieldType.esriFieldTypeDouble, 0));
            fields.Add(TableImpl.NewField("Shape_Area", esriFieldType.esriFieldTypeDouble, 0));
            var table = NewTable(Target.Of(output).Prepare(overwrite), fields, shape, inputs[0].Srid, esriGeometryType.esriGeometryPolygon);
            var sr = table.SpatialReference;
            foreach (var piece in layer)
                table.InsertValues(new object[] { DBNull.Value, GeometryBase.FromNts(piece.Key, sr) }.Concat(piece.Value)
                    .Concat(new object[] { piece.Key.Length, piece.Key.Area }).ToArray());
            table.Save();
            return table;
        }

        private static KeyValuePair<Nts.Geometry, object[]> Piece(Nts.Geometry g, object[] a, object[] b)
        {
            return new KeyValuePair<Nts.Geometry, object[]>(g, a.Concat(b).ToArray());
        }

        private static void Add(List<KeyValuePair<Nts.Geometry, object[]>> list, Nts.Geometry g, object[] a, object[] b)
        {
            var piece = Keep(g, esriGeometryType.esriGeometryPolygon);
            if (piece != null && piece.Area > 1e-9) list.Add(Piece(piece, a, b));
        }

        private static Nts.Geometry Combine(IEnumerable<Nts.Geometry> geometries)
        {
            var list = geometries.ToList();
            return list.Count == 0 ? null : NetTopologySuite.Geometries.Utilities.GeometryCombiner.Combine(list).Union();
        }

        private static string Unique(List<IField> fields, string name)
        {
            string candidate = name;
            for (int n = 1; fields.Any(f => f.Name.Equals(candidate, StringComparison.OrdinalIgnoreCase)); n++) candidate = name + "_" + n;
            return candidate;
        }

        private static object Blank(esriFieldType type)
        {
            return type == esriFieldType.esriFieldTypeString ? (object)string.Empty
                : type == esriFieldType.esriFieldTypeDate || type == esriFieldType.esriFieldTypeGeometry ? DBNull.Value
                : As(type, 0);
        }

        /// <summary>A new table (shapeField null) or feature class at the target: OBJECTID, the shape, then the fields.</summary>
        private static TableImpl NewTable(Target target, List<IField> fields, string shapeField, int srid, esriGeometryType shapeType)
        {
            var all = new FieldsClass();
            all.AddField(TableImpl.NewField("OBJECTID", esriFieldType.esriFieldTypeOID, 0));
            if (shapeField != null)
            {
                var def = new GeometryDefClass();
                def.GeometryType_2 = shapeType;
                def.SpatialReference_2 = Store.Sr(srid);
                var shape = TableImpl.NewField(shapeField, esriFieldType.esriFieldTypeGeometry, 0);
                shape.GeometryDef_2 = def;
                all.AddField(shape);
            }
            foreach (var f in fields) all.AddField(TableImpl.NewField(f.Name, f.Type, f.Length));
            string folder = target.FeatureDataset != null ? target.FeatureDataset.FolderPath : target.Workspace.PathName;
            return TableImpl.Create(target.Workspace, target.FeatureDataset, folder, target.Name, all, shapeField);
        }
    }
}
