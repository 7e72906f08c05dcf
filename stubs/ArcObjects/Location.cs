// Stand-in for ArcObjects namespace ESRI.ArcGIS.Location: only the types and members the project's code calls.
// Route point events on the fly (dynamic segmentation): opening the event source gives a read-only point feature class
// of the event table's rows, each placed on the line of the route whose id it names at its measure (the route's own M
// values where its vertices carry them, else the distance along the line, as the store keeps no M), with the error
// field telling "NO ERROR", "ROUTE NOT FOUND" or "ROUTE MEASURE NOT FOUND" (an unplaced event has an empty point).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Location
{
    public partial interface IRouteLocatorName
    {
        IName RouteFeatureClassName { get; set; }
        string RouteIDFieldName { get; set; }
        bool RouteIDIsUnique { get; set; }
        esriUnits RouteMeasureUnit { get; set; }
        string RouteWhereClause { get; set; }
    }

    public partial class RouteMeasureLocatorNameClass : IRouteLocatorName
    {
        public IName RouteFeatureClassName { get; set; }
        public string RouteIDFieldName { get; set; }
        public bool RouteIDIsUnique { get; set; }
        public esriUnits RouteMeasureUnit { get; set; }
        public string RouteWhereClause { get; set; }
    }

    public partial interface IRouteEventProperties
    {
        esriUnits EventMeasureUnit { get; set; }
        string EventRouteIDFieldName { get; set; }
    }

    public partial interface IRouteEventProperties2 : IRouteEventProperties
    {
        bool AddErrorField { get; set; }
        string ErrorFieldName { get; set; }
    }

    public partial interface IRouteMeasurePointProperties2
    {
        bool AsPointFeature { get; set; }
        string MeasureFieldName { get; set; }
    }

    public partial class RouteMeasurePointPropertiesClass : IRouteEventProperties2, IRouteMeasurePointProperties2
    {
        public esriUnits EventMeasureUnit { get; set; }
        public string EventRouteIDFieldName { get; set; }
        public bool AddErrorField { get; set; }
        public string ErrorFieldName { get; set; }
        public bool AsPointFeature { get; set; }
        public string MeasureFieldName { get; set; }
    }

    public partial interface IRouteEventSourceName
    {
        IName EventTableName { get; set; }
        IRouteEventProperties EventProperties { get; set; }
        IRouteLocatorName RouteLocatorName { get; set; }
    }

    public partial class RouteEventSourceNameClass : IRouteEventSourceName, IName
    {
        public IName EventTableName { get; set; }
        public IRouteEventProperties EventProperties { get; set; }
        public IRouteLocatorName RouteLocatorName { get; set; }

        public object Open()
        {
            var routes = (TableImpl)RouteLocatorName.RouteFeatureClassName.Open();
            var events = (TableImpl)EventTableName.Open();
            var properties = (RouteMeasurePointPropertiesClass)EventProperties;
            int routeId = routes.FindField(RouteLocatorName.RouteIDFieldName), eventId = events.FindField(properties.EventRouteIDFieldName);
            int measure = events.FindField(properties.MeasureFieldName), shape = routes.ShapeIndex;
            if (routeId < 0 || eventId < 0 || measure < 0) throw new ArgumentException("Route event source: route id or measure field not found.");
            var lines = routes.Select(new QueryFilterClass { WhereClause = RouteLocatorName.RouteWhereClause })
                .Where(r => r[shape] is PolylineClass).ToLookup(r => Id(r[routeId]), r => (PolylineClass)r[shape]);
            var rows = new List<object[]>();
            foreach (var e in events.Select(null))
            {
                PointClass point = null;
                string error = "ROUTE NOT FOUND";
                if (lines.Contains(Id(e[eventId])))
                {
                    error = "ROUTE MEASURE NOT FOUND";
                    if (!(e[measure] is DBNull))
                        point = lines[Id(e[eventId])].Select(l => At(l, Convert.ToDouble(e[measure], CultureInfo.InvariantCulture))).FirstOrDefault(x => x != null);
                    if (point != null) error = "NO ERROR";
                }
                var row = e.Concat(new object[] { point ?? new PointClass() }).ToList();
                if (properties.AddErrorField) row.Add(error);
                rows.Add(row.ToArray());
            }
            return TableImpl.EventClass(events, routes.Srid, properties.AddErrorField ? properties.ErrorFieldName : null, rows);
        }

        private static string Id(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }

        /// <summary>The point of the line at the measure, or null when the line's measures do not reach it.</summary>
        internal static PointClass At(PolylineClass line, double m)
        {
            var points = line.Parts.SelectMany(p => p.Points).ToList();
            bool hasM = points.Any(p => !double.IsNaN(p.M) && p.M != 0);
            double along = 0;
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var a = points[i];
                var b = points[i + 1];
                double length = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
                double ma = hasM ? a.M : along, mb = hasM ? b.M : along + length;
                along += length;
                if (m < Math.Min(ma, mb) - 1e-9 || m > Math.Max(ma, mb) + 1e-9) continue;
                double t = mb == ma ? 0 : (m - ma) / (mb - ma);
                return new PointClass { X = a.X + t * (b.X - a.X), Y = a.Y + t * (b.Y - a.Y), Z = a.Z + t * (b.Z - a.Z), M = m, SpatialReference = line.SpatialReference };
            }
            return null;
        }
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    public partial class TableImpl
    {
        private bool _readOnly;

        /// <summary>The located events: the event table's fields, a point Shape and the error field; kept in memory only.</summary>
        internal static TableImpl EventClass(TableImpl events, int srid, string errorField, List<object[]> rows)
        {
            var t = new TableImpl(events.Ws, null, Path.ChangeExtension(events.FilePath, ".events"));
            t._loaded = true;
            t._readOnly = true;
            t._isFeatureClass = true;
            t._shapeType = esriGeometryType.esriGeometryPoint;
            t._shapeField = "Shape";
            t._srid = srid;
            t._fields = new FieldsClass();
            t._fields.Items.AddRange(((FieldsClass)events.Fields).Items);
            var def = new GeometryDefClass();
            def.GeometryType_2 = esriGeometryType.esriGeometryPoint;
            def.SpatialReference_2 = Store.Sr(srid);
            var shape = NewField("Shape", esriFieldType.esriFieldTypeGeometry, 0);
            shape.GeometryDef_2 = def;
            t._fields.AddField(shape);
            if (errorField != null) t._fields.AddField(NewField(errorField, esriFieldType.esriFieldTypeString, 50));
            t.Rows = rows;
            return t;
        }
    }
}
