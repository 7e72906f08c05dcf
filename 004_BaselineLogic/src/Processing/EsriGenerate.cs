/*
 * Moves point, polyline and polygon features between ArcGIS feature classes and text coordinate
 * files, with optional comma-separated attribute files. The unload methods walk the features and
 * write blocks made of an id header, coordinate lines and END markers. The private Generate
 * readers parse such files line by line, rebuild the geometries and insert them through insert
 * cursors that are flushed in batches. Format picks the line layout: Waqua and Rooster lines are
 * comma-separated, and General lines use fixed-width columns. Attribute rows are matched to
 * features by the integer in their first column, found in a dictionary, in a sorted file read in
 * step, or in a fallback DataSet.
 */
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using Baseline.Logic.Exceptions;
using Baseline.Logic.Extensions;
using Baseline.Logic.Constants;
using Baseline.Logic.Properties;
using Baseline.Logic.Protocol;
using GenericParsing;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ArcGIS.Core.Internal.Geometry;

namespace Baseline.Logic.Processing
{
    /// <summary>
    /// Every member is static and none of them shares state; each call opens and closes its own
    /// readers, writers and cursors, so calls do not depend on each other's order.
    /// </summary>
    public class EsriGenerate
    {
        /// <summary>
        /// The declaration order carries meaning: Waqua is 0, Rooster 1 and General 2. The code
        /// tests format &lt;= Format.Rooster to mean "Waqua or Rooster", and (int)format &lt;= 2 to
        /// cover all three, so reordering or adding members changes which parsing branch runs.
        /// </summary>
        public enum Format
        {
            Waqua,
            Rooster,
            General
        }

        #region UnGenerate
        /// <summary>
        /// Writes each point from the caller's cursor into a .gen file and, when includeAttributes
        /// is set, one attribute row per point into an .asc file. It returns the number of points
        /// written and the two file paths. The cursor is only advanced, never disposed, and any
        /// exception propagates after both writers have been closed.
        /// </summary>
        public static int UnGeneratePoint(ILog log, RowCursor featureCursor, string inputFeatureClassAliasName, string idFieldName,
          string outputPath, string fileName, bool includeAttributes, IEnumerable<string> attributeNames, out string unGenFileFullName, out string ascFileFullName,
          Geometry clippingGeometry = null)
        {
            if (clippingGeometry != null)
            {
                log.Debug(@"UnGeneratePoint. Clipping geometry will be used");
            }
            string unGeneratePointFullName;
            string ascFileName = null;
            StreamWriter swGenerate = null;
            StreamWriter swAttributes = null;
            int cnt = 0;
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    // With no fileName the alias names the file, so an alias of Gauges gives
                    // Gauges_p.gen in outputPath. The _p suffix marks point output, the way _l and
                    // _v mark the polyline and polygon files below.
                    unGeneratePointFullName = Path.Combine(outputPath, inputFeatureClassAliasName + "_p" + @".gen");
                }
                else
                {
                    unGeneratePointFullName = Path.Combine(outputPath, fileName + "_p" + @".gen");
                }
                swGenerate = new StreamWriter(unGeneratePointFullName);
				// The .asc writer exists only when includeAttributes is true, and otherwise
				// swAttributes stays null; the finally block checks for that before closing it.
				if (includeAttributes)
				{
					if (string.IsNullOrEmpty(fileName))
					{
						ascFileName = Path.Combine(outputPath, inputFeatureClassAliasName + "_p" + @".asc");
					}
					else
					{
						ascFileName = Path.Combine(outputPath, fileName + "_p" + @".asc");
					}
					swAttributes = new StreamWriter(ascFileName);
				}
				while (featureCursor.MoveNext())
                {
                    var feature = featureCursor.Current as Feature;
                    if (feature != null)
                    {
                        // A point is kept only when the clipping geometry contains it. Rejected
                        // points get no .gen line and no .asc row, and they are not counted.
                        if (clippingGeometry == null || GeometryEngine.Instance.Contains(clippingGeometry, feature.GetShape()))
                        {
                            // Without an id field the ObjectID is used. Otherwise Convert.ToInt32
                            // converts the field value: a double is rounded to the nearest even
                            // integer (2.5 gives 2, 3.5 gives 4), a value outside the Int32 range
                            // throws OverflowException, and DBNull throws InvalidCastException.
                            long id = string.IsNullOrEmpty(idFieldName) ? feature.GetObjectID() : Convert.ToInt32(feature[idFieldName]);

                            // The attribute row is written before the shape is checked. This keeps
                            // the .asc rows in the same feature order as the .gen lines, which the
                            // sorted attribute reader AscStreamReaderTryGetValue needs when the
                            // files are read back.
                            if (includeAttributes)
                            {
                                if (attributeNames != null)
                                {
                                    UnGenerateAttributes(log, id, feature, swAttributes, attributeNames);
                                }
                                else
                                {
                                    UnGenerateAttributes(log, id, feature, swAttributes);
                                }
                            }

                            // The cast gives null for any shape that is not a MapPoint, and that
                            // feature then aborts the whole export with a BaselineException.
                            var mapPoint = feature.GetShape() as MapPoint;
                            if (mapPoint == null)
                            {
                                throw new BaselineException("Unexpected error, feature with id " + id + " from " +
                                                             "'" + inputFeatureClassAliasName + "'" + " has an empty shape");
                            }
                            string strValue;
                            string strSValue;
                            // An empty point is reported through the route error field when the
                            // cursor has one. If that field holds anything other than "no error"
                            // (compared case-insensitively), its text goes into the message.
                            // Otherwise, or when the field is absent, the generic empty-geometry
                            // message is thrown.
                            if (mapPoint.IsEmpty)
                            {
                                int errorFieldIndex = featureCursor.FindField(DataProtocol.RouteFeatClsProps.ErrorFieldName);
                                if (errorFieldIndex >= 0)
                                {
                                    var errorValue = Convert.ToString(feature[errorFieldIndex]);
                                    if (!errorValue.Equals("no error", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // Error: route event for route id 3, error: "not on route"

                                        throw new BaselineException(string.Format(Messages.ErrorGeneratePointIsEmpty, id, inputFeatureClassAliasName, errorValue));
                                    }

                                    throw new BaselineException("Unexpected error, feature with id " + id + " from featureclass " +
                                                                "'" + inputFeatureClassAliasName + "'" + " has an empty geometry");
                                }

                                throw new BaselineException("Unexpected error, feature with id " + id + " from featureclass " +
                                                             "'" + inputFeatureClassAliasName + "'" + " has an empty geometry");
                            }

                            // E14 gives one digit, fourteen decimals and a three-digit exponent in
                            // English culture, so 155000.5 becomes "1.55000500000000E+005", which
                            // is 21 characters long.
                            strValue = mapPoint.X.ToString("E14", ProcessingTerms.EnCultureInfo);
                            strSValue = mapPoint.Y.ToString("E14", ProcessingTerms.EnCultureInfo);

                            // The fixed layout puts the id right-aligned in characters 0 to 9, X
                            // in 10 to 37 and Y in 38 to 65, padding on the left. GeneratePoint's
                            // General branch reads back exactly these slices with Substring(10,
                            // 28) and Substring(38, 28).
                            swGenerate.WriteLine("{0,10}{1,28}{2,28}", id, strValue, strSValue);
                            cnt++;
                        }
                    }
                }
                // A closing END marks the end of the point list; GeneratePoint skips any line that
                // is exactly "END".
                swGenerate.WriteLine("END");
            }
            finally
            {
                // Closing the writers flushes their buffers, so both files are complete on disk
                // even when a later feature threw an exception.
                if (swGenerate != null)
                {
                    swGenerate.Close();
                }
                if (includeAttributes)
                {
                    if (swAttributes != null)
                    {
                        swAttributes.Close();
                    }
                }
            }
            // The out values are assigned only after normal completion; on an exception the caller
            // never reaches them.
            unGenFileFullName = unGeneratePointFullName;
            ascFileFullName = ascFileName;

            return cnt;
        }

        /// <summary>
        /// Exports every feature of the class, using Search(null), as one .gen block per polyline
        /// part, plus one .asc row per part when includeAttributes is set. The return value counts
        /// features, not parts. Exceptions are logged and swallowed, so the caller gets the count
        /// and the file names reached so far.
        /// </summary>
        public static int UnGeneratePolyline(ILog log, FeatureClass inputFeatureClass, string idFieldName,
          string outputPath, string fileName, bool includeAttributes, IEnumerable<string> attributeNames, out string unGenFileFullName, out string ascFileFullName,
          Geometry clippingGeometry)
        {
            string unGeneratePolylineFullName;
            string ascFileName = null;
            if(string.IsNullOrEmpty(fileName))
            {
                // Unlike the point export, the default file name here comes from the table name
                // returned by GetName(), not from an alias.
                unGeneratePolylineFullName = Path.Combine(outputPath, inputFeatureClass.GetName() + "_l" + @".gen");
            }
            else
            {
                unGeneratePolylineFullName = Path.Combine(outputPath, fileName + "_l" + @".gen");
            }

            if (includeAttributes)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    ascFileName = Path.Combine(outputPath, inputFeatureClass.GetName() + "_l" + @".asc");
                }
                else
                {
                    ascFileName = Path.Combine(outputPath, fileName + "_l" + @".asc");
                }
            }
            int cnt = 0;
            try
            {
                var swGenerate = new StreamWriter(unGeneratePolylineFullName);
                // ascFileName is non-null exactly when includeAttributes is true, so this null
                // check ties the writer to that flag.
                var swAttributes = ascFileName != null ? new StreamWriter(ascFileName) : null;

                using (RowCursor cur = inputFeatureClass.Search(null))
                {
                    while (cur.MoveNext())
                    {
                        var feature = cur.Current as Feature;
                        if (feature != null)
                        {
                            // Here the test is "not disjoint", so any feature that touches or
                            // crosses the clipping geometry is written in full. The geometry
                            // itself is never cut.
                            if (clippingGeometry == null || !(GeometryEngine.Instance.Disjoint(clippingGeometry, feature.GetShape())))
                            {
                                long id;
                                if (string.IsNullOrEmpty(idFieldName))
                                {
                                    id = feature.GetObjectID();
                                }
                                else
                                {
                                    id = Convert.ToInt32(feature[idFieldName]);
                                }

                                var polyline = feature.GetShape() as Polyline;
                                // A shape that is not a Polyline is skipped silently and is not
                                // counted.
                                if (polyline != null)
                                {
                                    // Each part becomes its own block with the same id, and gets
                                    // its own attribute row. Feature 4 with two parts thus gives
                                    // two "4" blocks and two .asc rows starting with 4;
                                    // GeneratePolyline merges consecutive blocks with the same id
                                    // back into one multipart feature.
                                    foreach (var segmentCollection in polyline.Parts)
                                    {
                                        if (includeAttributes)
                                        {
                                            if (attributeNames != null)
                                            {
                                                UnGenerateAttributes(log, id, feature, swAttributes, attributeNames);
                                            }
                                            else
                                            {
                                                UnGenerateAttributes(log, id, feature, swAttributes);
                                            }
                                        }

                                        // The id is right-aligned in ten characters, which matches
                                        // the Substring(0, 10) header slice read by
                                        // GeneratePolyline's General branch.
                                        swGenerate.WriteLine($"{id,10}");

                                        for (int j = 0; j < segmentCollection.Count; j++)
                                        {
                                            var segment = segmentCollection[j];
                                            // For the last segment of a part nextSegment is null,
                                            // so the overlap tests below are made against no
                                            // following segment.
                                            var nextSegment = j + 1 < segmentCollection.Count ? segmentCollection[j + 1] : null;

                                            // Each segment adds up to two points. An endpoint is
                                            // left out when GeometryUtil.OverlapSegment reports it
                                            // against the following segment, so how shared
                                            // vertices between neighbouring segments come out
                                            // depends on that helper.
                                            var overlapStart = GeometryUtil.OverlapSegment(segment.StartPoint, nextSegment);
                                            var overlapEnd = GeometryUtil.OverlapSegment(segment.EndPoint, nextSegment);

                                            if (!overlapStart)
                                            {
                                                GeometryUtil.WritePoint(ref swGenerate, segment.StartPoint);
                                            }
                                            if (!overlapEnd)
                                            {
                                                GeometryUtil.WritePoint(ref swGenerate, segment.EndPoint);
                                            }
                                        }

                                        // END closes this part; GeneratePolyline turns the
                                        // coordinates gathered since the header into one path when
                                        // it reads this line.
                                        swGenerate.WriteLine("END");
                                    }

                                    // The counter increases once per feature after all of its
                                    // parts, so a three-part feature adds 1 to cnt.
                                    cnt++;
                                }
                            }
                        }
                    }

                    // This second END, directly after the last part's END, sits where a header
                    // would be, which GeneratePolyline treats as the end of data.
                    swGenerate.WriteLine("END");
                    swGenerate.Close();

                    if (swAttributes != null)
                    {
                        swAttributes.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only logged. Writers opened before the failure are closed only on
                // the normal path, and the method still returns the paths and the count reached.
                log.Error(e);
            }

            unGenFileFullName = unGeneratePolylineFullName;
            ascFileFullName = ascFileName;
            return cnt;
        }

        /// <summary>
        /// Exports polygons, always using ObjectIDs as ids, as one block per exterior ring followed
        /// by its interior rings. It returns the number of features written and, through
        /// numberExteriorRings, the total number of exterior rings across all of them.
        /// </summary>
        public static int UnGeneratePolygon(ILog log, FeatureClass inputFeatureClass, string outputPath,
          string fileName, bool includeAttributes, IEnumerable<string> attributeNames, out string unGenFileFullName, out string ascFileFullName,
          out int numberExteriorRings, Geometry clippingGeometry)
        {
            if (clippingGeometry != null)
            {
                log.Info(@"UnGeneratePolygon. Clipping geometry will be used");
            }
            string unGeneratePolygonFullName = null;
            string ascFileName = null;
            // The ring counter is set before the try block, so it holds a defined value even when
            // an exception is caught below.
            numberExteriorRings = 0;
            int cnt = 0;
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    unGeneratePolygonFullName = Path.Combine(outputPath, inputFeatureClass.GetName() + "_v" + @".gen");
                }
                else
                {
                    unGeneratePolygonFullName = Path.Combine(outputPath, fileName + "_v" + @".gen");
                }
                var swGenerate = new StreamWriter(unGeneratePolygonFullName);
                StreamWriter swAttributes = null;
                if (includeAttributes)
                {
                    if (string.IsNullOrEmpty(fileName))
                    {
                        ascFileName = Path.Combine(outputPath, inputFeatureClass.GetName() + "_v" + @".asc");
                    }
                    else
                    {
                        ascFileName = Path.Combine(outputPath, fileName + "_v" + @".asc");
                    }
                    swAttributes = new StreamWriter(ascFileName);
                }
                using (RowCursor cur = inputFeatureClass.Search(null))
                {
                    while (cur.MoveNext())
                    {
                        var feature = cur.Current as Feature;
                        if (feature != null)
                        {
                            if (clippingGeometry == null ||
                                !(GeometryEngine.Instance.Disjoint(clippingGeometry, feature.GetShape())))
                            {

                                // Unlike the polyline export, attributes are written once per
                                // feature, even when the polygon has several exterior rings.
                                if (includeAttributes)
                                {
                                    if (attributeNames != null)
                                    {
                                        UnGenerateAttributes(log, feature.GetObjectID(), feature, swAttributes, attributeNames);
                                    }
                                    else
                                    {
                                        UnGenerateAttributes(log, feature.GetObjectID(), feature, swAttributes);
                                    }
                                }

                                var polygon = feature.GetShape() as Polygon;
                                if (polygon != null)
                                {
                                    // Every exterior ring starts a block headed by the feature's
                                    // ObjectID. Rings of one feature therefore share an id, and
                                    // GeneratePolygon collects them into one feature again.
                                    foreach (Polygon exteriorRing in polygon.GetExteriorRings(true))
                                    {
                                        swGenerate.WriteLine($"{feature.GetObjectID(),10}");

                                        foreach (var point in exteriorRing.Points)
                                        {
                                            GeometryUtil.WritePoint(ref swGenerate, point);
                                        }

                                        // An END is written only when the ring has points.
                                        if (exteriorRing.PointCount > 0)
                                        {
                                            swGenerate.WriteLine("END");
                                        }

                                        // Holes of this exterior ring follow it, headed by -99999
                                        // instead of an id. GeneratePolygon treats that value as
                                        // "hole of the current feature" and neither starts a new
                                        // feature nor updates the pending id.
                                        foreach (Polygon interiorRing in polygon.GetInteriorRing(exteriorRing))
                                        {
                                            swGenerate.WriteLine($"{-99999,10}");

                                            foreach (var point in interiorRing.Points)
                                            {
                                                GeometryUtil.WritePoint(ref swGenerate, point);
                                            }

                                            swGenerate.WriteLine("END");
                                        }

                                        // The count covers all features: two polygons with one and
                                        // three exterior rings give 4.
                                        numberExteriorRings++;
                                    }

                                    cnt++;
                                }
                            }
                        }
                    }

                    // Write END at the end of a file
                    swGenerate.WriteLine("END");
                    // The END written just before this line sits in header position, which
                    // GeneratePolygon reads as the end of data.
                    swGenerate.Close();

                    if (swAttributes != null)
                    {
                        swAttributes.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, and the caller receives whatever count and
                // paths had been reached.
                log.Error(e);
            }

            unGenFileFullName = unGeneratePolygonFullName;
            ascFileFullName = ascFileName;

            return cnt;
        }

        /// <summary>
        /// Writes only the attribute file, in Waqua form: the file is fileName.asc with no suffix,
        /// and the rows get no leading id column. Features are kept only when the clipping geometry
        /// contains their whole shape.
        /// </summary>
        public static int UnGenerateWaquaAttributes(ILog log, FeatureClass inputFeatureClass, string outputPath,
          string fileName, IEnumerable<string> attributeNames, out string ascFileFullName, Geometry clippingGeometry)
        {
            return UnGenerateAttributes(log, inputFeatureClass, outputPath, fileName, attributeNames, EsriGenerate.Format.Waqua, out ascFileFullName, clippingGeometry);
        }
        #endregion UnGenerate

        #region Generate
        /// <summary>
        /// Loads a comma-separated Rooster point file, taking attributes only from the prebuilt
        /// dictionary. No attribute file path is passed, so attributes are looked up only when both
        /// attributesDict and fieldNames are given.
        /// </summary>
        public static void GenerateRoosPoint(ILog log, string inputFileFullName, FeatureClass featureClass, Dictionary<int, string[]> attributesDict,
                                              List<string> fieldNames, Geometry clippingGeometry)
        {
            GeneratePoint(log, inputFileFullName, featureClass, format: Format.Rooster, clippingGeometry: clippingGeometry, attributesDict: attributesDict,
                fieldNames: fieldNames);
        }

        /// <summary>
        /// Loads a Rooster polyline file and stores type in the TYPE field of every feature.
        /// fieldNames stays null here, so no attributes are looked up.
        /// </summary>
        public static void GenerateRoosPolyline(ILog log, string inputFileFullName, FeatureClass featureClass, string type, Geometry clippingGeometry)
        {
            GeneratePolyline(log, inputFileFullName, featureClass, Format.Rooster, clippingGeometry, type: type);
        }

        /// <summary>
        /// Waqua polylines use the sorted attribute path: the .asc file is read forward in step
        /// with the .gen file, so both must list the ids in the same order.
        /// </summary>
        public static void GenerateWaquaPolyline(ILog log, string inputFileFullName, FeatureClass featureClass, Geometry clippingGeometry,
                                                 string attributesFileFullname = null, List<string> fieldNames = null)
        {
            GeneratePolyline(log, inputFileFullName, featureClass, format: Format.Waqua, clippingGeometry: clippingGeometry,
                             attributesSorted: true, attributesFileFullname: attributesFileFullname, fieldNames: fieldNames);
        }

        /// <summary>
        /// Rooster polygons take attributes from the optional prebuilt dictionary. With
        /// attributesDict or fieldNames null, no attribute values are set.
        /// </summary>
        public static void GenerateRoosPolygon(ILog log, string inputFileFullName, FeatureClass featureClass, Geometry clippingGeometry, Dictionary<int, string[]> attributesDict = null, List<string> fieldNames = null)
        {
            GeneratePolygon(log, inputFileFullName, featureClass, format: Format.Rooster, clippingGeometry, attributesDict: attributesDict, fieldNames: fieldNames);
        }

        /// <summary>
        /// attributesSorted is passed, but without an attribute file or fieldNames the attribute
        /// block in GeneratePolygon is never entered, so only geometry and baswaqid are written.
        /// </summary>
        public static void GenerateWaquaPolygon(ILog log, string inputFileFullName, FeatureClass featureClass, Geometry clippingGeometry)
        {
            GeneratePolygon(log, inputFileFullName, featureClass, format: Format.Waqua, clippingGeometry, attributesSorted: true);
        }
        #endregion Generate

        /// <summary>
        /// The result has the shape that the attributesDict parameter of GenerateRoosPoint and
        /// GenerateRoosPolygon expects: the integer id mapped to the full split line.
        /// </summary>
        internal static Dictionary<int, string[]> ReadRoosAttributesInMemory(ILog log, string inputFileFullName)
        {
            return ReadAttributesInMemory(log, inputFileFullName, Format.Rooster);
        }

        /// <summary>
        /// Loads a whole attribute file into a dictionary keyed by the integer part of column 0.
        /// Each value keeps every column, the id included, so element 0 of each array is still the
        /// id text.
        /// </summary>
        private static Dictionary<int, string[]> ReadAttributesInMemory(ILog log, string inputFileFullName, Format format)
        {
            Dictionary<int, string[]> attributesDict = new Dictionary<int, string[]>();

            // The reader is opened before the try block, so a missing file throws straight from
            // the constructor and there is nothing to close.
            StreamReader attributesStreamReader = new StreamReader(inputFileFullName);
            string strRead;
            try
            {
                while ((strRead = attributesStreamReader.ReadLine()) != null)
                {
                    // Blank and whitespace-only lines are skipped, so they neither fail parsing
                    // nor create entries.
                    if (!strRead.Trim().Equals(string.Empty))
                    {
                        // The pattern splits on a comma only when an even number of single and
                        // double quotes follows it, which means the comma lies outside any quotes.
                        // "3,'a,b',4.5" gives "3", "'a,b'" and "4.5", with the quotes kept. A
                        // match taking over 500 ms throws RegexMatchTimeoutException.
                        string[] attributes = Regex.Split(strRead,
                            ",(?=(?:[^']*'[^']*')*(?![^']*'))(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))", RegexOptions.None,
                            TimeSpan.FromMilliseconds(500));

                        // Only the text before the first '.' is parsed, so "12.0" and "12.7" both
                        // give key 12, while "abc" or an empty first column aborts the load with a
                        // BaselineException.
                        if (Int32.TryParse((attributes[0].Trim().Split(new char[] { '.' }))[0], out int id))
                        {
                            // Dictionary.Add throws ArgumentException on a repeated id. The
                            // Generate readers rethrow it, because only OutOfMemoryException leads
                            // them to the DataSet fallback.
                            attributesDict.Add(id, attributes);
                        }
                        else
                        {
                            throw new BaselineException(string.Format(Messages.ErrorAscFileFormat, strRead, inputFileFullName));
                        }
                    }
                }
            }
            finally
            {
                attributesStreamReader.Close();
            }

            return attributesDict;
        }

        /// <summary>
        /// Parses the attribute file into a DataSet whose single table is keyed on column 0. The
        /// Generate readers use this path when the dictionary load fails with OutOfMemoryException.
        /// </summary>
        private static GenericParsing.GenericParserAdapter ReadAttributesInParserAdapter(ILog log, Format format, string attributesFileFullname, out DataSet attributesDataSet)
        {
            GenericParsing.GenericParserAdapter parser;
            using (parser = new GenericParserAdapter(attributesFileFullname))
            {
                parser.ColumnDelimiter = ',';
                parser.FirstRowHasHeader = false;
                parser.SkipStartingDataRows = 0;
                parser.MaxBufferSize = 4096;
                parser.MaxRows = 0;
                // Both quote characters are registered as text qualifiers, so commas inside quoted
                // values do not split fields, matching the regex used by the dictionary path.
                parser.TextQualifiers = new List<char>() {'"', '\''};
                parser.TextFieldType = GenericParsing.FieldTypes.FieldType.Delimited;

                attributesDataSet = parser.GetDataSet();
                // Making column 0 the primary key means its values have to be unique and non-null,
                // and it lets the lookup by id use the key.
                attributesDataSet.Tables[0].PrimaryKey = new DataColumn[] { attributesDataSet.Tables[0].Columns[0] };
            }

            // The using block has already disposed the parser when it is returned, so the data
            // reaches callers only through attributesDataSet. The callers still dispose the
            // returned reference in their finally blocks.
            return parser;
        }

        /// <summary>
        /// Reads forward in the attribute file looking for searchId, and looks at no more than two
        /// non-blank lines per call. It fits files sorted in the same id order as the geometry
        /// file: the matching row is normally the next one, and one unmatched row can be passed
        /// over.
        /// </summary>
        private static bool AscStreamReaderTryGetValue(ILog log, int searchId, out string[] attributes, Format format, StreamReader sr)
        {
            const int maxCount = 1;

            attributes = null;
            bool found = false;
            string strRead;
            int i = 0;
            // i counts non-blank lines, and maxCount 1 lets the loop run while i is 0 or 1. If the
            // rows are for ids 5 and 6 and searchId is 6, the first is passed over and the second
            // matches; if neither matches, both are gone for later calls.
            while (i <= maxCount)
            {
                strRead = sr.ReadLine();
                if (strRead == null)
                {
                    break;
                }

                // Blank lines do not count toward the two-line limit.
                if (!strRead.Trim().Equals(string.Empty))
                {
                    i++;

                    attributes = Regex.Split(strRead,
                        ",(?=(?:[^']*'[^']*')*(?![^']*'))(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))", RegexOptions.None,
                        TimeSpan.FromMilliseconds(500));

                    // A row whose first column cannot be parsed counts as one of the two lines
                    // looked at but never matches.
                    if (Int32.TryParse((attributes[0].Trim().Split(new char[] { '.' }))[0], out int id))
                    {
                        if (id.Equals(searchId))
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            // When the search fails, attributes may still hold the last line read. Callers use it
            // only on a true result, and the lines read are not returned to the reader.
            if (!found)
            {
                log.Info($"Attributes corresponding to id {searchId} not found in asc-file");
            }

            return found;
        }

        /// <summary>
        /// Looks up rows by comparing column 0 with the id as text, so "12" and "12.0" are
        /// different keys here. Values are copied starting from column 0, so the id stays in
        /// element 0, as in ReadAttributesInMemory. The array has one slot per column.
        /// </summary>
        private static bool AttributesDataSetTryGetValue(ILog log, DataSet attributesDataSet, int id, out string[] attributes, Format format)
        {
            // The array is allocated before the search, so it exists even when false is returned,
            // though then every element is null.
            attributes = new string[attributesDataSet.Tables[0].Columns.Count];
            // For id 12 the filter reads "<column 0 name>= '12'", with the value quoted as text.
            DataRow[] searchedRows = attributesDataSet.Tables[0].Select(attributesDataSet.Tables[0].Columns[0].ColumnName + "= '" + id.ToString() + "'");
            // With column 0 as primary key at most one row can match, so any other count means the
            // id is absent.
            if (searchedRows.Length == 1)
            {
                var rowFound = searchedRows[0];
                int iAttribute = 0;
                for (int iColumn = 0; iColumn < rowFound.Table.Columns.Count; iColumn++)
                {
                    attributes[iAttribute] = Convert.ToString(rowFound[iColumn]);
                    iAttribute++;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Writes one split attribute row into the row buffer, pairing element k with
        /// fieldNames[k], fieldTypes[k] and fieldIndexes[k]. Because element 0 is the id column,
        /// fieldNames has to name a field for it too. A null or empty array leaves the buffer
        /// unchanged.
        /// </summary>
        private static void ProcessAttributes(ILog log, RowBuffer featureBufferInsert, string[] attributes, Format format, List<string> fieldNames,
                                                List<FieldType> fieldTypes, List<int> fieldIndexes)
        {
            if (attributes == null || attributes.Length == 0)
                return;

            int i = 0;
            if ((int)format <= 2) // if Generic, Rooster or Waqua
            {
                // All three Format values are 0 to 2, so this count check runs for every defined
                // format. A row of four values with three field names throws before anything is
                // written.
                if (attributes.Length != fieldNames.Count)
                {
                    throw new BaselineException(string.Format(Messages.ErrorFieldnameNumber, fieldNames.Count, string.Empty, string.Join(",", attributes)));
                }
                i = 0;
            }

            int iFieldType = 0;
            // i and iFieldType move together, so the mapping is position for position from the
            // first column on.
            for (; i < attributes.Length; i++, iFieldType++)
            {
                // Trimming writes back into the caller's array, which on the dictionary path is
                // the array stored in attributesDict.
                attributes[i] = attributes[i].Trim();

                // Integer fields take only the text before the first '.', so "12.7" stores 12 (the
                // fraction is cut off, not rounded) and "-0.5" stores 0.
                string strIntValue = attributes[i].Split(new char[] { '.' })[0];

                // Field types other than the five listed, for example dates, leave their buffer
                // field as it was.
                switch (fieldTypes[iFieldType])
                {
                    case FieldType.SmallInteger:
                        featureBufferInsert[fieldIndexes[iFieldType]] =
                          Int16.Parse(strIntValue, ProcessingTerms.EnCultureInfo);break;
                    case FieldType.Integer:
                        featureBufferInsert[fieldIndexes[iFieldType]] =
                          Int32.Parse(strIntValue, ProcessingTerms.EnCultureInfo);break;
                    case FieldType.Single:
                        featureBufferInsert[fieldIndexes[iFieldType]] =
                      Single.Parse(attributes[i], ProcessingTerms.EnCultureInfo);break;
                    case FieldType.Double:
                        featureBufferInsert[fieldIndexes[iFieldType]] =
                      Double.Parse(attributes[i], ProcessingTerms.EnCultureInfo);break;
                    case FieldType.String:
                        // Quotes around a value are not stripped, so "'abc'" is stored with its
                        // single quotes.
                        featureBufferInsert[fieldIndexes[iFieldType]] = attributes[i].Trim();
                        break;
                }
            }
        }

        /// <summary>
        /// Inserts one table row per line of a comma-separated file, mapping column k to
        /// fieldNames[k]. Every line is taken as data: END markers and blank lines are not skipped,
        /// so a line with the wrong number of columns throws a BaselineException.
        /// </summary>
        private static void GenerateAttributesOnly(ILog log, string inputFileFullName, Table table,
                                                   List<string> fieldNames, Format format)
        {
            string strTableName = table.GetName();

            List<FieldType> fieldTypes = new List<FieldType>();
            List<int> fieldIndexes = new List<int>();
            for (int i = 0; i < fieldNames.Count; i++)
            {
                // An unknown field name stops the load before the insert cursor is created.
                int fieldIndex = table.GetFieldIndex(fieldNames[i], false);
                if (fieldIndex == -1)
                {
                    throw new BaselineException(string.Format(Messages.ErrorFieldNotExistInTable, fieldNames[i], strTableName));
                }
                var currentField = table.GetField(fieldNames[i]);
                if (currentField != null)
                {
                    fieldTypes.Add(currentField.FieldType);
                    fieldIndexes.Add(fieldIndex);
                }
            }

            InsertCursor inCur = table.CreateInsertCursor();
            try
            {
                RowBuffer featureBufferInsert = table.CreateRowBuffer();
                var iRowCount = 0;

                using (StreamReader sr = new StreamReader(inputFileFullName))
                {
                    string strRead;
                    long readCount = 0;

                    while ((strRead = sr.ReadLine()) != null)
                    {
                        // readCount is increased per line, but the check below resets it to 0 for
                        // every defined Format, so it then serves as the column index of the inner
                        // loop.
                        readCount++;

                        string strPattern = ",(?=(?:[^']*'[^']*')*(?![^']*'))(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))";
                        string[] attributes = Regex.Split(strRead, strPattern, RegexOptions.None, TimeSpan.FromMilliseconds(500));

                        if ((int)format <= 2) // if Generic, Rooster or Waqua
                        {
                            if (attributes.Length != fieldNames.Count)
                            {
                                throw new BaselineException(string.Format(Messages.ErrorFieldnameNumber, fieldNames.Count, inputFileFullName, strRead));
                            }
                            readCount = 0;
                        }

                        int iFieldType = 0;
                        for (; readCount < attributes.Length; readCount += 1, iFieldType++)
                        {
                            attributes[readCount] = attributes[readCount].Trim();

                            // As in ProcessAttributes, integer columns use only the text before
                            // the first '.', so "7.9" stores 7.
                            string strIntValue = attributes[readCount].Split(new char[] { '.' })[0];

                            switch (fieldTypes[iFieldType])
                            {
                                case FieldType.SmallInteger:
                                    featureBufferInsert[fieldIndexes[iFieldType]] = Int16.Parse(strIntValue, ProcessingTerms.EnCultureInfo);
                                    break;
                                case FieldType.Integer:
                                    featureBufferInsert[fieldIndexes[iFieldType]] = Int32.Parse(strIntValue, ProcessingTerms.EnCultureInfo);
                                    break;
                                case FieldType.Single:
                                    featureBufferInsert[fieldIndexes[iFieldType]] = Single.Parse(attributes[readCount], ProcessingTerms.EnCultureInfo);
                                    break;
                                case FieldType.Double:
                                    featureBufferInsert[fieldIndexes[iFieldType]] = Double.Parse(attributes[readCount], ProcessingTerms.EnCultureInfo);
                                    break;
                                case FieldType.String:
                                    featureBufferInsert[fieldIndexes[iFieldType]] = attributes[readCount].Trim();
                                    break;
                            }
                        }
                        // The same row buffer is reused for every line. Each Insert copies its
                        // current values into a new row.
                        inCur.Insert(featureBufferInsert);

                        iRowCount++;

                        // The flush runs once the counter passes 500, that is after every 501
                        // inserts, which keeps the pending rows bounded.
                        if (iRowCount > 500)
                        {
                            inCur.Flush();
                            iRowCount = 0;
                        }
                    }

                    sr.Close();

                    // A last flush writes the leftover rows, for example the final 120 rows of a
                    // 1122-line file.
                    if (iRowCount > 0)
                    {
                        inCur.Flush();
                    }
                }
                
            }
            catch (Exception e)
            {
                // The error is logged and rethrown, and the finally block still disposes the
                // insert cursor.
                log.Error(e);
                throw;
            }
            finally
            {
                if (inCur != null)
                {
                    inCur.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes one attribute row per feature that the clipping geometry contains, to
        /// fileName.asc or to the table name with .asc, with no suffix. The format decides whether
        /// an id column comes first. It returns the number of rows written.
        /// </summary>
        private static int UnGenerateAttributes(ILog log, FeatureClass inputFeatureClass, string outputPath,
                                     string fileName, IEnumerable<string> attributeNames, Format format, out string ascFileFullName, Geometry clippingGeometry)
        {
            RowCursor cursor = null;
            string ascFileName = null;

            int cnt = 0;
            try
            {
                StreamWriter swAttributes = null;
                if (string.IsNullOrEmpty(fileName))
                {
                    ascFileName = Path.Combine(outputPath, inputFeatureClass.GetName() + ".asc");
                }
                else
                {
                    ascFileName = Path.Combine(outputPath, fileName + ".asc");
                }
                swAttributes = new StreamWriter(ascFileName);

                cursor = inputFeatureClass.Search(null);
                while (cursor.MoveNext())
                {
                    var feature = cursor.Current as Feature;

                    if (feature != null)
                    {
                        if (clippingGeometry == null || GeometryEngine.Instance.Contains(clippingGeometry, feature.GetShape()))
                        {
                            if (attributeNames != null)
                            {
                                UnGenerateAttributes(log, feature.GetObjectID(), feature, swAttributes, attributeNames, format);
                            }
                            else
                            {
                                UnGenerateAttributes(log, feature.GetObjectID(), feature, swAttributes, format);
                            }
                            cnt++;
                        }
                    }
                }
                swAttributes.Close();
            }
            catch (Exception e)
            {
                // Errors go to LogLogic.Instance rather than the log argument and are swallowed,
                // so the count and path reached so far are still returned.
                LogLogic.Instance.Error(e);
            }
            ascFileFullName = ascFileName;
            return cnt;
        }

        /// <summary>
        /// Reads a point file and inserts one feature per coordinate line, setting the id field for
        /// Rooster or Waqua and, where a row is found, the attribute fields. The attribute source
        /// is chosen once before reading, field names are checked against the class first, and
        /// points outside the clipping geometry are not inserted.
        /// </summary>
        private static void GeneratePoint(ILog log, string inputFileFullName, FeatureClass featureClass, Geometry clippingGeometry,
                                          Format format = Format.General, bool attributesSorted = false, string attributesFileFullname = null, 
                                          List<string> fieldNames = null, Dictionary<int, string[]> attributesDict = null)
        {
            if (clippingGeometry != null)
            {
                log.Debug(@"Clipping geometry will be used");
            }
            List<FieldType> fieldTypes = new List<FieldType>();
            List<int> fieldIndexes = new List<int>();

            GenericParserAdapter parser = null;
            DataSet attributesDataSet = null;
            StreamReader attributesStreamReader = null;

            //4. obtain attributes
            if ((!string.IsNullOrEmpty(attributesFileFullname) && (fieldNames != null)) || ((attributesDict != null) && (fieldNames != null)))
            {
                string strTableName = featureClass.GetName();
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    int fieldIndex = featureClass.GetFieldIndex(fieldNames[i], false);
                    if (fieldIndex == -1)
                    {
                        throw new BaselineException(string.Format(Messages.ErrorFieldNotExistInTable, fieldNames[i], strTableName));
                    }

                    var currentField = featureClass.GetField(fieldNames[i]);
                    if (currentField != null)
                    {
                        fieldTypes.Add(currentField.FieldType);
                        fieldIndexes.Add(fieldIndex);
                    }
                }

                // The source is picked in this order: a sorted file read in step when
                // attributesSorted is set and no dictionary was passed, then a dictionary passed
                // in, then a dictionary loaded from the file, with the DataSet used only if that
                // load runs out of memory.
                if (attributesSorted && (attributesDict == null))
                {
                    attributesStreamReader = new StreamReader(attributesFileFullname);
                }
                else
                {
                    if (attributesDict == null)
                    {
                        try
                        {
                            // The dictionary holds the whole file. Any error other than
                            // OutOfMemoryException, such as a duplicate id or a malformed first
                            // column, is rethrown after logging.
                            attributesDict = ReadAttributesInMemory(log, attributesFileFullname, format);
                            log.Info($@"Attributes file {attributesFileFullname} read into memory ({attributesDict.Count} lines)");
                        }
                        catch (Exception e)
                        {
                            log.Error(e);
                            if (e is OutOfMemoryException)
                            {
                                log.Warn(@"Not enough memory to process attributes file " + attributesFileFullname + @" This will take more time to process.");
                                parser = ReadAttributesInParserAdapter(log, format, attributesFileFullname, out attributesDataSet);
                                log.Info(@"Attributes parsed successfully");
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }
            }

            try
            {
                // The input reader is closed only after the loop completes.
                StreamReader sr = new StreamReader(inputFileFullName);
                string strRead;
                int iLineCounter = 0;

                //5. Create features
                InsertCursor insertCursor = featureClass.CreateInsertCursor();
                try
                {
                    using (RowBuffer featureBufferInsert = featureClass.CreateRowBuffer())
                    {
                        int iRowCount = 0;
                        while ((strRead = sr.ReadLine()) != null)
                        {
                            iLineCounter++;

                            // The comparison is exact and case-sensitive, so only "END" is
                            // skipped; "end" or " END" would be parsed as a coordinate line.
                            if (string.Compare(strRead, "END", false) != 0)
                            {
                                // Attribute fields are cleared so a point without an attribute
                                // line does not keep the values of the previous point.
                                foreach (int attrFieldIndex in fieldIndexes)
                                {
                                    featureBufferInsert[attrFieldIndex] = null;
                                }

                                string strID = null;
                                string strX = null;
                                string strY = null;
                                // Waqua and Rooster lines are "id, x, y" with optional spaces
                                // after the commas, which TrimStart removes.
                                if (format <= Format.Rooster)
                                {
                                    string[] arrLine = strRead.Split(',');
                                    for (int i = 0; i < arrLine.Length; i++)
                                    {
                                        arrLine[i] = arrLine[i].TrimStart(' ');
                                    }
                                    strID = arrLine[0];
                                    strX = arrLine[1];
                                    strY = arrLine[2];

                                    if (format == Format.Rooster)
                                    {
                                        // Convert.ToInt32 on a string rejects decimals, so an id
                                        // of "12.0" throws FormatException here, unlike the
                                        // attribute keys, which drop the fraction.
                                        int id = Convert.ToInt32(strID);
                                        featureBufferInsert["ID"] = id;
                                    }
                                    else if (format == Format.Waqua)
                                    {
                                        int id = Convert.ToInt32(strID);
                                        featureBufferInsert["baswaqid"] = id;
                                    }
                                }
                                else if (format == Format.General)
                                {
                                    // General lines carry no id to use: strID stays null, so no id
                                    // field is set and no attributes are looked up for them.
                                    strX = strRead.Substring(10, 28).TrimStart(' ');
                                    strY = strRead.Substring(38, 28).TrimStart(' ');
                                }

                                // Both numbers are parsed in English culture, which accepts the
                                // exponent form written by UnGeneratePoint, so
                                // "1.55000500000000E+005" becomes 155000.5.
                                double X = double.Parse(strX, ProcessingTerms.EnCultureInfo);
                                double Y = double.Parse(strY, ProcessingTerms.EnCultureInfo);

                                var currentPosition = MapPointBuilder.CreateMapPoint(X, Y);
                                if (fieldNames != null && strID != null)
                                {
                                    string[] attributes;
                                    // Only one source is active at a time; the stream reader is
                                    // tried first, then the dictionary, then the DataSet.
                                    if (attributesStreamReader != null)
                                    {
                                        if (AscStreamReaderTryGetValue(log, Convert.ToInt32(strID), out attributes, format, attributesStreamReader))
                                        {
                                            ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                    }
                                    else
                                    {
                                        if (attributesDict != null)
                                        {
                                            if (attributesDict.TryGetValue(Convert.ToInt32(strID), out attributes))
                                            {
                                                ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                            }
                                        }
                                        else
                                        {
                                            if (attributesDataSet != null)
                                            {
                                                if (AttributesDataSetTryGetValue(log, attributesDataSet, Convert.ToInt32(strID), out attributes, format))
                                                {
                                                    ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Attributes are looked up before this clipping test. A point that
                                // is then left out has still advanced the sorted attribute reader,
                                // which keeps that reader in step with the geometry file.
                                if ((clippingGeometry == null) || (GeometryEngine.Instance.Contains(clippingGeometry, currentPosition)))
                                {
                                    // The shape field is looked up by name from the class
                                    // definition for each point and set to the new MapPoint.
                                    featureBufferInsert[featureClass.GetDefinition().GetShapeField()] = currentPosition;
                                    insertCursor.Insert(featureBufferInsert);

                                    iRowCount++;
                                }

                                // The batch check sits outside the clipping test, but the counter
                                // only grows on inserts, so flushes still come every 501 inserted
                                // rows.
                                if (iRowCount > 500)
                                {
                                    insertCursor.Flush();
                                    iRowCount = 0;
                                }
                            }
                        }
                        sr.Close();
                        if (iRowCount > 0)
                        {
                            insertCursor.Flush();
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                    throw;
                }
                finally
                {
                    if (insertCursor != null)
                    {
                        insertCursor.Dispose();
                    }
                }
            }
            finally
            {
                // The attribute reader and the parser are released even when inserting failed. The
                // input reader sr is not part of this finally block.
                if (attributesStreamReader != null)
                {
                    attributesStreamReader.Close();
                }
                if (parser != null)
                {
                    parser.Dispose();
                }
            }
        }

        /// <summary>
        /// Splits a string into tokens at runs of Unicode separator characters and returns null
        /// when it holds none. "  ab  c" gives "ab" and "c": itok moves to 0 at 'a' and to 1 at
        /// 'c'. Tabs count as control characters, not separators, so they stay inside tokens.
        /// </summary>
        private static List<string> ParseBasconString(string str)
        {
            List<string> tokens = null;

            // split into encoded strings
            bool fLastIsDelimiter = true;
            int itok = -1;
            for (int i = 0; i < str.Length; i++)
            {
                if (char.IsSeparator(str, i))
                {
                    fLastIsDelimiter = true;
                }
                else
                {
                    if (fLastIsDelimiter)
                    {
                        itok++;
                    }
                    fLastIsDelimiter = false;
                }

                if (!fLastIsDelimiter)
                {
                    if (tokens == null)
                    {
                        tokens = new List<string> {""};
                    }
                    else if (tokens.Count <= itok)
                    {
                        tokens.Add("");
                    }
                    tokens[itok] = tokens[itok] + str[i];
                }
            }
            return tokens;
        }

        /// <summary>
        /// Reads a polyline file made of blocks (header id, coordinate lines, END) and inserts one
        /// multipart feature per run of consecutive blocks with the same id. A feature is written
        /// only when a header with a different id, or the final END in header position, shows that
        /// its parts are complete.
        /// </summary>
        private static void GeneratePolyline(ILog log, string inputFileFullName, FeatureClass featureClass, Format format, Geometry clippingGeometry,
                                             bool attributesSorted = false, string type = null, string attributesFileFullname = null,
                                             List<string> fieldNames = null)
        {
            if (clippingGeometry != null)
            {
                log.Debug(@"Clipping geometry will be used");
            }

            List<FieldType> fieldTypes = new List<FieldType>();
            List<int> fieldIndexes = new List<int>();

            Dictionary<int, string[]> attributesDict = null;
            GenericParserAdapter parser = null;
            DataSet attributesDataset = null;
            StreamReader attributesStreamReader = null;

            // Attributes are prepared only when both an attribute file and field names are given;
            // a dictionary cannot be passed to this method.
            if (!string.IsNullOrEmpty(attributesFileFullname) && (fieldNames != null))
            {
                string strTableName = featureClass.GetName();
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    var currentField = featureClass.GetField(fieldNames[i]);
                    int fieldIndex = featureClass.GetFieldIndex(fieldNames[i], false);
                    if (currentField == null || fieldIndex == -1)
                    {
                        throw new BaselineException(string.Format(Messages.ErrorFieldNotExistInTable, fieldNames[i], strTableName));
                    }

                    fieldTypes.Add(currentField.FieldType);
                    fieldIndexes.Add(fieldIndex);
                }

                // With attributesSorted the .asc file is read forward alongside the .gen file
                // instead of being loaded into memory.
                if (attributesSorted)
                {
                    attributesStreamReader = new StreamReader(attributesFileFullname);
                }
                else
                {
                    try
                    {
                        attributesDict = ReadAttributesInMemory(log, attributesFileFullname, format);
                        log.Info($@"Attributes file {attributesFileFullname} read into memory ({attributesDict.Count} lines)");
                    }
                    catch (Exception e)
                    {
                        if (e is OutOfMemoryException)
                        {
                            log.Warn(@"Not enough memory to process attributes file " + attributesFileFullname + @" This will take more time to process.");
                            parser = ReadAttributesInParserAdapter(log, format, attributesFileFullname, out attributesDataset);
                            log.Info(@"Attributes parsed successfully");
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }

            try
            {
                string strRead;
                var sr = new StreamReader(inputFileFullName);
                int iLineCounter = 0;
                // An empty strIDLast means no feature is pending, which is how the first header
                // and a file holding only END are recognised.
                string strIDLast = "";
                string strID = "";

                var insertCursor = featureClass.CreateInsertCursor();
                try
                {
                    using (RowBuffer featureBufferInsert = featureClass.CreateRowBuffer())
                    {
                        int iRowCount = 0;

                        // polylines collects the finished parts of the pending feature, and
                        // coordinates collects the points of the part being read.
                        var polylines = new List<Polyline>();
                        var coordinates = new List<Coordinate2D>();

                        while ((strRead = sr.ReadLine()) != null)
                        {
                            iLineCounter++;

                            // iLineCounter is 1 only on the first line after an END or at the
                            // start of the file, so this branch handles header lines and the
                            // closing END.
                            if (iLineCounter == 1)
                            {
                                // The shape is built from the parts gathered so far, before any
                                // Clear, so it is the complete geometry of the pending id
                                // strIDLast and not of the header being read.
                                Polyline currentLine = PolylineBuilder.CreatePolyline(polylines, featureClass.GetDefinition().GetSpatialReference());

                                // start new
                                if (string.Compare(strRead, "END", false) == 0)
                                {
                                    // An END with nothing pending ends reading without inserting
                                    // anything.
                                    if (strIDLast == "")
                                        break;
                                    else
                                    {
                                        // Rooster stores the id in WAARDE and the caller's type in
                                        // TYPE, Waqua stores it in baswaqid, and General sets no
                                        // id field.
                                        if (format == Format.Rooster)
                                        {
                                            int id = Convert.ToInt32(strIDLast);
                                            featureBufferInsert["WAARDE"] = id;
                                            featureBufferInsert["TYPE"] = type;
                                        }
                                        else if (format == Format.Waqua)
                                        {
                                            int id = Convert.ToInt32(strIDLast);
                                            featureBufferInsert["baswaqid"] = id;
                                        }
                                    }

                                    if (fieldNames != null)
                                    {
                                        string[] attributes;
                                        if (attributesStreamReader != null)
                                        {
                                            if (AscStreamReaderTryGetValue(log, Convert.ToInt32(strIDLast), out attributes, format, attributesStreamReader))
                                            {
                                                ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                            }
                                        }
                                        else
                                        {
                                            if (attributesDict != null)
                                            {
                                                if (attributesDict.TryGetValue(Convert.ToInt32(strIDLast), out attributes))
                                                {
                                                    ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                            else
                                            {
                                                if (attributesDataset != null)
                                                {
                                                    if (AttributesDataSetTryGetValue(log, attributesDataset, Convert.ToInt32(strIDLast), out attributes, format))
                                                    {
                                                        ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The last feature is kept if it touches or crosses the
                                    // clipping geometry, the same test as for the features before
                                    // it.
                                    if (clippingGeometry == null || !(GeometryEngine.Instance.Disjoint(clippingGeometry, currentLine)))
                                    {
                                        featureBufferInsert[featureClass.GetDefinition().GetShapeField()] = currentLine;
                                        insertCursor.Insert(featureBufferInsert);
                                        iRowCount++;
                                    }
                                    if (iRowCount > 500)
                                    {
                                        insertCursor.Flush();
                                        iRowCount = 0;
                                    }

                                    // The END in header position ends reading, so any lines after
                                    // it are ignored.
                                    break;
                                }
                                else if (format <= Format.Rooster)
                                {
                                    // Only the first comma-separated value of a Rooster or Waqua
                                    // header is used as the id.
                                    string[] strLine = strRead.Split(new char[] { ',' });
                                    for (int i = 0; i < strLine.Length; i++)
                                    {
                                        strLine[i] = strLine[i].TrimStart(new char[] { ' ' });
                                    }
                                    strID = strLine[0].TrimStart(new char[] { ' ' });
                                }
                                else if (format == Format.General)
                                {
                                    // General headers hold the id right-aligned in the first ten
                                    // characters, as written by UnGeneratePolyline.
                                    strID = strRead.Substring(0, 10).TrimStart(new char[] { ' ' });
                                }

                                // new id. write
                                if (string.Compare(strID, strIDLast, false) != 0)
                                {
                                    // A changed id flushes the pending feature. Ids are compared
                                    // as text, so "7" and "07" count as different features.
                                    if (strIDLast != "")
                                    {
                                        if (format == Format.Rooster)
                                        {
                                            int id = Convert.ToInt32(strIDLast);
                                            featureBufferInsert["WAARDE"] = id;
                                            featureBufferInsert["TYPE"] = type;
                                        }
                                        else if (format == Format.Waqua)
                                        {
                                            int id = Convert.ToInt32(strIDLast);
                                            featureBufferInsert["baswaqid"] = id;
                                        }

                                        if (fieldNames != null)
                                        {
                                            string[] attributes;
                                            if (attributesStreamReader != null)
                                            {
                                                if (AscStreamReaderTryGetValue(log, Convert.ToInt32(strIDLast), out attributes, format, attributesStreamReader))
                                                {
                                                    ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                            else
                                            {
                                                if (attributesDict != null)
                                                {
                                                    if (attributesDict.TryGetValue(Convert.ToInt32(strIDLast), out attributes))
                                                    {
                                                        ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                    }
                                                }
                                                else
                                                {
                                                    if (attributesDataset != null)
                                                    {
                                                        if (AttributesDataSetTryGetValue(log, attributesDataset, Convert.ToInt32(strIDLast), out attributes, format))
                                                        {
                                                            ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (clippingGeometry == null || !(GeometryEngine.Instance.Disjoint(clippingGeometry, currentLine)))
                                        {
                                            featureBufferInsert[featureClass.GetDefinition().GetShapeField()] = currentLine;
                                            insertCursor.Insert(featureBufferInsert);
                                            iRowCount++;
                                        }
                                        if (iRowCount > 500)
                                        {
                                            insertCursor.Flush();
                                            iRowCount = 0;
                                        }
                                    }

                                    // Parts are cleared only when the id changes, so blocks "1",
                                    // "1", "2" give feature 1 with two parts when header "2" is
                                    // read, and feature 2 is written at the final END.
                                    polylines.Clear();
                                }
                                // Points are always reset at a header, so each block starts a
                                // fresh part.
                                coordinates.Clear();
                            }
                            else if (string.Compare(strRead, "END", false) == 0)
                            {
                                // The END of a block turns its points into one polyline part,
                                // built in the class's spatial reference.
                                polylines.Add(PolylineBuilder.CreatePolyline(coordinates, featureClass.GetDefinition().GetSpatialReference()));
                                coordinates.Clear();

                                // The id becomes pending only once its block is complete, and the
                                // header test compares against it.
                                strIDLast = strID;
                                iLineCounter = 0; // line read successfully
                            }
                            else
                            {
                                string strX = null;
                                string strY = null;
                                // Waqua and Rooster coordinate lines are "x, y"; General lines use
                                // two 28-character columns.
                                if (format <= Format.Rooster) // if Rooster or Waqua
                                {
                                    string[] arrLine = strRead.Split(',');
                                    for (int i = 0; i < arrLine.Length; i++)
                                    {
                                        arrLine[i] = arrLine[i].TrimStart(' ');
                                    }
                                    strX = arrLine[0];
                                    strY = arrLine[1];
                                }
                                else if (format == Format.General)
                                {
                                    strX = strRead.Substring(0, 28).TrimStart(' ');
                                    strY = strRead.Substring(28, 28).TrimStart(' ');
                                }

                                // The "0" fallback covers an unset string; every defined Format
                                // sets both values.
                                var x = double.Parse(strX ?? "0", ProcessingTerms.EnCultureInfo);
                                var y = double.Parse(strY ?? "0", ProcessingTerms.EnCultureInfo);

                                // Add values to arrays
                                coordinates.Add(new Coordinate2D(x, y));
                            }
                        }
                        // After the loop, whether it ended by break or at end of file, the
                        // remaining batch is flushed.
                        sr.Close();
                        if (iRowCount > 0)
                        {
                            insertCursor.Flush();
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                    throw;
                }
                finally
                {
                    if (insertCursor != null)
                        insertCursor.Dispose();
                }
            }
            finally
            {
                if (attributesStreamReader != null)
                    attributesStreamReader.Close();
                if (parser != null)
                    parser.Dispose();
            }
        }

        /// <summary>
        /// Reads a polygon file in which blocks with the same id form the rings of one feature and
        /// blocks headed -99999 add holes to the pending feature. It otherwise follows the polyline
        /// reader, plus Waqua-specific header and ring-order handling and simplification of Rooster
        /// shapes.
        /// </summary>
        private static void GeneratePolygon(ILog log, string inputFileFullName, FeatureClass featureClass, Format format, Geometry clippingGeometry,
                                            bool attributesSorted = false, string attributesFileFullname = null, List<string> fieldNames = null,
                                            Dictionary<int, string[]> attributesDict = null)
        {
            if (clippingGeometry != null)
            {
                log.Debug(@"Clipping geometry will be used");
            }

            List<FieldType> fieldTypes = new List<FieldType>();
            List<int> fieldIndexes = new List<int>();

            GenericParserAdapter parser = null;
            DataSet attributesDataset = null;
            StreamReader attributesStreamReader = null;

            // Attributes are prepared when field names come with either an attribute file or a
            // prebuilt dictionary; a dictionary passed in is used as given.
            if ((!string.IsNullOrEmpty(attributesFileFullname) && (fieldNames != null)) || ((attributesDict != null) && (fieldNames != null)))
            {
                string strTableName = featureClass.GetName();
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    var currentField = featureClass.GetField(fieldNames[i]);
                    int fieldIndex = featureClass.GetFieldIndex(fieldNames[i], false);
                    if (currentField == null || fieldIndex == -1)
                    {
                        throw new BaselineException(string.Format(Messages.ErrorFieldNotExistInTable, fieldNames[i], strTableName));
                    }
                    fieldTypes.Add(currentField.FieldType);
                    fieldIndexes.Add(fieldIndex);
                }
                
                if (attributesSorted && (attributesDict == null))
                {
                    attributesStreamReader = new StreamReader(attributesFileFullname);
                }
                else
                {
                    if (attributesDict == null)
                    {
                        try
                        {
                            attributesDict = ReadAttributesInMemory(log, attributesFileFullname, format);
                            log.Info($@"Attributes file {attributesFileFullname} read into memory ({attributesDict.Count} lines)");
                        }
                        catch (Exception e)
                        {
                            // On an OutOfMemoryException the attributes are read into a DataSet, as
                            // the point and polyline readers do.
                            if (e is OutOfMemoryException)
                            {
                                log.Warn(@"Not enough memory to process attributes file " + attributesFileFullname + @" This will take more time to process.");
                                parser = ReadAttributesInParserAdapter(log, format, attributesFileFullname, out attributesDataset);
                                log.Info(@"Attributes parsed successfully");
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }
            }

            try
            {
                StreamReader sr = new StreamReader(inputFileFullName);
                string strRead;
                int iLineCounter = 0;
                string strIDLast = "";
                string strID = "";

                InsertCursor insertCursor = featureClass.CreateInsertCursor();
                try
                {
                    int iRowCount = 0;
                    using (RowBuffer featureBufferInsert = featureClass.CreateRowBuffer())
                    {
                        // Despite its name, this list holds the polygon rings, outer rings and
                        // holes alike, of the pending feature.
                        var polylines = new List<Polygon>();
                        var coordinates = new List<Coordinate2D>();

                        while ((strRead = sr.ReadLine()) != null)
                        {
                            iLineCounter++;

                            if (iLineCounter == 1)
                            {
                                // As in GeneratePolyline, the shape is built from the rings
                                // gathered so far, before any Clear, so it is the geometry of
                                // strIDLast.
                                Polygon currentLine = PolygonBuilder.CreatePolygon(polylines, featureClass.GetDefinition().GetSpatialReference());

                                // start new
                                if (string.Compare(strRead, "END", false) == 0)
                                {
                                    if (strIDLast == "")
                                        break;
                                    else
                                    {
                                        if (format == Format.Rooster)
                                        {
                                            int id = Convert.ToInt32(strIDLast);
                                            featureBufferInsert["ID"] = id;
                                            // Rooster shapes are simplified with SimplifyAsFeature
                                            // before insert; Waqua and General shapes are inserted
                                            // as built.
                                            currentLine = (Polygon)GeometryEngine.Instance.SimplifyAsFeature(currentLine, false);
                                        }
                                        else if (format == Format.Waqua)
                                        {
                                            int id = Convert.ToInt32(strIDLast);
                                            featureBufferInsert["baswaqid"] = id;
                                        }
                                    }

                                    if (fieldNames != null)
                                    {
                                        string[] attributes;
                                        if (attributesStreamReader != null)
                                        {
                                            if (AscStreamReaderTryGetValue(log, Convert.ToInt32(strIDLast), out attributes, format, attributesStreamReader))
                                            {
                                                ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                            }
                                        }
                                        else
                                        {
                                            if (attributesDict != null)
                                            {
                                                if (attributesDict.TryGetValue(Convert.ToInt32(strIDLast), out attributes))
                                                {
                                                    ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                            else if (attributesDataset != null)
                                            {
                                                if (AttributesDataSetTryGetValue(log, attributesDataset, Convert.ToInt32(strIDLast), out attributes, format))
                                                {
                                                    ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                        }
                                    }

                                    if (clippingGeometry == null || !(GeometryEngine.Instance.Disjoint(clippingGeometry, currentLine)))
                                    {
                                        featureBufferInsert[featureClass.GetDefinition().GetShapeField()] = currentLine;
                                        insertCursor.Insert(featureBufferInsert);
                                        iRowCount++;
                                    }
                                    if (iRowCount > 500)
                                    {
                                        insertCursor.Flush();
                                        iRowCount = 0;
                                    }

                                    break;
                                }

                                // Headers are parsed per format: Waqua and Rooster take the first
                                // comma-separated value, and General takes the first ten
                                // characters.
                                switch (format)
                                {
                                    case Format.Waqua:
                                        {
                                            // have to remove addition AUTO (!!!!!0) to find correct id number
                                            int strStart = strRead.IndexOf("AUTO");
                                            if (strStart != -1)
                                            {
                                                // Remove(strStart) cuts the line from "AUTO" to its
                                                // end before the id is split off.
                                                strRead = strRead.Remove(strStart);
                                            }

                                            strID = strRead.Split(',')[0].Trim();
                                            break;
                                        }
                                    case Format.Rooster:
                                        {
                                            strID = strRead.Split(',')[0].Trim();
                                            break;
                                        }
                                    case Format.General:
                                        {
                                            strID = strRead.Substring(0, 10).TrimStart(' ');
                                            break;
                                        }
                                }

                                // new id. write
                                if ((string.Compare(strID, "-99999", false) != 0) && (string.Compare(strID, strIDLast, false) != 0))
                                {
                                    // Reached only for a header that is neither -99999 nor the
                                    // pending id. Given blocks "5", "-99999", "6", the hole stays
                                    // with feature 5, which is written when "6" is read.
                                    if (strIDLast != "")
                                    {
                                        if (format == Format.Rooster)
                                        {
                                            int id = Convert.ToInt32(strIDLast);
                                            featureBufferInsert["ID"] = id;
                                            currentLine = (Polygon)GeometryEngine.Instance.SimplifyAsFeature(currentLine, false);
                                        }
                                        else if (format == Format.Waqua)
                                        {
                                            int id = Convert.ToInt32(strIDLast);
                                            featureBufferInsert["baswaqid"] = id;
                                        }

                                        if (fieldNames != null)
                                        {
                                            string[] attributes;
                                            if (attributesStreamReader != null)
                                            {
                                                if (AscStreamReaderTryGetValue(log, Convert.ToInt32(strIDLast), out attributes, format, attributesStreamReader))
                                                {
                                                    ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                            else
                                            {
                                                if (attributesDict != null)
                                                {
                                                    if (attributesDict.TryGetValue(Convert.ToInt32(strIDLast), out attributes))
                                                    {
                                                        ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                    }
                                                }
                                                else if (attributesDataset != null)
                                                {
                                                    if (AttributesDataSetTryGetValue(log, attributesDataset, Convert.ToInt32(strIDLast), out attributes, format))
                                                    {
                                                        ProcessAttributes(log, featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                    }
                                                }
                                            }
                                        }

                                        if (clippingGeometry == null || !(GeometryEngine.Instance.Disjoint(clippingGeometry, currentLine)))
                                        {
                                            featureBufferInsert[featureClass.GetDefinition().GetShapeField()] = currentLine;
                                            insertCursor.Insert(featureBufferInsert);
                                            iRowCount++;
                                        }
                                        if (iRowCount > 500)
                                        {
                                            insertCursor.Flush();
                                            iRowCount = 0;
                                        }
                                    }
                                    // Rings are cleared only on a real change of id, so the holes
                                    // and extra outer rings read so far stay with the pending
                                    // feature.
                                    polylines.Clear();
                                }
                                coordinates.Clear();
                            }
                            else if (string.Compare(strRead, "END", false) == 0)
                            {
                                // For Waqua the outer ring's points are reversed before the
                                // polygon is built, while holes, headed -99999, keep the file's
                                // point order.
                                if ((format == Format.Waqua) && (string.Compare(strID, "-99999", false) != 0))
                                {
                                    coordinates.Reverse();
                                }

                                // Each block becomes its own polygon here, and these are combined
                                // into one shape when the feature is written.
                                var polygon = PolygonBuilder.CreatePolygon(coordinates, featureClass.GetDefinition().GetSpatialReference());
                                polylines.Add(polygon);

                                // A hole's END leaves the pending id unchanged, so the next header
                                // is compared against the last real id.
                                if (string.Compare(strID, "-99999", false) != 0)
                                {
                                    strIDLast = strID;
                                }
                                iLineCounter = 0; // line read successfully
                            }
                            else
                            {
                                string strX = null;
                                string strY = null;
                                if (format <= Format.Rooster) // if Rooster or Waqua
                                {
                                    string[] attributes = strRead.Split(',');
                                    for (int i = 0; i < attributes.Length; i++)
                                    {
                                        attributes[i] = attributes[i].TrimStart(' ');
                                    }
                                    strX = attributes[0];
                                    strY = attributes[1];
                                }
                                else if (format == Format.General)
                                {
                                    strX = strRead.Substring(0, 28).TrimStart(' ');
                                    strY = strRead.Substring(28, 28).TrimStart(' ');
                                }

                                double x = double.Parse(strX ?? "0", ProcessingTerms.EnCultureInfo);
                                double y = double.Parse(strY ?? "0", ProcessingTerms.EnCultureInfo);

                                // Add values to arrays
                                coordinates.Add(new Coordinate2D(x, y));
                            }
                        }
                        sr.Close();
                        if (iRowCount > 0)
                        {
                            insertCursor.Flush();
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                    throw;
                }
                finally
                {
                    if (insertCursor != null)
                        insertCursor.Dispose();
                }
            }
            finally
            {
                if (attributesStreamReader != null)
                    attributesStreamReader.Close();
                if (parser != null)
                    parser.Dispose();
            }
        }

        /// <summary>
        /// Writes one row holding every non-shape field in General form, with the id first.
        /// </summary>
        private static void UnGenerateAttributes(ILog log, long id, Feature feature, StreamWriter swAttributes)
        {
            UnGenerateAttributes(log, id, feature, swAttributes, Format.General);
        }
        
        /// <summary>
        /// Writes one attribute row with all of the feature's fields in field order, preceded by id
        /// and a comma only in General format. For fields OBJECTID 7, NAME "dam" and DEPTH 2.456
        /// with id 7, the General row is "7,7,'dam',2.46".
        /// </summary>
        private static void UnGenerateAttributes(ILog log, long id, Feature feature, StreamWriter swAttributes, Format format)
        {
            if (format == Format.General)
            {
                swAttributes.Write($@"{id},");
            }

            bool firstValue = true;
            for (int iCol = 0; iCol < feature.GetFields().Count; iCol++)
            {
                var field = feature.GetFields()[iCol];
                // Any field whose name starts with "shape", ignoring case, is left out, which
                // covers Shape, Shape_Length and SHAPE_Area.
                if (field.Name.StartsWith("shape", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string strValue;
                switch (field.FieldType)
                {
                    case FieldType.Raster:
                        continue;
                    case FieldType.Geometry:
                        continue;
                    case FieldType.Single:
                    case FieldType.Double:
                        // Single and double fields are written with exactly two decimals in
                        // English culture, so 3.14159 becomes "3.14".
                        strValue = Convert.ToDouble(feature.GetOriginalValue(iCol)).ToString("0.00",
                                  ProcessingTerms.EnCultureInfo);
                        break;
                    case FieldType.String:
                        // Strings are wrapped in single quotes, which lets the split regex in the
                        // readers keep commas inside them.
                        strValue = $@"'{feature.GetOriginalValue(iCol)}'";
                        break;
                    default:
                        strValue = $@"{feature.GetOriginalValue(iCol)}";
                        break;
                }

                if (!firstValue)
                {
                    swAttributes.Write(@",");
                }
                swAttributes.Write(strValue);
                firstValue = false;
            }
            // Writing NewLine ends the row even when no field value was written.
            swAttributes.Write(swAttributes.NewLine);
        }

        /// <summary>
        /// Writes the named fields in General form, with the id first.
        /// </summary>
        private static void UnGenerateAttributes(ILog log, long id, Feature feature, StreamWriter swAttributes, IEnumerable<string> attributeNames)
        {
            UnGenerateAttributes(log, id, feature, swAttributes, attributeNames, Format.General);
        }

        /// <summary>
        /// Writes one row with the named fields in the order given, preceded by id and a comma only
        /// in General format. Names not found on the feature are skipped without a placeholder.
        /// With id 3 and names NAME and DEPTH holding "dam" and 1.5, the General row is
        /// "3,'dam',1.500000".
        /// </summary>
        private static void UnGenerateAttributes(ILog log, long id, Feature feature, StreamWriter swAttributes, IEnumerable<string> attributeNames, Format format)
        {
            StringBuilder sb = new StringBuilder();

            if (format == Format.General)
            {
                sb.AppendFormat("{0},", id);
            }

            foreach (var attribute in attributeNames)
            {
                string strValue;
                var field = feature.GetField(attribute);
                // The index comes from the feature's table by name and is used for every value
                // read below.
                int fieldIndex = feature.GetTable().GetFieldIndex(attribute, false);
                if (field != null)
                {
                    // The route id field is written as its raw value, unquoted even when it holds
                    // text, so it reads back as a plain id column.
                    if (string.Compare(field.Name, DataProtocol.RouteFeatClsProps.RouteIdFieldName, false) == 0)
                    {
                        strValue = $@"{feature[fieldIndex]}";
                    }
                    else
                    {
                        switch (field.FieldType)
                        {
                            case FieldType.Raster:
                                continue;
                            case FieldType.Geometry:
                                continue;
                            case FieldType.Single:
                            case FieldType.Double:
                                object fieldValue = feature.GetOriginalValue(fieldIndex);
                                // A missing double is written as "0.000000", so the column count
                                // stays the same for every row.
                                if ((fieldValue == null) || (fieldValue == DBNull.Value))
                                {
                                    strValue = $@"0.000000";
                                }
                                else
                                {
                                    // Doubles get six decimals here against two in the all-fields
                                    // overload, so 2.456 becomes "2.456000".
                                    strValue = Convert.ToDouble(fieldValue).ToString("0.000000",
                                              ProcessingTerms.EnCultureInfo);
                                }
                                break;
                            case FieldType.String:
                                strValue = $@"'{feature[fieldIndex]}'";
                                break;
                            default:
                                strValue = $@"{feature[fieldIndex]}";
                                break;
                        }
                    }
                    sb.AppendFormat("{0},", strValue);
                }
            }
            // Removing the trailing comma needs at least one value in the builder, because Remove
            // on an empty builder throws ArgumentOutOfRangeException; in General format the id
            // prefix always provides one.
            sb.Remove(sb.Length - 1, 1); // remove last ,
            swAttributes.WriteLine(sb.ToString());
        }
    }
}
