/*
 * RenumberRoute holds one route renumbering: the old id, the new id and a measure range. Only the
 * new id can be changed after construction. SearchRenumberRoutePredicate matches items on their
 * old route id and fits as a method group where a Predicate<RenumberRoute> is expected, for
 * example in List.Find.
 */
namespace Baseline
{
    public class RenumberRoute
    {
        private int oldRouteId;
        private int newRouteId;
        private double minMeasure;
        private double maxMeasure;

        public RenumberRoute(int oldRouteId, int newRouteId, double minMeasure, double maxMeasure)
        {
            this.oldRouteId = oldRouteId;
            this.newRouteId = newRouteId;
            this.minMeasure = minMeasure;
            this.maxMeasure = maxMeasure;
        }
        public int OldRouteId
        {
            get { return oldRouteId; }
        }
        public int NewRouteId
        {
            get { return newRouteId; }
            set { newRouteId = value; }
        }
        public double MinMeasure
        {
            get { return minMeasure; }
        }
        public double MaxMeasure
        {
            get { return maxMeasure; }
        }
    }

    /// <summary>
    /// Search class to find a renumber route item by route id. 
    /// </summary>
    public class SearchRenumberRoutePredicate
    {
        private int routeId;
     
        public SearchRenumberRoutePredicate(int routeId)
        {
            this.routeId = routeId;
        }
        /// <summary>
        /// The match is on OldRouteId only. A predicate built with 7 matches an item with old id 7
        /// even when its new id is 12.
        /// </summary>
        public bool Search(RenumberRoute rRoute)
        {
            return rRoute.OldRouteId == routeId;
        }
    }
}
