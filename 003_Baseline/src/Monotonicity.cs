/*
 * Holds the route number, measure range and monotonicity of one route feature. It can compare two
 * such records and can render one as a query clause that selects measures within that range.
 */
using ESRI.ArcGIS.Geometry;
using System;
using System.Globalization;

namespace Baseline
{
    public class Monotonicity : IEquatable<Monotonicity>
    {
        #region Public properties

        public int Oid { get; set; }

        public int Nummer { get; set; }

        public double MinM { get; set; }

        public double MaxM { get; set; }

        public esriMMonotonicEnum MonotonicEnumValue { get; set; }

        public double Tolerance { get; set; }
        #endregion

        #region Public methods

        /// <summary>
        /// True when both share Nummer and monotonicity and this range covers the other's; for
        /// example 0–100 matches 10–20, but 10–20 does not match 0–100.
        /// </summary>
        public bool Equals(Monotonicity other)
        {
            return this.Nummer == other.Nummer && this.MinM <= other.MinM && this.MaxM >= other.MaxM && this.MonotonicEnumValue == other.MonotonicEnumValue;
        }

        public int GetHashCode()
        {
            return this.Nummer.GetHashCode() ^ this.MinM.GetHashCode() ^ this.MaxM.GetHashCode();
        }

        public override string ToString()
        {
            // Widens the range by Tolerance at both ends and formats numbers with the invariant
            // culture, so the clause always uses a dot. For example, Nummer 3, MinM 10, MaxM 20
            // and Tolerance 0.5 select measures from 9.5 to 20.5.
            return String.Format("(NUMMER = {0} AND (MEASURE > {1} OR (Abs(MEASURE - {1}) <= {3})) AND (MEASURE < {2} OR (Abs(MEASURE - {2}) <= {3})))"
                , Nummer, MinM.ToString("G", CultureInfo.InvariantCulture), MaxM.ToString("G", CultureInfo.InvariantCulture), Tolerance.ToString("G", CultureInfo.InvariantCulture));
        }
        #endregion


    }
}
