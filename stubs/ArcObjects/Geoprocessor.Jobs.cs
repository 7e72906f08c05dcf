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

        /// <summary>One feature per value of the dissolve field (or one feature in all when none is given), the shapes unioned.</summary>
        private static TableImpl Dissolve(DataManagementTools.Dissolve dissolve, bool overwrite)
        {
            var source = Table(dissolve.in_features);
            string field = Text(dissolve.dissolve_field);
            int f = string.IsNullOrEmpty(field) ? -1 : source.FindField(field);
            int s = source.ShapeIndex;
            var rows = new List<object[]>();
            foreach (var group in source.Rows.Where(r => r[s] is GeometryBase).GroupBy(r => f < 0 ? null : r[f]))
            {
                var values = new object[source.Fields.FieldCount];
                for (int i = 0; i < values.Length; i++) values[i] = System.DBNull.Value;
                if (f >= 0) values[f] = group.Key;
                var union = NetTopologySuite.Geometries.Utilities.GeometryCombiner.Combine(group.Select(r => ((GeometryBase)r[s]).ToNts()).ToList()).Union();
                values[s] = GeometryBase.FromNts(union, source.SpatialReference);
                rows.Add(values);
            }
            return TableImpl.CreateLike(source, Target.Of(dissolve.out_feature_class).Prepare(overwrite), rows);
        }
    }
}
