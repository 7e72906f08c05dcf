// Stand-in for ArcObjects namespace ESRI.ArcGIS.Geoprocessor: the Project system tool (Data Management) on the
// file-backed store, as the merge of land and sea variants runs it on a feature class or a whole feature dataset. The
// coordinates are transformed by ProjNET from the coordinate systems' WKT; the stand-in holds the WKT of the two
// systems the jobs use (WGS 84, 4326, and the land projection, Amersfoort / RD New, 28992, whose datum shift to WGS 84
// is carried in its TOWGS84 parameters, whichever transformation name the tool is given). Other codes are refused.
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using NetTopologySuite.Geometries;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.IO.CoordinateSystems;

namespace ESRI.ArcGIS.Geoprocessor
{
    internal static partial class SystemTools
    {
        private static readonly Dictionary<int, string> Wkt = new Dictionary<int, string>
        {
            { 4326, "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433],AUTHORITY[\"EPSG\",\"4326\"]]" },
            { 28992, "PROJCS[\"Amersfoort / RD New\",GEOGCS[\"Amersfoort\",DATUM[\"Amersfoort\",SPHEROID[\"Bessel 1841\",6377397.155,299.1528128]," +
                     "TOWGS84[565.2369,50.0087,465.658,-0.406857,0.350733,-1.87035,4.0812]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]," +
                     "PROJECTION[\"Oblique_Stereographic\"],PARAMETER[\"latitude_of_origin\",52.15616055555555],PARAMETER[\"central_meridian\",5.38763888888889]," +
                     "PARAMETER[\"scale_factor\",0.9999079],PARAMETER[\"false_easting\",155000],PARAMETER[\"false_northing\",463000],UNIT[\"metre\",1],AUTHORITY[\"EPSG\",\"28992\"]]" },
        };

        /// <summary>Project: a feature class, or a feature dataset with its classes, written anew in the output system.</summary>
        private static bool RunProject(IGPProcess p, bool overwrite, GeoProcessorResultImpl result)
        {
            var project = p as DataManagementTools.Project;
            if (project == null) return RunLegacy(p, overwrite, result);
            var source = Target.Of(project.in_dataset).Existing;
            if (source == null) throw new System.ArgumentException("Dataset " + Geoprocessor.Name(project.in_dataset) + " does not exist or is not supported.");
            var sr = (ISpatialReference)project.out_coor_system;
            var transform = Transformation(source.Srid, Store.Code(sr));
            var target = Target.Of(project.out_dataset).Prepare(overwrite);
            var dataset = source as FeatureDatasetImpl;
            if (dataset == null)
            {
                var projected = ProjectClass(Table(source), target, transform, sr);
                projected.Srid = Store.Code(sr);
                result.ReturnValue = projected;
                return true;
            }
            var output = (FeatureDatasetImpl)target.Workspace.CreateFeatureDataset(target.Name, sr);
            foreach (var child in target.Workspace.Children(dataset.FolderPath, dataset))
            {
                if (child is TableImpl)
                    ProjectClass(Table(child), new Target { Workspace = target.Workspace, FeatureDataset = output, Name = child.Name }, transform, sr);
                else
                    System.IO.File.Copy(child.FilePath, System.IO.Path.Combine(output.FolderPath, System.IO.Path.GetFileName(child.FilePath)));
            }
            result.ReturnValue = output;
            return true;
        }

        private static MathTransform Transformation(int from, int to)
        {
            string fromWkt, toWkt;
            if (!Wkt.TryGetValue(from, out fromWkt) || !Wkt.TryGetValue(to, out toWkt))
                throw new System.ArgumentException("ERROR 000622: The stand-in projects between the coordinate systems " + string.Join(", ", Wkt.Keys) + " only, not " + from + " to " + to + ".");
            return new CoordinateTransformationFactory().CreateFromCoordinateSystems(
                (CoordinateSystem)CoordinateSystemWktReader.Parse(fromWkt), (CoordinateSystem)CoordinateSystemWktReader.Parse(toWkt)).MathTransform;
        }

        private static TableImpl ProjectClass(TableImpl source, Target target, MathTransform transform, ISpatialReference sr)
        {
            int s = source.ShapeIndex;
            var rows = source.Rows.Select(r => (object[])r.Clone()).ToList();
            foreach (var row in rows)
            {
                var g = row[s] as GeometryBase;
                if (g == null) continue;
                var copy = g.ToNts().Copy();
                copy.Apply(new Transformer(transform));
                row[s] = GeometryBase.FromNts(copy, sr);
            }
            return TableImpl.CreateLike(source, target, rows);
        }

        private sealed class Transformer : ICoordinateSequenceFilter
        {
            private readonly MathTransform _transform;
            internal Transformer(MathTransform transform) { _transform = transform; }
            public bool Done { get { return false; } }
            public bool GeometryChanged { get { return true; } }

            public void Filter(CoordinateSequence seq, int i)
            {
                double x = seq.GetX(i), y = seq.GetY(i);
                _transform.Transform(ref x, ref y);
                seq.SetX(i, x);
                seq.SetY(i, y);
            }
        }
    }
}
