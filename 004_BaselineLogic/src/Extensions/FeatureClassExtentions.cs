using ArcGIS.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Baseline.Logic.Extensions
{
    public static class FeatureClassExtentions
    {
        /// <summary>
        /// Get the definition based on the field name.
        /// </summary>
        /// <param name="featureClass"><see cref="FeatureClass"/></param>
        /// <param name="name">Name of the field</param>
        /// <returns></returns>
        public static Field GetField(this Table featureClass, string name)
            => featureClass.GetDefinition()
                .GetFields()
                .FirstOrDefault(field => field.Name == name);

        /// <summary>
        /// Get the field index based on the field name.
        /// </summary>
        /// <param name="featureClass"><see cref="FeatureClass"/></param>
        /// <param name="name">Name of the field</param>
        /// <param name="ignoreCapitals">Ignore capitals</param>
        /// <returns></returns>
        public static int GetFieldIndex(this Table featureClass, string name, bool ignoreCapitals = false)
        {
            // The counter follows the order of the definition's field list, so the returned index
            // is the field's position in that list.
            var Iterator = 0;
            // Ordinal comparison means no culture rules; with ignoreCapitals "OBJECTID" and
            // "ObjectId" match.
            var comparison = ignoreCapitals ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

            foreach (var field in featureClass.GetDefinition().GetFields())
            {
                if (field.Name.Equals(name, comparison))
                {
                    return Iterator;
                }
                Iterator++;
            }
            // -1 signals that no field of that name exists; callers must check before indexing.
            return -1;
        }

        /// <summary>
        /// Returns the geomery of the first feature in the <paramref name="featureClass"/>
        /// </summary>
        /// <param name="featureClass"><see cref="FeatureClass"/></param>
        /// <returns></returns>
        public static ArcGIS.Core.Geometry.Geometry GetFirstGeometry(this FeatureClass featureClass)
        {
            using var rStream = featureClass.Search();
            // Only the first row is read; an empty feature class, or a first row that is not a
            // Feature, yields null.
            return rStream.MoveNext() && rStream.Current is Feature feature
                ? feature.GetShape()
                : null;
        }

        /// <summary>
        /// Reurns the field values of <paramref name="fieldName"/>.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static List<string> GetFieldValues(this Table table, string fieldName)
        {
            List<string> result = new();

            using var rows = table.Search();
            while (rows.MoveNext())
            {
                var row = rows.Current;
                // Rows whose value is null are skipped, as are values that convert to an empty
                // string, so the list can be shorter than the row count.
                if (row is not null && row[fieldName] is not null)
                {
                    // Values of any type are turned into text, so numeric fields come back as
                    // strings.
                    string item = Convert.ToString(row[fieldName]);
                    
                    if(!string.IsNullOrEmpty(item))
                    {
                        result.Add(item);
                    }
                }
            }
            return result;
        }
    }
}
