// Stand-in for ArcObjects namespace ESRI.ArcGIS.Location: only the types and members the project's code calls.
// Route events on the fly (dynamic segmentation) are not available in the stand-in: opening one says so.
using System;
using ESRI.ArcGIS.esriSystem;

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
            throw new NotSupportedException("Route event source: dynamic segmentation is not available on this machine.");
        }
    }
}
