/*
 * Pairs a route feature class name with an event table name in a value type whose fields are set
 * only by the constructor and read through get-only properties.
 */
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.LinearReferencingTools;
using ESRI.ArcGIS.Location;
using ESRI.ArcGIS.Geodatabase;
using GenericParsing;

namespace Baseline
{
    public struct Route
    {
        private string routeFeatureClassName;
        private string eventTableName;

        /// <summary>
        /// A default-constructed Route skips this constructor, so both names are null.
        /// </summary>
        public Route(string routeFeatureClassName, string eventTableName)
        {
            this.routeFeatureClassName = routeFeatureClassName;
            this.eventTableName = eventTableName;
        }

        public string RouteFeatureClassName
        {
            get { return routeFeatureClassName; }
        }

        public string EventTableName
        {
            get { return eventTableName; }
        }
    }
}
