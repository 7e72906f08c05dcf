// Stand-in for ArcObjects namespace ESRI.ArcGIS.Geoprocessor: the host's geoprocessor. The system tools the project's
// code has needed so far work on the file-backed store (copy, append, delete, fields, index, clip, erase, multipart to
// singlepart, repair; more in Geoprocessor.Jobs.cs); any other tool answers as a host without that tool: Execute
// returns null and the messages name the tool and the parameters it was given. A tool of the product's own toolbox is
// recorded with its parameters and succeeds when that toolbox file is where the code looks, and is not available else.
// The 3D and Spatial Analyst tools are refused, as on a machine without those licences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.esriSystem
{
    public partial interface IVariantArray
    {
        int Count { get; }
        void Add(object element);
        object get_Element(int index);
    }

    public partial class VarArrayClass : IVariantArray
    {
        private readonly List<object> _items = new List<object>();
        public int Count { get { return _items.Count; } }
        public void Add(object element) { _items.Add(element); }
        public object get_Element(int index) { return _items[index]; }
    }
}

namespace ESRI.ArcGIS.Geoprocessor
{
    public partial class Geoprocessor
    {
        private readonly List<string> _messages = new List<string>();
        private readonly List<string> _toolboxes = new List<string>();

        public bool OverwriteOutput { get; set; }
        /// <summary>
        /// Stored but read nowhere in this stub, so no outputs go to a map, whereas in ArcGIS
        /// setting it adds each tool's outputs to the current map.
        /// </summary>
        public bool AddOutputsToMap { get; set; }

        public void AddToolbox(string toolbox) { _toolboxes.Add(toolbox); }

        /// <summary>Messages of the last run, one a line.</summary>
        public string GetMessages(ref object severity) { return string.Join(Environment.NewLine, _messages); }

        /// <summary>
        /// The trackCancel argument is ignored here, so a run can't be cancelled, unlike ArcGIS,
        /// which checks it to stop a running tool.
        /// </summary>
        public IGeoProcessorResult Execute(IGPProcess process, ITrackCancel trackCancel)
        {
            _messages.Clear();
            string parameters = Describe(process);
            _messages.Add("Executing: " + process.ToolName + "_" + process.Alias + " " + parameters);
            string ns = process.GetType().Namespace;
            if (ns == "ESRI.ArcGIS.Analyst3DTools" || ns == "ESRI.ArcGIS.SpatialAnalystTools")
            {
                // The 3D and Spatial Analyst extensions are not licensed on this machine.
                _messages.Add("ERROR 000824: The tool " + process.ToolName + " is not licensed.");
                return null;
            }
            // Any failure ends as a null result with an ERROR message, never as a thrown
            // exception; the ArcGIS Geoprocessor's Execute instead throws a COM exception when a
            // tool fails, and its messages are read afterwards.
            try
            {
                var result = new GeoProcessorResultImpl();
                if (!SystemTools.Run(process, OverwriteOutput, result))
                {
                    _messages.Add("ERROR 000816: The tool " + process.ToolName + " is not available on this machine.");
                    return null;
                }
                _messages.AddRange(result.Messages);
                _messages.Add("Succeeded.");
                return result;
            }
            catch (Exception ex)
            {
                _messages.Add("ERROR: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A tool of the product's own toolbox, which can't be run here: when an added toolbox is where the code looks,
        /// the tool is recorded with the parameters it was given and succeeds; else it is not available.
        /// </summary>
        public IGeoProcessorResult Execute(string toolName, IVariantArray parameters, ITrackCancel trackCancel)
        {
            _messages.Clear();
            var values = new List<string>();
            for (int i = 0; i < parameters.Count; i++) values.Add(Convert.ToString(parameters.get_Element(i)));
            _messages.Add("Executing: " + toolName + " " + string.Join(" ", values.Select(v => "\"" + v + "\"")));
            string toolbox = _toolboxes.FirstOrDefault(File.Exists);
            if (toolbox == null)
            {
                _messages.Add("ERROR 000816: The tool " + toolName + " is not available on this machine (toolbox " + string.Join(";", _toolboxes) + ").");
                return null;
            }
            _messages.Add(toolName + " (" + toolbox + ") recorded.");
            _messages.Add("Succeeded.");
            return new GeoProcessorResultImpl { ReturnValue = toolName };
        }

        private static string Describe(IGPProcess process)
        {
            return string.Join(" ", process.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.DeclaringType == process.GetType())
                .Select(p => p.Name + "=" + Name(p.GetValue(process, null))));
        }

        internal static string Name(object value)
        {
            var d = value as IDataset;
            return d != null ? d.Workspace.PathName + "/" + d.Name : Convert.ToString(value);
        }
    }

    /// <summary>The system tools that work on the file-backed store.</summary>
    internal static partial class SystemTools
    {
        internal static bool Run(IGPProcess p, bool overwrite, GeoProcessorResultImpl result)
        {
            var copy = p as DataManagementTools.Copy;
            if (copy != null) { CopyDataset(copy.in_data, copy.out_data, overwrite, result); return true; }
            var copyFeatures = p as DataManagementTools.CopyFeatures;
            if (copyFeatures != null) { CopyDataset(copyFeatures.in_features, copyFeatures.out_feature_class, overwrite, result); return true; }
            var copyRows = p as DataManagementTools.CopyRows;
            if (copyRows != null) { CopyDataset(copyRows.in_rows, copyRows.out_table, overwrite, result); return true; }
            var append = p as DataManagementTools.Append;
            if (append != null) { Append(append, result); return true; }
            var deleteFeatures = p as DataManagementTools.DeleteFeatures;
            if (deleteFeatures != null) { var t = Table(deleteFeatures.in_features); t.DeleteSearchedRows(null); return true; }
            var delete = p as DataManagementTools.Delete;
            // A dataset that does not exist is passed over and the tool still succeeds, while the
            // ArcGIS Delete tool fails input validation for a missing dataset.
            if (delete != null) { var d = Target.Of(delete.in_data).Existing; if (d != null) d.Delete(); return true; }
            var addField = p as DataManagementTools.AddField;
            if (addField != null) { AddField(addField); return true; }
            var deleteField = p as DataManagementTools.DeleteField;
            if (deleteField != null)
            {
                var t = Table(deleteField.in_table);
                foreach (var name in Convert.ToString(deleteField.drop_field).Split(';'))
                {
                    int i = t.FindField(name.Trim());
                    if (i >= 0) t.DeleteField(t.Fields.get_Field(i));
                }
                return true;
            }
            var addIndex = p as DataManagementTools.AddIndex;
            if (addIndex != null)
            {
                var t = Table(addIndex.in_table);
                // The whole fields value is looked up as one field name, so a semicolon list of
                // several fields fails here, though the ArcGIS Add Index tool accepts several
                // fields for one index.
                if (t.FindField(Convert.ToString(addIndex.fields)) < 0) throw new ArgumentException("Field " + addIndex.fields + " does not exist.");
                new IndexesImpl(t).Add(Convert.ToString(addIndex.index_name), Convert.ToString(addIndex.fields));
                return true;
            }
            var clip = p as AnalysisTools.Clip;
            if (clip != null) { Overlay(clip.in_features, clip.clip_features, clip.out_feature_class, overwrite, (a, b) => a.Intersection(b)); return true; }
            var erase = p as AnalysisTools.Erase;
            if (erase != null) { Overlay(erase.in_features, erase.erase_features, erase.out_feature_class, overwrite, (a, b) => a.Difference(b)); return true; }
            var single = p as DataManagementTools.MultipartToSinglepart;
            if (single != null) { MultipartToSinglepart(single, overwrite); return true; }
            var repair = p as DataManagementTools.RepairGeometry;
            if (repair != null) { Repair(Table(repair.in_features)); return true; }
            return RunMore(p, overwrite, result);
        }

        private static TableImpl Table(object value)
        {
            var file = value as string;
            if (file != null && file.EndsWith(".lyr", StringComparison.OrdinalIgnoreCase)) return LayerFileTable(file);
            var d = Target.Of(value).Existing as TableImpl;
            if (d == null) throw new ArgumentException("Dataset " + Geoprocessor.Name(value) + " does not exist or is not supported.");
            d.EnsureLoaded();
            return d;
        }

        private static void CopyDataset(object input, object output, bool overwrite, GeoProcessorResultImpl result)
        {
            var source = Table(input);
            var target = Target.Of(output).Prepare(overwrite);
            result.ReturnValue = TableImpl.CreateLike(source, target, source.Rows.Select(r => (object[])r.Clone()).ToList());
        }

        private static void Append(DataManagementTools.Append append, GeoProcessorResultImpl result)
        {
            var target = Table(append.target);
            var inputs = append.inputs is string
                ? ((string)append.inputs).Split(';').Where(s => s.Trim().Length > 0).Select(s => (object)s.Trim())
                : new[] { append.inputs };
            foreach (var input in inputs)
            {
                var source = Table(input);
                foreach (var row in source.Rows)
                {
                    var values = Enumerable.Repeat((object)DBNull.Value, target.Fields.FieldCount).ToArray();
                    for (int i = 0; i < target.Fields.FieldCount; i++)
                    {
                        var f = target.Fields.get_Field(i);
                        if (f.Type == esriFieldType.esriFieldTypeOID) continue;
                        // Fields are matched by name and no schema test is made; ArcGIS Append,
                        // with its default TEST schema type, fails when the input and target
                        // fields differ.
                        int j = f.Type == esriFieldType.esriFieldTypeGeometry ? source.ShapeIndex : source.FindField(f.Name);
                        if (j >= 0) values[i] = row[j];
                    }
                    target.InsertValues(values);
                }
            }
            target.Save();
        }

        private static void AddField(DataManagementTools.AddField addField)
        {
            var t = Table(addField.in_table);
            esriFieldType type;
            switch (Convert.ToString(addField.field_type).ToUpperInvariant())
            {
                case "SHORT": type = esriFieldType.esriFieldTypeSmallInteger; break;
                case "LONG": type = esriFieldType.esriFieldTypeInteger; break;
                case "FLOAT": type = esriFieldType.esriFieldTypeSingle; break;
                case "DOUBLE": type = esriFieldType.esriFieldTypeDouble; break;
                case "DATE": type = esriFieldType.esriFieldTypeDate; break;
                // Any other type name, TEXT included, gives a string field, so BLOB, GUID and
                // RASTER, which the ArcGIS Add Field tool creates as their own types, also become
                // strings here.
                default: type = esriFieldType.esriFieldTypeString; break;
            }
            int length = addField.field_length == null ? 0 : Convert.ToInt32(addField.field_length);
            t.AddField(TableImpl.NewField(Convert.ToString(addField.field_name), type, length));
        }

        private static void Overlay(object input, object overlay, object output, bool overwrite, Func<Nts.Geometry, Nts.Geometry, Nts.Geometry> op)
        {
            var source = Table(input);
            var mask = Table(overlay);
            int ms = mask.ShapeIndex;
            var maskGeometry = NetTopologySuite.Geometries.Utilities.GeometryCombiner.Combine(mask.Rows.Where(r => r[ms] is GeometryBase).Select(r => ((GeometryBase)r[ms]).ToNts()).ToList());
            if (maskGeometry != null) maskGeometry = maskGeometry.Union();
            int s = source.ShapeIndex;
            var rows = new List<object[]>();
            foreach (var row in source.Rows)
            {
                var g = row[s] as GeometryBase;
                if (g == null) continue;
                var outcome = maskGeometry == null ? op(g.ToNts(), GeometryBase.Factory.CreatePolygon()) : op(g.ToNts(), maskGeometry);
                outcome = Keep(outcome, source.ShapeType);
                if (outcome == null || outcome.IsEmpty) continue;
                var copy = (object[])row.Clone();
                copy[s] = GeometryBase.FromNts(outcome, source.SpatialReference);
                rows.Add(copy);
            }
            TableImpl.CreateLike(source, Target.Of(output).Prepare(overwrite), rows);
        }

        /// <summary>Keeps only the parts of the input's dimension (an intersection may add lower-dimension pieces).</summary>
        private static Nts.Geometry Keep(Nts.Geometry g, esriGeometryType type)
        {
            var dim = type == esriGeometryType.esriGeometryPolygon ? Nts.Dimension.Surface
                : type == esriGeometryType.esriGeometryPolyline ? Nts.Dimension.Curve : Nts.Dimension.Point;
            var parts = Enumerable.Range(0, g.NumGeometries).Select(g.GetGeometryN).Where(x => x.Dimension == dim && !x.IsEmpty).ToList();
            if (parts.Count == 0) return null;
            return parts.Count == 1 ? parts[0] : GeometryBase.Factory.BuildGeometry(parts);
        }

        private static void MultipartToSinglepart(DataManagementTools.MultipartToSinglepart single, bool overwrite)
        {
            var source = Table(single.in_features);
            int s = source.ShapeIndex;
            var rows = new List<object[]>();
            foreach (var row in source.Rows)
            {
                var g = row[s] as GeometryBase;
                if (g == null) { rows.Add((object[])row.Clone()); continue; }
                var n = g.ToNts();
                for (int i = 0; i < n.NumGeometries; i++)
                {
                    var copy = (object[])row.Clone();
                    copy[s] = GeometryBase.FromNts(n.GetGeometryN(i), g.SpatialReference);
                    rows.Add(copy);
                }
            }
            // The output keeps only the input's fields, without the ORIG_FID field that ArcGIS
            // adds to link each part to the feature it came from.
            TableImpl.CreateLike(source, Target.Of(single.out_feature_class).Prepare(overwrite), rows);
        }

        private static void Repair(TableImpl table)
        {
            int s = table.ShapeIndex;
            foreach (var row in table.Rows)
            {
                var g = row[s] as GeometryBase;
                // Rows with no shape are kept, while the ArcGIS Repair Geometry tool by default
                // deletes features with null geometry.
                if (g == null) continue;
                var n = g.ToNts();
                if (!n.IsValid) row[s] = GeometryBase.FromNts(NetTopologySuite.Geometries.Utilities.GeometryFixer.Fix(n), g.SpatialReference);
            }
            table.Save();
        }
    }

    /// <summary>Where a tool parameter points: a dataset object or a path "...\x.gdb[\feature dataset]\name" or "IN_MEMORY\name".</summary>
    internal sealed class Target
    {
        internal Workspace Workspace;
        internal FeatureDatasetImpl FeatureDataset;
        internal string Name;
        internal StoreDataset Existing;

        internal static Target Of(object value)
        {
            var ds = value as StoreDataset;
            if (ds != null) return new Target { Workspace = ds.Ws, FeatureDataset = ds.Parent, Name = ds.Name, Existing = ds };
            string path = Store.Norm(Convert.ToString(value));
            var parts = path.Split('/').ToList();
            string wsPath;
            List<string> rest;
            if (parts[0].Equals("IN_MEMORY", StringComparison.OrdinalIgnoreCase))
            {
                // IN_MEMORY resolves to a folder named in_memory.gdb under the temp path on disk,
                // unlike ArcGIS, whose in_memory workspace holds its data in memory only.
                wsPath = Path.Combine(Path.GetTempPath(), "in_memory.gdb");
                Directory.CreateDirectory(wsPath);
                rest = parts.Skip(1).ToList();
            }
            else
            {
                int gdb = parts.FindLastIndex(p => p.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase));
                if (gdb < 0) gdb = parts.Count - 2;
                wsPath = string.Join("/", parts.Take(gdb + 1));
                rest = parts.Skip(gdb + 1).ToList();
            }
            var t = new Target { Workspace = new Workspace(wsPath), Name = rest.Last() };
            if (rest.Count > 1) t.FeatureDataset = (FeatureDatasetImpl)t.Workspace.OpenFeatureDataset(rest[0]);
            t.Existing = t.Workspace.Find(t.Name, d => true);
            return t;
        }

        /// <summary>Makes room for an output: an existing dataset is replaced when overwriting is on.</summary>
        internal Target Prepare(bool overwrite)
        {
            if (Existing != null)
            {
                if (!overwrite) throw new InvalidOperationException("ERROR 000725: Dataset " + Name + " already exists.");
                Existing.Delete();
                Existing = null;
            }
            return this;
        }
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    public partial class TableImpl
    {
        /// <summary>Reads the file once, so that a tool sees the rows of a class nobody has opened yet.</summary>
        internal void EnsureLoaded() { Load(); }

        /// <summary>A new table or feature class with the fields of source and the given rows.</summary>
        internal static TableImpl CreateLike(TableImpl source, ESRI.ArcGIS.Geoprocessor.Target target, List<object[]> rows)
        {
            source.Load();
            string folder = target.FeatureDataset != null ? target.FeatureDataset.FolderPath : target.Workspace.PathName;
            var t = new TableImpl(target.Workspace, target.FeatureDataset,
                Path.Combine(folder, target.Name + (source._isFeatureClass ? Store.FeatureClassExt : Store.TableExt)));
            t._loaded = true;
            t._isFeatureClass = source._isFeatureClass;
            t._shapeType = source._shapeType;
            t._hasZ = source._hasZ;
            t._shapeField = source._shapeField;
            t._srid = target.FeatureDataset != null ? target.FeatureDataset.Srid : source._srid;
            t._fields = new FieldsClass();
            t._fields.Items.AddRange(source._fields.Items);
            t.Rows = new List<object[]>();
            int o = t.OidIndex;
            foreach (var r in rows)
            {
                if (o >= 0) r[o] = t.Rows.Count + 1;
                t.Rows.Add(r);
            }
            t.Save();
            return t;
        }
    }
}
