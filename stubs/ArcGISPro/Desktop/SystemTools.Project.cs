// Stand-in for the ArcGIS Pro system tool Project (Data Management) on the file-backed store, as the add-in runs it on
// a feature dataset (set projection, land and sea transforms). The coordinates are transformed by ProjNET from the
// coordinate systems' WKT; the stand-in holds the WKT of the systems the jobs use (WGS 84, 4326; the land projection
// Amersfoort / RD New, 28992, whose datum shift to WGS 84 is carried in its TOWGS84 parameters, whichever
// transformation name the tool is given; and WGS 84 / UTM zone 31N, 32631, a projected system to set). Other codes
// are refused.
using System.Globalization;
using NetTopologySuite.Geometries;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.IO.CoordinateSystems;
using ArcGIS.Core.Data;

namespace ArcGIS.Desktop.Core.Geoprocessing
{
    internal static partial class SystemTools
    {
        private const string Wgs84 = "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]";

        private static readonly Dictionary<int, string> Wkt = new()
        {
            [4326] = Wgs84 + ",AUTHORITY[\"EPSG\",\"4326\"]]",
            [28992] = "PROJCS[\"Amersfoort / RD New\",GEOGCS[\"Amersfoort\",DATUM[\"Amersfoort\",SPHEROID[\"Bessel 1841\",6377397.155,299.1528128]," +
                "TOWGS84[565.2369,50.0087,465.658,-0.406857,0.350733,-1.87035,4.0812]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]," +
                "PROJECTION[\"Oblique_Stereographic\"],PARAMETER[\"latitude_of_origin\",52.15616055555555],PARAMETER[\"central_meridian\",5.38763888888889]," +
                "PARAMETER[\"scale_factor\",0.9999079],PARAMETER[\"false_easting\",155000],PARAMETER[\"false_northing\",463000],UNIT[\"metre\",1],AUTHORITY[\"EPSG\",\"28992\"]]",
            [32631] = "PROJCS[\"WGS 84 / UTM zone 31N\"," + Wgs84 + "],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0]," +
                "PARAMETER[\"central_meridian\",3],PARAMETER[\"scale_factor\",0.9996],PARAMETER[\"false_easting\",500000],PARAMETER[\"false_northing\",0]," +
                "UNIT[\"metre\",1],AUTHORITY[\"EPSG\",\"32631\"]]",
        };

        /// <summary>input (a feature dataset or a dataset), output, coordinate system (wkid), transformation: written anew in the output system.</summary>
        private static void Project(IReadOnlyList<string> v, bool overwrite, List<IGPMessage> messages)
        {
            var input = FileStore.Normalize(v[0]);
            int wkid = int.Parse(v[2], CultureInfo.InvariantCulture);
            if (!Directory.Exists(input))
            {
                Write(v[1], overwrite, Projected(Load(v[0]).Data, wkid));
                return;
            }
            var output = FileStore.Normalize(v[1]);
            if (Directory.Exists(output))
            {
                if (!overwrite) throw new IOException($"{v[1]} already exists.");
                Directory.Delete(output, true);
            }
            var datasets = Directory.GetFiles(input).Where(FileStore.IsDatasetFile).Select(f => (Name: Path.GetFileName(f), Data: FileStore.Read(f))).ToList();
            foreach (var dataset in datasets)
                if (dataset.Data.Wkid == 0) dataset.Data.Wkid = FileStore.ReadDatasetWkid(input);
            var projected = datasets.Select(d => (d.Name, Data: Projected(d.Data, wkid))).ToList();
            FileStore.WriteDatasetInfo(output, wkid);
            foreach (var (name, data) in projected)
                FileStore.Write(Path.Combine(output, name), data);
        }

        private static StoredDataset Projected(StoredDataset data, int wkid)
        {
            int s = ShapeIndex(data);
            if (data.Wkid != wkid && s >= 0 && data.Rows.Any(r => r[s] != null))
            {
                if (!Wkt.TryGetValue(data.Wkid, out var from) || !Wkt.TryGetValue(wkid, out var to))
                    throw new ArgumentException($"ERROR 000622: The stand-in projects between the coordinate systems {string.Join(", ", Wkt.Keys)} only, not {data.Wkid} to {wkid}.");
                var transform = new CoordinateTransformationFactory().CreateFromCoordinateSystems(
                    (CoordinateSystem)CoordinateSystemWktReader.Parse(from), (CoordinateSystem)CoordinateSystemWktReader.Parse(to)).MathTransform;
                foreach (var row in data.Rows.Where(r => r[s] != null))
                {
                    var shape = Reader.Read(row[s]);
                    shape.Apply(new Transformer(transform));
                    row[s] = shape.AsText();
                }
            }
            data.Wkid = wkid;
            return data;
        }

        private sealed class Transformer : ICoordinateSequenceFilter
        {
            private readonly MathTransform _transform;
            internal Transformer(MathTransform transform) { _transform = transform; }
            public bool Done => false;
            public bool GeometryChanged => true;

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
