/*
 * Holds elevation events along routes in memory. ElevationEvent carries one point's measure,
 * coordinates, attribute values and status flags. ElevationRoute groups events under an integer id
 * and keeps a copy of the dataset properties. The two predicate classes each wrap a route id, or a
 * measure and tolerance, in a method whose bool(T) signature fits a Predicate<T> argument such as
 * List.Find. ConversionLinePointDatasetProperties pairs the route and event DatasetProperties with
 * a name-to-bool map built from an eight-element array in a fixed order.
 */
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    /// <summary>
    /// OID, Measure, X and Y can only be set through the constructor; the attribute values and
    /// flags have setters, so callers can change an event in place after it is built.
    /// </summary>
    public class ElevationEvent
    {
        private int oid;
        private double measure;
        private double kruinhoogte;
        private double teenhoogte;
        private double linkerhoogte;
        private double rechterhoogte;
        private double kruinbreedte;
        private double taludhellinglinks;
        private double taludhellingrechts;
        private int ruwheidscode;
        private double x;
        private double y;
        private bool existsInDatabase;
        private bool hasVertex;
        private bool needsUpdate;
        /// <summary>
        /// The constructor takes no values for these two, so they start as false until set through
        /// IsFirstPointOnLine and IsLastPointOnLine.
        /// </summary>
        private bool isFirstPointOnLine;
        private bool isLastPointOnLine;

        public ElevationEvent(int oid, double measure, double kruinhoogte, double teenhoogte, double linkerhoogte,
            double rechterhoogte, double kruinbreedte, double taludhellinglinks, double taludhellingrechts, int ruwheidscode,
            double x, double y, bool existsInDatabase, bool hasVertex, bool needsUpdate)
        {
            this.oid = oid;
            this.measure = measure;
            this.kruinhoogte = kruinhoogte;
            this.teenhoogte = teenhoogte;
            this.linkerhoogte = linkerhoogte;
            this.rechterhoogte = rechterhoogte;
            this.kruinbreedte = kruinbreedte;
            this.taludhellinglinks = taludhellinglinks;
            this.taludhellingrechts = taludhellingrechts;
            this.ruwheidscode = ruwheidscode;
            this.x = x;
            this.y = y;
            this.existsInDatabase = existsInDatabase;
            this.hasVertex = hasVertex;
            this.needsUpdate = needsUpdate;
        }

        public int OID
        {
            get { return oid; }
        }

        public double Measure
        {
            get { return measure; }
        }

        public double Kruinhoogte
        {
            get { return kruinhoogte; }
            set { kruinhoogte = value; }
        }

        public double Teenhoogte
        {
            get { return teenhoogte; }
            set { teenhoogte = value; }
        }

        public double Linkerhoogte
        {
            get { return linkerhoogte; }
            set { linkerhoogte = value; }
        }

        public double Rechterhoogte
        {
            get { return rechterhoogte; }
            set { rechterhoogte = value; }
        }

        public double Kruinbreedte
        {
            get { return kruinbreedte; }
            set { kruinbreedte = value; }
        }

        public double Taludhellinglinks
        {
            get { return taludhellinglinks; }
            set { taludhellinglinks = value; }
        }

        public double Taludhellingrechts
        {
            get { return taludhellingrechts; }
            set { taludhellingrechts = value; }
        }

        public int Ruwheidscode
        {
            get { return ruwheidscode; }
            set { ruwheidscode = value; }
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public bool HasVertex
        {
            get { return hasVertex; }
            set { hasVertex = value; }
        }

        public bool ExistsInDatabase
        {
            get { return existsInDatabase; }
            set { existsInDatabase = value; }
        }

        public bool NeedsUpdate
        {
            get { return needsUpdate; }
            set { needsUpdate = value; }
        }

        public bool IsFirstPointOnLine
        {
            get { return isFirstPointOnLine; }
            set { isFirstPointOnLine = value; }
        }

        public bool IsLastPointOnLine
        {
            get { return isLastPointOnLine; }
            set { isLastPointOnLine = value; }
        }
    }

    public class ElevationRoute
    {
        /// <summary>
        /// Events stay in the order they were added; AddEvent appends without checking for
        /// duplicate measures or sorting.
        /// </summary>
        private System.Collections.Generic.List<ElevationEvent> events;
        private int routeId;        
        /// <summary>
        /// Because this is a struct, the route stores a copy of it. The Fields dictionary inside is
        /// a reference, though, so the route and the original struct share one map.
        /// </summary>
        private ConversionLinePointDatasetProperties datasetProperties;        

        public ElevationRoute(int routeId, ConversionLinePointDatasetProperties datasetProperties)
        {
            this.routeId = routeId;
            events = new System.Collections.Generic.List<ElevationEvent>();
            this.datasetProperties = datasetProperties;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers that add, remove or sort through it
        /// change this route's own events.
        /// </summary>
        public System.Collections.Generic.List<ElevationEvent> Events
        {
            get { return events; }
        }

        public int RouteId
        {
            get { return routeId; }
        }

        public ConversionLinePointDatasetProperties DatasetProperties
        {
            get { return datasetProperties; }
        }

        public void AddEvent(ElevationEvent elevationEvent)
        {
            events.Add(elevationEvent);
        }
    }

    public class SearchElevationRoutePredicate
    {
        private int routeId;

        public SearchElevationRoutePredicate(int routeId)
        {
            this.routeId = routeId;
        }

        /// <summary>
        /// Matches on exact route id only. Used with List.Find, it returns the first route with
        /// that id and ignores any later duplicates.
        /// </summary>
        public bool Search(ElevationRoute eRoute)
        {
            return eRoute.RouteId == routeId;
        }
    }

    public class SearchElevationEventPredicate
    {
        private readonly double measure;
        private readonly double measureTolerance;

        public SearchElevationEventPredicate(double measure, double measureTolerance)
        {
            this.measure = measure;
            this.measureTolerance = measureTolerance;
        }

        /// <summary>
        /// The tolerance bound is inclusive. For example, measure 10.0 with tolerance 0.5 matches
        /// events from 9.5 through 10.5, and tolerance 0 requires exact equality. Abs is never
        /// negative, so a negative tolerance matches no event.
        /// </summary>
        public bool SearchByMeasure(ElevationEvent eEvent)
        {
            return System.Math.Abs(eEvent.Measure - measure) <= measureTolerance;
        }        
    }

    /// <summary>
    /// A default-constructed instance, such as default(ConversionLinePointDatasetProperties), skips
    /// the constructor below, so its Fields is null and both DatasetProperties members hold their
    /// defaults.
    /// </summary>
    public struct ConversionLinePointDatasetProperties
    {
        private DatasetProperties routeDatasetProperties;
        private DatasetProperties eventDatasetProperties;
        private System.Collections.Generic.Dictionary<string, bool> fields;
        private const int ruwheidscodeDefaultValue = 0;        

        /// <summary>
        /// The fields array is read by position: index 0 is KRUINHOOGTE and 7 is RUWHEIDSCODE. It
        /// needs at least eight entries, because a shorter array throws IndexOutOfRangeException
        /// and a null array throws NullReferenceException. Entries beyond index 7 are ignored.
        /// </summary>
        public ConversionLinePointDatasetProperties(DatasetProperties routeDatasetProperties,
            DatasetProperties eventDatasetProperties, bool[] fields)
        {
            this.routeDatasetProperties = routeDatasetProperties;
            this.eventDatasetProperties = eventDatasetProperties;
            // A new dictionary is built on every construction, so each instance starts with
            // exactly these eight keys and no duplicate key can arise here.
            this.fields = new System.Collections.Generic.Dictionary<string, bool>();
            this.fields.Add("KRUINHOOGTE", fields[0]);
            this.fields.Add("TEENHOOGTE", fields[1]);
            this.fields.Add("LINKERHOOGTE", fields[2]);
            this.fields.Add("RECHTERHOOGTE", fields[3]);
            this.fields.Add("KRUINBREEDTE", fields[4]);
            this.fields.Add("TALUDHELLINGLINKS", fields[5]);
            this.fields.Add("TALUDHELLINGRECHTS", fields[6]);
            this.fields.Add("RUWHEIDSCODE", fields[7]);
        }             

        public DatasetProperties RouteDatasetProperties
        {
            get { return routeDatasetProperties; }
        }

        public DatasetProperties EventDatasetProperties
        {
            get { return eventDatasetProperties; }
        }

        /// <summary>
        /// Returns the dictionary itself, and it is shared by every copy of this struct, so
        /// changing a flag through one copy is seen by all of them.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, bool> Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// Returns the compile-time constant 0 whatever the instance's state.
        /// </summary>
        public int RuwheidscodeDefaultValue
        {
            get { return ruwheidscodeDefaultValue; }
        }        
    }
}
