/*
 * Builds a list of Monotonicity records in one of two ways: by reading each route feature that a
 * where clause selects, or by copying chosen records from another sequence. It can also find a
 * record by its object ID. While reading features, the first constructor records the largest
 * measure seen, which MaxMeasure exposes.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Globalization;
using System.Runtime.InteropServices;
using Baseline.Localization;

namespace Baseline
{
	public class MonotonicityList : List<Monotonicity>
	{
		#region Public constructor

		public MonotonicityList(IFeatureClass routeFeatureClass, string whereClause, double measureTolerance)
		{
			// Starts at the smallest double so any feature's measure replaces it; with no matching
			// features MaxMeasure stays Double.MinValue.
			maxMeasure = Double.MinValue;

			IQueryFilter queryFilter = new QueryFilterClass();
			queryFilter.WhereClause = whereClause;

			IFeatureCursor featureCursor = null;
			try
			{
				// A recycling cursor: each feature's values are copied into a new record before
				// the next call.
				featureCursor = routeFeatureClass.Search(queryFilter, true);
				IFeature feature = featureCursor.NextFeature();
				while (feature != null)
				{
					IMCollection mCollection = feature.Shape as IMCollection;
					esriMMonotonicEnum monotonicValue = (feature.Shape as IMSegmentation).MMonotonic;

					// The "nummer" field is read as a double and converted to int, which rounds a
					// fractional value to the nearest integer.
					double number = Convert.ToDouble(feature.get_Value(feature.Fields.FindField("nummer")));
					double min = mCollection.MMin;
					double max = mCollection.MMax;
					// Takes whichever of MMin and MMax is larger.
					double dMax = min > max ? min : max;
					if (dMax > MaxMeasure)
					{
						maxMeasure = dMax;
					}

					Add(new Monotonicity{Oid = feature.OID, Nummer = Convert.ToInt32(number), MinM = min, MaxM = max, MonotonicEnumValue = monotonicValue, Tolerance = measureTolerance});

					feature = featureCursor.NextFeature();
				}

			}
			finally
			{
				if (featureCursor != null)
					if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
			}
		}

		public MonotonicityList(IEnumerable<Monotonicity> aMonotonicityList, List<string> oIdsToInclude)
		{
			foreach (Monotonicity monotonicity in aMonotonicityList)
			{
				// OIDs are matched as invariant-culture strings such as "42". Each match is added
				// as a new copy. maxMeasure is not set in this constructor, so MaxMeasure stays 0.
				if (oIdsToInclude.Contains(monotonicity.Oid.ToString(CultureInfo.InvariantCulture)))
				{
					Add(new Monotonicity{Oid = monotonicity.Oid, Nummer = monotonicity.Nummer, MinM = monotonicity.MinM, MaxM = monotonicity.MaxM, MonotonicEnumValue = monotonicity.MonotonicEnumValue, Tolerance = monotonicity.Tolerance});
				}
			}
		}
		#endregion

		#region Public properties

		public double MaxMeasure{get {return maxMeasure;}}

		#endregion

		#region Internals

		/// <summary>
		/// A linear search that returns the first record with that OID, or null when none has it.
		/// </summary>
		internal Monotonicity GetByOid(int oid)
		{
			foreach (Monotonicity monotonicity in this)
			{
				if (monotonicity.Oid == oid)
				{
					return monotonicity;
				}
			}
			return null;
		}
		#endregion

		#region Privates

		private readonly double maxMeasure;

		#endregion
	}
}
