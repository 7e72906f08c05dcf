// Stand-in for ArcObjects namespace ESRI.ArcGIS.Geoprocessor: the further system tools that the clip, erase and
// assimilation jobs run, on the file-backed store. Rasters and mosaic datasets are marker files there (no cells), so
// their tools write the marker a real run leaves: its coordinate system and where it came from.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using NetTopologySuite.Simplify;

namespace ESRI.ArcGIS.Geoprocessor
{
    internal static partial class SystemTools
    {
        private static bool RunMore(IGPProcess p, bool overwrite, GeoProcessorResultImpl result)
        {
            var generalize = p as DataManagementTools.Generalize;
            if (generalize != null) { Generalize(Table(generalize.in_features), generalize.tolerance); return true; }
            var dissolve = p as DataManagementTools.Dissolve;
            if (dissolve != null) { result.ReturnValue = Dissolve(dissolve, overwrite); return true; }
            var projectRaster = p as DataManagementTools.ProjectRaster;
            if (projectRaster != null)
            {
                Marker(projectRaster.in_raster);
                NewMarker(projectRaster.out_raster, Store.RasterExt, overwrite, Store.Code((ISpatialReference)projectRaster.out_coor_system), "source", Geoprocessor.Name(projectRaster.in_raster));
                return true;
            }
            var mosaic = p as DataManagementTools.Mosaic;
            if (mosaic != null) { AddSources(Marker(mosaic.target), Text(mosaic.inputs)); return true; }
            var createMosaic = p as DataManagementTools.CreateMosaicDataset;
            if (createMosaic != null)
            {
                NewMarker(System.Convert.ToString(createMosaic.in_workspace) + "/" + createMosaic.in_mosaicdataset_name, Store.MosaicExt, overwrite,
                    Store.Code((ISpatialReference)createMosaic.coordinate_system), "sources", "");
                return true;
            }
            var addRasters = p as DataManagementTools.AddRastersToMosaicDataset;
            if (addRasters != null) { AddSources(Marker(addRasters.in_mosaic_dataset), Text(addRasters.input_path)); return true; }
            return RunProject(p, overwrite, result);
        }

        private static string Text(object value) { return System.Convert.ToString(value); }

        private static MarkerDataset Marker(object value)
        {
            var d = Target.Of(value).Existing as MarkerDataset;
            if (d == null) throw new System.ArgumentException("Dataset " + Geoprocessor.Name(value) + " does not exist or is not supported.");
            return d;
        }

        private static void NewMarker(object output, string ext, bool overwrite, int srid, string key, string value)
        {
            var target = Target.Of(output).Prepare(overwrite);
            string folder = target.FeatureDataset != null ? target.FeatureDataset.FolderPath : target.Workspace.PathName;
            File.WriteAllLines(Path.Combine(folder, target.Name + ext), new[] { "srid=" + srid.ToString(CultureInfo.InvariantCulture), key + "=" + value });
        }

        private static void AddSources(MarkerDataset target, string inputs)
        {
            var values = target.Read();
            string sources;
            var list = values.TryGetValue("sources", out sources) && sources.Length > 0 ? sources.Split(';').ToList() : new List<string>();
            list.AddRange(inputs.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0));
            values["sources"] = string.Join(";", list);
            target.Write(values);
        }

        /// <summary>Simplifies each shape within the tolerance (in the data's units; none given keeps the vertices).</summary>
        private static void Generalize(TableImpl table, object tolerance)
        {
            double distance;
            if (!double.TryParse(System.Convert.ToString(tolerance, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out distance)) distance = 0;
            int s = table.ShapeIndex;
            foreach (var row in table.Rows)
            {
                var g = row[s] as GeometryBase;
                if (g != null) row[s] = GeometryBase.FromNts(DouglasPeuckerSimplifier.Simplify(g.ToNts(), distance), g.SpatialReference);
            }
            table.Save();
        }

        /// <summary>
        /// One feature per value of the dissolve fields (or one feature in all when none is given), the shapes unioned
        /// (lines merged where they join end to end; SINGLE_PART gives each part its own feature and statistics), with the dissolve
        /// fields and a "&lt;STAT&gt;_&lt;field&gt;" field per "field stat" pair of the statistics fields.
        /// </summary>
        private static TableImpl Dissolve(DataManagementTools.Dissolve dissolve, bool overwrite)
        {
            var source = Table(dissolve.in_features);
            var keys = Text(dissolve.dissolve_field).Split(';').Select(n => n.Trim()).Where(n => n.Length > 0).Select(n => source.FindField(n)).ToList();
            if (keys.Contains(-1)) throw new System.ArgumentException("ERROR 000728: Field " + dissolve.dissolve_field + " does not exist within table.");
            var stats = Text(dissolve.statistics_fields).Split(';').Select(x => x.Trim().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                .Where(x => x.Length == 2).Select(x => new { Field = source.FindField(x[0]), Stat = x[1].ToUpperInvariant(), Name = x[0] }).ToList();
            if (stats.Any(x => x.Field < 0)) throw new System.ArgumentException("ERROR 000728: Field " + dissolve.statistics_fields + " does not exist within table.");
            var fields = keys.Select(k => source.Fields.get_Field(k)).ToList();
            foreach (var x in stats)
            {
                var f = source.Fields.get_Field(x.Field);
                var type = x.Stat == "COUNT" ? esriFieldType.esriFieldTypeInteger : x.Stat == "SUM" || x.Stat == "MEAN" ? esriFieldType.esriFieldTypeDouble : f.Type;
                fields.Add(TableImpl.NewField(x.Stat + "_" + f.Name, type, f.Length));
            }
            bool singlePart = Text(dissolve.multi_part).Equals("SINGLE_PART", System.StringComparison.OrdinalIgnoreCase);
            int s = source.ShapeIndex;
            var table = NewTable(Target.Of(dissolve.out_feature_class).Prepare(overwrite), fields, source.ShapeFieldName, source.Srid, source.ShapeType);
            foreach (var group in source.Rows.Where(r => r[s] is GeometryBase).GroupBy(r => string.Join("\u0001", keys.Select(k => Text(r[k])))))
            {
                var union = NetTopologySuite.Geometries.Utilities.GeometryCombiner.Combine(group.Select(r => ((GeometryBase)r[s]).ToNts()).ToList()).Union();
                if (source.ShapeType == esriGeometryType.esriGeometryPolyline)
                {
                    var merger = new NetTopologySuite.Operation.Linemerge.LineMerger();
                    merger.Add(union);
                    union = GeometryBase.Factory.BuildGeometry(merger.GetMergedLineStrings());
                }
                var parts = singlePart ? Enumerable.Range(0, union.NumGeometries).Select(union.GetGeometryN).ToList() : new List<NetTopologySuite.Geometries.Geometry> { union };
                foreach (var part in parts)
                {
                    // a single part's statistics are those of the input features that make it up
                    var within = singlePart ? part.Buffer(1e-6) : null;
                    var members = group.Where(r => within == null || within.Covers(((GeometryBase)r[s]).ToNts())).ToList();
                    var values = keys.Select(k => group.First()[k]).ToList();
                    foreach (var x in stats)
                    {
                        var all = members.Select(r => r[x.Field]).Where(v => !(v is System.DBNull)).ToList();
                        var numbers = x.Stat == "FIRST" || x.Stat == "LAST" || x.Stat == "COUNT" ? null : all.Select(v => System.Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToList();
                        switch (x.Stat)
                        {
                            case "FIRST": values.Add(members.First()[x.Field]); break;
                            case "LAST": values.Add(members.Last()[x.Field]); break;
                            case "COUNT": values.Add(all.Count); break;
                            case "SUM": values.Add(numbers.Sum()); break;
                            case "MEAN": values.Add(numbers.Count > 0 ? (object)numbers.Average() : System.DBNull.Value); break;
                            case "MIN": values.Add(numbers.Count > 0 ? (object)numbers.Min() : System.DBNull.Value); break;
                            case "MAX": values.Add(numbers.Count > 0 ? (object)numbers.Max() : System.DBNull.Value); break;
                            // RANGE and STD, which the ArcGIS Dissolve tool also accepts as
                            // statistics, reach this branch and fail here.
                            default: throw new System.ArgumentException("ERROR 000800: Statistic " + x.Stat + " is not supported by the stand-in.");
                        }
                    }
                    table.InsertValues(new object[] { System.DBNull.Value, GeometryBase.FromNts(part, source.SpatialReference) }
                        .Concat(values.Select((v, i) => As(fields[i].Type, v))).ToArray());
                }
            }
            table.Save();
            return table;
        }
    }
}
