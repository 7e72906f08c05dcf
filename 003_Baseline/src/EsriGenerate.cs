/*
 * Converts between ArcGIS feature classes and plain-text exchange files, in both directions. The
 * UnGenerate* methods walk a feature cursor and write a geometry file (.gen with suffix _p, _l or
 * _v) of fixed-width id and coordinate lines closed by END markers. They can also write a
 * comma-separated attribute file (.asc) with one line per feature or part, and they return the
 * number of exported features. The Generate* methods read such files back as a small line-driven
 * state machine, rebuild points, paths or rings, and look up attributes by id in a dictionary, a
 * streamed sorted file or a DataSet fallback. Features go in through an insert cursor that is
 * flushed after every 501 inserts. The Format value chooses the line layout and the fixed id
 * fields that get filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Data;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GenericParsing;
using GenericParsing.FieldTypes;

namespace Baseline
{
    /// <summary>
    /// All members are static and the class holds no state. Each call fetches the BaselineSystem
    /// singleton for logging and for EnCultureInfo. That same provider formats numbers when writing
    /// and parses them when reading, so values written here parse back the same way.
    /// </summary>
    public class EsriGenerate
    {
        #region Public Members

        /// <summary>
        /// General is the fixed-width layout the UnGenerate* writers produce: a 10-character id
        /// column and 28-character coordinate columns. Waqua and Rooster lines are comma-separated
        /// and also fill the id fields baswaqid, ID or WAARDE. In the attribute writers only
        /// General puts a leading id column on each line.
        /// </summary>
        public enum Format { Waqua, Rooster, General };

        /// <summary>
        /// Generate point oriented Delft attribute file
        /// </summary>
        /// <param name="featureCursor"></param>
        /// <param name="inputFeatureClassAliasName"></param>
        /// <param name="idFieldName">ID field to combine with geographic data</param>
        /// <param name="outputPath">Path to save exported files</param>
        /// <param name="fileName">File name base for export</param>
        /// <param name="includeAttributes">Flag indicating whether to attempt to import attributes or only geography</param>
        /// <param name="attributeNames">List of attribute names to include in the file</param>
        /// <param name="unGenFileFullName"></param>
        /// <param name="ascFileFullName"></param>
        /// <param name="clippingGeometry"></param>
        /// <returns></returns>
        public static int UnGeneratePoint(IFeatureCursor featureCursor, string inputFeatureClassAliasName, string idFieldName,
            string outputPath, string fileName, bool includeAttributes, List<string> attributeNames, out string unGenFileFullName, out string ascFileFullName, IGeometry clippingGeometry = null)
        {
            // Log service
            BaselineSystem Baseline = BaselineSystem.GetInstance();
            // Points use Contains for clipping, so only points inside the clipping geometry are
            // written and counted. A null clipping geometry exports every feature the cursor
            // returns.
            if (clippingGeometry != null)
            {
                Baseline.Log.Debug(EnumLogType.BaseLine, "UnGeneratePoint. Clipping geometry will be used");
            }

            string unGenFileName;
            // Stays null unless includeAttributes is true, and is handed back through
            // ascFileFullName, so callers must test it before opening the attribute file.
            string ascFileName = null;
            StreamWriter swGen = null;
            StreamWriter swAttributes = null;
            // Counts written points only. Features rejected by clipping are read but not counted,
            // and this count is the return value.
            int nrFeatures = 0;

            try
            {
                // Initialize export file
                if (String.IsNullOrEmpty(fileName))
                {
                    // Without a fileName the feature class alias names the file. For example alias
                    // "Gauges" with outputPath "out" gives "out\Gauges_p.gen" and, with
                    // attributes, "out\Gauges_p.asc". The _p suffix keeps point exports apart from
                    // the _l and _v files of the polyline and polygon exports.
                    unGenFileName = Path.Combine(outputPath, inputFeatureClassAliasName + "_p" + ".gen");
                }
                else
                    unGenFileName = Path.Combine(outputPath, fileName + "_p" + ".gen");

                // StreamWriter creates or overwrites the file. Because it is opened before the
                // cursor is read, an empty cursor still leaves a .gen file that holds only the
                // closing END.
                swGen = new StreamWriter(unGenFileName);

                if (includeAttributes)
                {
                    if (String.IsNullOrEmpty(fileName))
                    {
                        ascFileName = Path.Combine(outputPath, inputFeatureClassAliasName + "_p" + ".asc");
                    }
                    else
                        ascFileName = Path.Combine(outputPath, fileName + "_p" + ".asc");

                    // Opened only when includeAttributes is true; the finally block closes it
                    // under the same condition.
                    swAttributes = new StreamWriter(ascFileName);
                }

                // The cursor comes from the caller and is walked once. It is released with
                // FinalReleaseComObject in the finally block, so the caller cannot use that cursor
                // after this call.
                IFeature feature = featureCursor.NextFeature();
                while (feature != null)
                {
                    if (clippingGeometry == null || ((IRelationalOperator)clippingGeometry).Contains(feature.Shape))
                    {
                        int id;
                        // Without idFieldName the ObjectID is the id. Otherwise the named field's
                        // value is converted with Convert.ToInt32, so the field must be in the
                        // cursor and hold whole numbers within Int32 range.
                        if (String.IsNullOrEmpty(idFieldName))
                        {
                            id = feature.OID;
                        }
                        else
                        {
                            id = Convert.ToInt32(feature.get_Value(featureCursor.FindField(idFieldName)));
                        }

                        // Writes one attribute line per exported point, keyed by the same id as
                        // its .gen line, so a reader can join the two files by id. The line is
                        // written before the geometry checks below.
                        if (includeAttributes)
                        {
                            if (attributeNames != null)
                            {
                                UnGenerateAttributes(id, feature, swAttributes, attributeNames);
                            }
                            else
                            {
                                UnGenerateAttributes(id, feature, swAttributes);
                            }
                        }

                        // A null shape, or one that is not an IPoint, makes point null and stops
                        // the export with an exception. The finally block still closes the writers
                        // and releases the cursor.
                        IPoint point = feature.Shape as IPoint;
                        if (point == null)
                        {
                            throw new BaselineException(
                                String.Format("Unexpected error, feature with id {0} from '{1}' has an empty shape",
                                id, inputFeatureClassAliasName));
                        }
                        // An empty point always throws. If the cursor has the route error field
                        // and its text is not "no error" (compared case-insensitively), the
                        // localized message includes that error text. Otherwise, or when the field
                        // is absent, a generic empty-geometry message is thrown.
                        if (point.IsEmpty)
                        {
                            int errorIndex = featureCursor.FindField(DataProtocol.RouteFeatClsProps.ErrorFieldName);
                            if (errorIndex >= 0)
                            {
                                var errors = Convert.ToString(feature.get_Value(errorIndex));
                                if (!errors.Equals("no error", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Distances error etc.
                                    throw new BaselineException(
                                        String.Format(Localization.Baseline_Core.ErrorGeneratePointIsEmpty,
                                        id, inputFeatureClassAliasName, errors));
                                }
                                else
                                {
                                    throw new BaselineException(
                                        String.Format("Unexpected error, feature with id {0} from featureclass '{1}' has an empty geometry",
                                        id, inputFeatureClassAliasName));
                                }
                            }

                            throw new BaselineException(
                                String.Format("Unexpected error, feature with id {0} from featureclass '{1}' has an empty geometry",
                                id, inputFeatureClassAliasName));
                        }

                        // E14 writes one digit, 14 decimals and a three-digit exponent: 155000.25
                        // becomes "1.55000250000000E+005", which is 21 characters. The line holds
                        // the id right-aligned in 10 columns, then X and Y each right-aligned in
                        // 28. GeneratePoint reads that layout back with Substring(10, 28) and
                        // Substring(38, 28).
                        string x1 = point.X.ToString("E14", Baseline.EnCultureInfo);
                        string y1 = point.Y.ToString("E14", Baseline.EnCultureInfo);
                        swGen.WriteLine("{0,10}{1,28}{2,28}", id, x1, y1);
                        nrFeatures++;
                    }

                    feature = featureCursor.NextFeature();
                }

                // Points have no END per feature; a single END closes the file, and GeneratePoint
                // skips any line equal to END.
                swGen.WriteLine("END");
            }
            finally
            {
                // Runs on success and on failure, so the caller's cursor is released even when an
                // exception leaves this method.
                if (featureCursor != null)
                {
                    if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
                }

                if (swGen != null)
                {
                    swGen.Close();
                }

                // swAttributes is non-null only when includeAttributes was true, so this closes
                // exactly the writer opened above.
                if ((includeAttributes) && (swAttributes != null))
                {
                    swAttributes.Close();
                }
            }

            // The out parameters are assigned only on normal completion. When an exception
            // escapes, the caller gets no file names.
            unGenFileFullName = unGenFileName;
            ascFileFullName = ascFileName;
            return nrFeatures;
        }

        /// <summary>
        /// Generate polyline oriented Delft attribute file
        /// </summary>
        /// <param name="inputFeatureClass"></param>
        /// <param name="idFieldName">ID field to combine with geographic data</param>
        /// <param name="outputPath">Path to save exported files</param>
        /// <param name="fileName"></param>
        /// <param name="includeAttributes">Flag indicating whether to attempt to import attributes or only geography</param>
        /// <param name="attributeNames">List of attribute names to include in the file</param>
        /// <param name="unGenFileFullName"></param>
        /// <param name="ascFileFullName"></param>
        /// <param name="clippingGeometry"></param>
        /// <returns></returns>
        public static int UnGeneratePolyline(IFeatureClass inputFeatureClass, string idFieldName, string outputPath,
            string fileName, bool includeAttributes, List<string> attributeNames, out string unGenFileFullName, out string ascFileFullName, IGeometry clippingGeometry)
        {
            // Log service
            BaselineSystem Baseline = BaselineSystem.GetInstance();
            // Lines use Disjoint, not Contains. A feature that overlaps or touches the clipping
            // geometry is exported whole, and nothing is cut to the clipping shape.
            if (clippingGeometry != null)
            {
                Baseline.Log.Debug(EnumLogType.BaseLine, "UnGeneratePolyline. Clipping geometry will be used");
            }

            // Unlike UnGeneratePoint, this method opens its own cursor from the feature class and
            // releases it in the finally block.
            IFeatureCursor featureCursor = null;
            string unGenFileName;
            string ascFileName = null;
            int nrFeatures = 0;

            try
            {
                // Initialize export file
                if (String.IsNullOrEmpty(fileName))
                {
                    // Same naming rule as the point export, with the _l suffix. The feature class
                    // name comes from FeatureClassHelper instead of an alias argument.
                    unGenFileName = Path.Combine(outputPath, FeatureClassHelper.FeatClsName(inputFeatureClass) + "_l" + ".gen");
                }
                else
                    unGenFileName = Path.Combine(outputPath, fileName + "_l" + ".gen");

                // The .gen and .asc writers are closed at the end of the try block, after the
                // final END has been written.
                StreamWriter swGen = new StreamWriter(unGenFileName);
                StreamWriter sw = null;

                if (includeAttributes)
                {
                    if (String.IsNullOrEmpty(fileName))
                    {
                        ascFileName = Path.Combine(outputPath, FeatureClassHelper.FeatClsName(inputFeatureClass) + "_l" + ".asc");
                    }
                    else
                        ascFileName = Path.Combine(outputPath, fileName + "_l" + ".asc");

                    sw = new StreamWriter(ascFileName);
                }

                // A null query filter returns all features. The true argument asks for a recycling
                // cursor, which reuses one feature object, so each feature is written completely
                // before NextFeature is called.
                featureCursor = inputFeatureClass.Search(null, true);
                IFeature feature = featureCursor.NextFeature();
                while (feature != null)
                {
                    if ((clippingGeometry == null) || (!((IRelationalOperator)clippingGeometry).Disjoint(feature.Shape)))
                    {

                        int id;
                        if (String.IsNullOrEmpty(idFieldName))
                        {
                            id = feature.OID;
                        }
                        else
                        {
                            // Same id rule as the point export: the ObjectID, or the named field
                            // converted to Int32.
                            id = Convert.ToInt32(feature.get_Value(featureCursor.FindField(idFieldName)));
                        }

                        // Each path of the polyline becomes its own block in the .gen file, and
                        // all blocks share the feature id. GeneratePolyline later merges
                        // consecutive blocks with equal ids back into one multipart polyline.
                        IGeometryCollection geoColl = feature.Shape as IPolyline as IGeometryCollection;
                        for (int geoIdx = 0; geoIdx < geoColl.GeometryCount; geoIdx++)
                        {
                            // IPolylines can be devided/get complex parts. Newly created id.

                            if (includeAttributes)
                            {
                                // The attribute line is written once per path, so the .asc file
                                // has as many lines per feature as the .gen file has blocks. A
                                // two-path feature with id 8 gives two identical lines starting
                                // with 8.
                                if (attributeNames != null)
                                {
                                    UnGenerateAttributes(id, feature, sw, attributeNames);
                                }
                                else
                                {
                                    UnGenerateAttributes(id, feature, sw);
                                }
                            }

                            // The header line holds only the id, right-aligned in 10 columns.
                            // GeneratePolyline reads it back with Substring(0, 10) in General
                            // format.
                            swGen.WriteLine(string.Format("{0,10}", id));

                            // A part that is not a point collection gets a header and an END with
                            // no coordinate lines between them.
                            IPointCollection pointCollection = geoColl.get_Geometry(geoIdx) as IPointCollection;
                            if (pointCollection != null)
                            {
                                for (int j = 0; j < pointCollection.PointCount; j++)
                                {
                                    IPoint point = pointCollection.get_Point(j);
                                    string x1 = point.X.ToString("E14", Baseline.EnCultureInfo);
                                    string y1 = point.Y.ToString("E14", Baseline.EnCultureInfo);
                                    // Each coordinate line is X and Y, each right-aligned in 28
                                    // columns, which matches Substring(0, 28) and Substring(28,
                                    // 28) in GeneratePolyline. For example, two paths of feature 3
                                    // give "3", its coordinate lines, END, then "3" again, its
                                    // coordinates and END.
                                    swGen.WriteLine(string.Format("{0,28}{1,28}", x1, y1));
                                }
                            }

                            // This END closes one path. The reader resets its header state on it
                            // and adds the path to the polyline being built.
                            swGen.WriteLine("END");
                        }
                        // Counts features, not paths, so a multipart line adds one to the returned
                        // number.
                        nrFeatures++;
                    }
                    feature = featureCursor.NextFeature();
                }
                // The last END sits where a header would be. GeneratePolyline treats an END in
                // header position as end of data and stores the last pending polyline there.
                swGen.WriteLine("END");
                swGen.Close();

                if (includeAttributes)
                {
                    // sw exists only when includeAttributes is true, so the same condition guards
                    // its Close.
                    sw.Close();
                }
            }
            finally
            {
                if (featureCursor != null)
                {
                    if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
                }
            }

            unGenFileFullName = unGenFileName;
            ascFileFullName = ascFileName;
            return nrFeatures;
        }

        /// <summary>
        /// Generate polygon oriented Delft attribute file
        /// </summary>
        /// <param name="inputFeatureClass"></param>
        /// <param name="outputPath">Path to save exported files</param>
        /// <param name="fileName"></param>
        /// <param name="includeAttributes">Flag indicating whether to attempt to import attributes or only geography</param>
        /// <param name="attributeNames">List of attribute names to include in the file</param>
        /// <param name="unGenFileFullName"></param>
        /// <param name="ascFileFullName"></param>
        /// <param name="numberExteriorRings"></param>
        /// <param name="clippingGeometry"></param>
        /// <returns></returns>
        public static int UnGeneratePolygon(IFeatureClass inputFeatureClass, string outputPath, string fileName,
            bool includeAttributes, List<string> attributeNames, out string unGenFileFullName, out string ascFileFullName, out int numberExteriorRings, IGeometry clippingGeometry)
        {
            // Log service
            BaselineSystem Baseline = BaselineSystem.GetInstance();
            // Polygons are filtered with Disjoint as well, so any polygon that overlaps or touches
            // the clipping geometry is exported with all its rings.
            if (clippingGeometry != null)
            {
                Baseline.Log.Debug(EnumLogType.BaseLine, "UnGeneratePolygon. Clipping geometry will be used");
            }

            IFeatureCursor featureCursor = null;
            string unGenFileName;
            string ascFileName = null;
            // Set before the try block so the out value is defined. It counts exterior rings
            // across all exported polygons, while nrFeatures counts polygons.
            numberExteriorRings = 0;

            int nrFeatures = 0;

            try
            {
                // Initialize export file
                if (String.IsNullOrEmpty(fileName))
                {
                    // Polygon files get the _v suffix, following the same naming rule as the other
                    // two exports.
                    unGenFileName = Path.Combine(outputPath, FeatureClassHelper.FeatClsName(inputFeatureClass) + "_v" + ".gen");
                }
                else
                    unGenFileName = Path.Combine(outputPath, fileName + "_v" + ".gen");

                StreamWriter swGen = new StreamWriter(unGenFileName);
                StreamWriter sw = null;

                if (includeAttributes)
                {
                    if (String.IsNullOrEmpty(fileName))
                    {
                        ascFileName = Path.Combine(outputPath, FeatureClassHelper.FeatClsName(inputFeatureClass) + "_v" + ".asc");
                    }
                    else
                        ascFileName = Path.Combine(outputPath, fileName + "_v" + ".asc");

                    sw = new StreamWriter(ascFileName);
                }

                // Recycling cursor over all features, as in the polyline export; each feature is
                // fully written before the next is fetched.
                featureCursor = inputFeatureClass.Search(null, true);
                IFeature feature = featureCursor.NextFeature();
                while (feature != null)
                {
                    if ((clippingGeometry == null) || (!((IRelationalOperator)clippingGeometry).Disjoint(feature.Shape)))
                    {

                        // Polygons get one attribute line per feature, keyed by OID, even when the
                        // feature has several exterior rings. There is no idFieldName here, so the
                        // OID is always the id.
                        if (includeAttributes)
                        {
                            // first exterior ring
                            if (attributeNames != null)
                            {
                                UnGenerateAttributes(feature.OID, feature, sw, attributeNames);
                            }
                            else
                            {
                                UnGenerateAttributes(feature.OID, feature, sw);
                            }
                        }

                        // ExteriorRingBag holds every exterior ring of a multipart polygon. Each
                        // one becomes a block headed by the OID and is followed by the interior
                        // rings that lie inside it.
                        IPolygon4 exteriorPolygon = feature.Shape as IPolygon4;
                        IGeometryCollection exteriorPolygonGeoCollection = exteriorPolygon.ExteriorRingBag as IGeometryCollection;

                        for (int geoIdx = 0; geoIdx < exteriorPolygonGeoCollection.GeometryCount; geoIdx++)
                        {
                            // Polygons can be devided/get complex parts. Newly created id.
                            swGen.WriteLine(string.Format("{0,10}", feature.OID));

                            // The exterior ring is kept as an IGeometry because it is later passed
                            // to get_InteriorRingBag to find its own holes.
                            IGeometry exteriorPolygonGeometry = exteriorPolygonGeoCollection.get_Geometry(geoIdx);
                            IPointCollection exteriorPointCollection = exteriorPolygonGeometry as IPointCollection;

                            for (int j = 0; j < exteriorPointCollection.PointCount; j++)
                            {
                                IPoint point = exteriorPointCollection.get_Point(j);
                                string x1 = point.X.ToString("E14", Baseline.EnCultureInfo);
                                string y1 = point.Y.ToString("E14", Baseline.EnCultureInfo);
                                swGen.WriteLine(string.Format("{0,28}{1,28}", x1, y1));
                            }

                            // END is written only when the ring has points, so a ring without
                            // points leaves its header without a closing END.
                            if (exteriorPointCollection.PointCount > 0)
                                swGen.WriteLine("END");

                            // get_InteriorRingBag returns only the holes of this exterior ring, so
                            // each hole is written directly after the exterior ring it belongs to.
                            IGeometryCollection interiorPolygonGeoCollection = exteriorPolygon.get_InteriorRingBag(exteriorPolygonGeometry as IRing) as IGeometryCollection;
                            for (int k = 0; k < interiorPolygonGeoCollection.GeometryCount; k++)
                            {
                                // Holes are headed by -99999 instead of the OID. GeneratePolygon
                                // adds a ring with that id to the polygon being built and keeps
                                // the current id. For example, OID 7 with one hole writes "7", its
                                // points, END, "-99999", the hole's points, END.
                                swGen.WriteLine(string.Format("{0,10}", -99999)); // without_id

                                IPointCollection interiorPointCollection = interiorPolygonGeoCollection.get_Geometry(k) as IPointCollection;
                                for (int l = 0; l < interiorPointCollection.PointCount; l++)
                                {
                                    IPoint point = interiorPointCollection.get_Point(l);
                                    string x1 = point.X.ToString("E14", Baseline.EnCultureInfo);
                                    string y1 = point.Y.ToString("E14", Baseline.EnCultureInfo);
                                    swGen.WriteLine(string.Format("{0,28}{1,28}", x1, y1));
                                }

                                swGen.WriteLine("END");
                            }

                            // Counted per exterior ring. A feature whose ExteriorRingBag holds two
                            // rings adds 2 here but only 1 to nrFeatures.
                            numberExteriorRings += 1;
                        }
                        nrFeatures++;
                    }

                    feature = featureCursor.NextFeature();

                }
                // The closing END of the file, read by GeneratePolygon as end of data in header
                // position.
                swGen.WriteLine("END");
                swGen.Close();

                if (includeAttributes)
                {
                    sw.Close();
                }
            }
            finally
            {
                if (featureCursor != null)
                {
                    if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
                }
            }

            unGenFileFullName = unGenFileName;
            ascFileFullName = ascFileName;
            return nrFeatures;
        }

        /// <summary>
        /// Generate Waqua attribute file
        /// </summary>
        /// <param name="inputFeatureClass"></param>
        /// <param name="outputPath"></param>
        /// <param name="fileName"></param>
        /// <param name="attributeNames"></param>
        /// <param name="ascFileFullName"></param>
        /// <param name="clippingGeometry"></param>
        /// <returns></returns>
        public static int UnGenerateWaquaAttributes(IFeatureClass inputFeatureClass, string outputPath, string fileName, List<string> attributeNames, out string ascFileFullName, IGeometry clippingGeometry)
        {
            // Writes only an .asc file, named without the _p, _l or _v suffix, using the Waqua
            // format, so its lines carry no leading id column. Only features contained in
            // clippingGeometry are written, and the return value is the number of lines.
            return UnGenerateAttributes(inputFeatureClass, outputPath, fileName, attributeNames, Format.Waqua, out ascFileFullName, clippingGeometry);
        }

        /// <summary>
        /// Generate Roosteronderzoek network files from the asc-point file and the featureclass.
        /// </summary>
        /// <param name="inputFileFullName"></param>
        /// <param name="featureClass"></param>        
        /// <param name="attributesDict"></param>
        /// <param name="fieldNames"></param>
        public static void GenerateRoosPoint(string inputFileFullName, IFeatureClass featureClass, Dictionary<int, string[]> attributesDict, List<string> fieldNames,
            IGeometry clippingGeometry)
        {
            // Rooster point import whose attributes come from the caller's dictionary, so no
            // attributes file is opened. If the dictionary or fieldNames is null, only the ID
            // field and the geometry are stored.
            GeneratePoint(inputFileFullName, featureClass, clippingGeometry, Format.Rooster,
                false, null, fieldNames, attributesDict);
        }

        /// <summary>
        /// Generate Roosteronderzoek network files from the asc-polyline file and the featureclass.
        /// </summary>
        /// <param name="inputFileFullName"></param>
        /// <param name="featureClass"></param>        
        /// <param name="type"></param>        
        /// <param name="clippingGeometry"></param>
        public static void GenerateRoosPolyline(string inputFileFullName, IFeatureClass featureClass, string type,
            IGeometry clippingGeometry)
        {
            // No attributes file or field names are passed, so each polyline gets only its id in
            // WAARDE, the given type string in TYPE, and its geometry.
            GeneratePolyline(inputFileFullName, featureClass, Format.Rooster, clippingGeometry, false, type);
        }

        /// <summary>
        /// Generate Waqua network files from the asc-polyline file and the featureclass.
        /// </summary>
        /// <param name="inputFileFullName"></param>
        /// <param name="featureClass"></param>        
        /// <param name="clippingGeometry"></param>
        /// <param name="attributesFileFullname"></param>
        /// <param name="fieldNames"></param>
        public static void GenerateWaquaPolyline(string inputFileFullName, IFeatureClass featureClass, IGeometry clippingGeometry,
            string attributesFileFullname = null, List<string> fieldNames = null)
        {
            // attributesSorted is true, so a given attributes file is streamed alongside the
            // geometry file instead of being loaded into memory. Its lines must follow the
            // geometry file's id order, because AscStreamReaderTryGetValue looks at most two lines
            // ahead.
            GeneratePolyline(inputFileFullName, featureClass, Format.Waqua, clippingGeometry,
                true, null, attributesFileFullname, fieldNames );
        }

        /// <summary>
        /// Generate Roosteronderzoek network files from the asc-polygon file and the featureclass.
        /// </summary>
        /// <param name="inputFileFullName"></param>
        /// <param name="featureClass"></param>                
        /// <param name="clippingGeometry"></param>
        /// <param name="attributesDict"></param>
        /// <param name="fieldNames"></param>
        public static void GenerateRoosPolygon(string inputFileFullName, IFeatureClass featureClass, IGeometry clippingGeometry,
            Dictionary<int, string[]> attributesDict = null, List<string> fieldNames = null)
        {
            // Rooster polygons take their attributes from an optional dictionary. Each polygon is
            // simplified before it is stored and gets its id in the ID field.
            GeneratePolygon(inputFileFullName, featureClass, Format.Rooster, clippingGeometry,
                false, null, fieldNames, attributesDict);
        }

        /// <summary>
        /// Generate Waqua network files from the asc-polygon file and the featureclass.
        /// </summary>
        /// <param name="inputFileFullName"></param>
        /// <param name="featureClass"></param>        
        /// <param name="clippingGeometry"></param>
        public static void GenerateWaquaPolygon(string inputFileFullName, IFeatureClass featureClass, IGeometry clippingGeometry)
        {
            // No attributes file is passed, so attributesSorted has no effect here. Only baswaqid
            // and the rings are stored, with the Waqua exterior rings reversed on reading.
            GeneratePolygon(inputFileFullName, featureClass, Format.Waqua, clippingGeometry, true);
        }

        #endregion Public Members

        #region Private Members

        /// <summary>
        /// Loads a whole Rooster attribute file into a dictionary keyed by id, in the form
        /// GenerateRoosPoint and GenerateRoosPolygon accept.
        /// </summary>
        internal static Dictionary<int, string[]> ReadRoosAttributesInMemory(string inputFileFullName)
        {
            return ReadAttributesInMemory(inputFileFullName, Format.Rooster);
        }

        /// <summary>
        /// Read attributes from the asc-file into memory and return the results in a Dictionary<br/>
        /// with key the id and the value a string array of the attributes
        /// </summary>
        /// <remarks>Note:
        /// The function expects that comma's and missing values in the attributes-file as follows:
        /// *) A comma as seperator, on multiple values
        /// *) A comma in the string is allowed IF the string has double quotes on both sides.
        ///    Within these double quotes an extra double quote is allowed, by doubling it.
        ///    Eg: 1234, "member, son of God, an important ""fellow""", "a few more", $$, 12
        /// *) Missing values should be a couple of spaces, of a dollar sign
        /// </remarks>
        /// <param name="inputFileFullName"></param>
        /// <param name="format"></param>        
        /// <returns>Dictionary</returns>        
        private static Dictionary<int, string[]> ReadAttributesInMemory(string inputFileFullName, Format format)
        {
            // Each non-blank line becomes one entry keyed by the integer part of its first field.
            // The stored array still contains that first field, so ProcessAttributes expects
            // fieldNames to include a field for it.
            Dictionary<int, string[]> attributesDict = new Dictionary<int, string[]>();

            char[] delimiter = new char[] {'.'};

            StreamReader sr = new StreamReader(inputFileFullName);
            try
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (!line.Trim().Equals(String.Empty))
                    {
                        // Splits only on commas outside quotes. A comma is a split point when the
                        // rest of the line after it holds an even number of single quotes and an
                        // even number of double quotes. For example, 1,'a,b',2 becomes "1",
                        // "'a,b'" and "2", and the quotes stay in the parts.
                        string pattern = @",(?=(?:[^']*'[^']*')*(?![^']*'))(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
                        String[] strArray = Regex.Split(line, pattern);                        
                        System.Int32 id;
                        // The id is the text before the first '.', after trimming. " 12.00" gives
                        // 12, while "abc" or an empty first field stops the whole read with a
                        // BaselineException naming the line and the file.
                        if ( Int32.TryParse( strArray[ 0 ].Trim().Split( delimiter )[ 0 ] , out id ) )
                        {
                            // Dictionary.Add throws on a repeated id, so every id may appear on
                            // only one line of the file.
                            attributesDict.Add( id , strArray );
                        }
                        else
                        {
                            throw new BaselineException(
                                string.Format(Localization.Baseline_Core.ErrorAscFileFormat, line, inputFileFullName));
                        }
                    }
                }
            }
            finally
            {
                // Closed in finally, so the file handle is freed even when a bad line or a
                // repeated id aborts the read.
                sr.Close();
            }

            return attributesDict;
        }

        /// <summary>
        /// Read attributes from the asc-file into a DataSet by means of a GenericParserAdapter,<br/>
        /// with the first column as primary key
        /// </summary>
        /// <remarks>Note:
        /// The function expects that comma's and missing values in the attributes-file as follows:
        /// *) A comma as seperator, on multiple values
        /// *) A comma in the string is allowed IF the string has double quotes on both sides.
        ///    Within these double quotes an extra double quote is allowed, by doubling it.
        ///    Eg: 1234, "member, son of God, an important ""fellow""", "a few more", $$, 12
        /// *) Missing values should be a couple of spaces, of a dollar sign
        /// </remarks>
        /// <param name="format"></param>
        /// <param name="attributesFileFullname"></param>        
        /// <param name="attributesDataSet"></param>        
        /// <returns>GenericParserAdapter</returns>        
        private static GenericParserAdapter ReadAttributesInParserAdapter(Format format, string attributesFileFullname, out DataSet attributesDataSet)
        {
            // Used only when ReadAttributesInMemory ran out of memory. The rows are loaded into a
            // DataSet and looked up with DataTable.Select instead of a dictionary.
            GenericParserAdapter gpa;

            // The DataSet is fully filled inside the using block. The adapter returned below has
            // been disposed by then, so callers look values up only in attributesDataSet.
            using (gpa = new GenericParsing.GenericParserAdapter(attributesFileFullname))
            {
                gpa.ColumnDelimiter = ',';
                gpa.FirstRowHasHeader = false;
                gpa.SkipStartingDataRows = 0;
                gpa.MaxBufferSize = 4096;
                gpa.MaxRows = 0;
                // Both double and single quotes act as text qualifiers, which matches the quote
                // handling of the regex used by the in-memory reader.
                gpa.TextQualifiers = new List<char> { '"', '\'' };
                gpa.TextFieldType = FieldType.Delimited;
                attributesDataSet = gpa.GetDataSet();
                // Column 0 (the id) becomes the primary key. Setting it fails if ids repeat, which
                // mirrors the repeated-id failure of the dictionary reader.
                attributesDataSet.Tables[0].PrimaryKey = new DataColumn[] { attributesDataSet.Tables[0].Columns[0] };
            }

            return gpa;
        }

        /// <summary>
        /// Try to read the attributes from the asc-file and return the results in an string array.
        /// </summary>
        /// <remarks>Note:
        /// The function expects that comma's and missing values in the attributes-file as follows:
        /// *) A comma as seperator, on multiple values
        /// *) A comma in the string is allowed IF the string has double quotes on both sides.
        ///    Within these double quotes an extra double quote is allowed, by doubling it.
        ///    Eg: 1234, "member, son of God, an important ""fellow""", "a few more", $$, 12
        /// *) Missing values should be a couple of spaces, of a dollar sign
        /// </remarks>
        /// <param name="baseline"></param>
        /// <param name="searchId"></param>        
        /// <param name="attributes"></param>        
        /// <param name="format"></param>        
        /// <param name="sr"></param>        
        /// <returns>True if the attributes were found</returns>        
        private static bool AscStreamReaderTryGetValue(BaselineSystem baseline, int searchId, out string[] attributes, Format format, StreamReader sr)
        {
            // Reads forward from the current position of a reader shared across calls. It consumes
            // lines and never rewinds, so it works only when the attributes file lists ids in the
            // same order as the geometry file.
            attributes = null;
            bool found = false;
            int count = 0;
            while (count <= 1)
            {                
                string line = sr.ReadLine();
                if (line == null)
                    break;

                if (!line.Trim().Equals(String.Empty))
                {                    
                    // Blank lines are skipped without counting toward the two-line limit.
                    count += 1;
                    
                    string pattern = @",(?=(?:[^']*'[^']*')*(?![^']*'))(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
                    attributes = Regex.Split(line, pattern);                    

                    System.Int32 id;
                    // Same id rule as the in-memory reader: the integer part before the first '.'.
                    // A line that does not parse or belongs to another id is discarded.
                    if ( Int32.TryParse( attributes[ 0 ].Trim( ).Split( new[]{ '.' } )[ 0 ] , out id ) && id.Equals( searchId ) )
                    {
                        found = true;
                        break;
                    }
                }
            }
            // A missing id is only logged at Info level; the caller stores the feature without
            // applying attributes from this lookup.
            if (!found)
            {
                baseline.Log.Info(EnumLogType.BaseLine, string.Format("Attributes corresponding to id {0} not found in asc-file", searchId));
            }
            // When found is true, attributes holds the matching line's fields, id included.
            // Otherwise it holds the last line read, or null, and callers ignore it.
            return found;
        }

        private static bool AttributesDataSetTryGetValue(DataSet attributesDataSet, int id, out string[] attributes, Format format)
        {
            // The array is sized to all columns, id included, so it has the same shape as the
            // arrays from ReadAttributesInMemory and passes the count check in ProcessAttributes.
            attributes = new string[attributesDataSet.Tables[0].Columns.Count];
            // The filter compares column 0 with the id as a quoted string. For example, id 12
            // gives "<first column name>= '12'", so a cell stored as "12.0" does not match.
            DataRow[] foundRow = attributesDataSet.Tables[0].Select(attributesDataSet.Tables[0].Columns[0].ColumnName + "= '" + id.ToString() + "'");
            // Only exactly one matching row counts; with no match the method returns false and
            // leaves the empty array in attributes.
            if (foundRow.Length == 1)
            {
                DataRow row = foundRow[0];

                int attributeIdx = 0;
                // Column 0 (the id) is kept, like the in-memory lines, so every element is filled.
                for (int i = 0; i < row.Table.Columns.Count; i++)
                {
                    attributes[attributeIdx] = Convert.ToString(row[i]);
                    attributeIdx++;
                }
                return true;
            }
            return false;
        }

        private static void ProcessAttributes(IFeatureBuffer featureBufferInsert, string[] attributes, Format format, List<string> fieldNames, List<esriFieldType> fieldTypes, List<int> fieldIndexes)
        {
            BaselineSystem Baseline = BaselineSystem.GetInstance();

            // A null or empty array leaves the buffer untouched, so the feature keeps whatever
            // attribute values the buffer already holds.
            if (attributes == null || attributes.Length == 0)
            {
                return;
            }

            int attrIdx = 0;
            // All three enum values take this branch, so the line's field count must always equal
            // fieldNames.Count. Three field names against the line "12, 3.5" throws with the
            // joined values in the message.
            if (format == Format.Waqua || format == Format.Rooster || format == Format.General)
            {
                if (attributes.Length != fieldNames.Count)
                {
                    throw new BaselineException(
                    String.Format(Localization.Baseline_Core.ErrorFieldnameNumber, fieldNames.Count, String.Empty, String.Join(",", attributes)));
                }
                else
                    attrIdx = 0;
            }
               
            int fieldIndex = 0;

            // Fields map by position: attributes[i] goes to fieldIndexes[i] with type
            // fieldTypes[i]. Both lists were built from fieldNames in the same order.
            for (; attrIdx < attributes.Length; attrIdx++, fieldIndex++)
            {                
               // Trims the array in place, so entries held in the caller's dictionary are changed
               // too; trimming again on a later call has no effect.
               attributes[attrIdx] = attributes[attrIdx].Trim();
               // Integer fields use only the text before the first '.': "7.0" gives 7 and "-3.9"
               // gives -3, truncated as text and not rounded.
               string strId = attributes[attrIdx].Split( new[]{ '.' } )[ 0 ];
            
                // Only small integer, integer, single, double and string fields are set. Other
                // field types, such as dates, are skipped and keep the buffer's previous value.
                switch (fieldTypes[fieldIndex])
                {
                    case esriFieldType.esriFieldTypeSmallInteger:
                        featureBufferInsert.set_Value(fieldIndexes[fieldIndex], Int16.Parse(strId, Baseline.EnCultureInfo));
                        break;
                    case esriFieldType.esriFieldTypeInteger:
                        featureBufferInsert.set_Value(fieldIndexes[fieldIndex], Int32.Parse( strId , Baseline.EnCultureInfo ));
                        break;
                    case esriFieldType.esriFieldTypeSingle:
                        // Float fields parse the full trimmed text with EnCultureInfo. An empty
                        // entry throws FormatException, so missing numeric values stop the import.
                        featureBufferInsert.set_Value(fieldIndexes[fieldIndex], Single.Parse(attributes[attrIdx], Baseline.EnCultureInfo));
                        break;
                    case esriFieldType.esriFieldTypeDouble:
                        featureBufferInsert.set_Value(fieldIndexes[fieldIndex], Double.Parse(attributes[attrIdx], Baseline.EnCultureInfo));
                        break;
                    case esriFieldType.esriFieldTypeString:
                        // Only spaces are removed, so quotes that the attribute writer put around
                        // strings stay in the stored value: 'Main' is stored with its quotes.
                        featureBufferInsert.set_Value(fieldIndexes[fieldIndex], attributes[attrIdx].Trim(' '));
                        break;
                }
            }            
        }

        private static void GenerateAttributesOnly(string inputFileFullName, ITable table, List<string> fieldNames, Format format)
        {
            BaselineSystem Baseline = BaselineSystem.GetInstance();

            // Loads attribute lines straight into rows of a table, with no geometry. The table
            // name is used only in the error message for a missing field.
            string tableName = ((IDataset)table).Name;

            List<esriFieldType> fieldTypes = new List<esriFieldType>();
            List<int> fieldIndexes = new List<int>();

            // Every field name is resolved before the file is opened, so a missing field throws
            // before any row is inserted.
            for (int i = 0; i < fieldNames.Count; i++)
            {
                int index = table.FindField(fieldNames[i]);
                if (index == -1)
                {
                    throw new BaselineException(
                    String.Format(Localization.Baseline_Core.ErrorFieldNotExistInTable, fieldNames[i], tableName));
                }

                IField field = table.Fields.get_Field(index);
                fieldTypes.Add(field.Type);
                fieldIndexes.Add(index);
            }

            ICursor tableCursor = null;

            try
            {
                // A buffered insert cursor: rows reach the table when Flush is called, below and
                // after the loop.
                tableCursor = table.Insert(true);
                // One row buffer is reused for every line. Because each line must supply a value
                // for every listed field, no value carries over from the previous row.
                IRowBuffer buffer = table.CreateRowBuffer();
                int counter = 0;

                int idx;


                // Makes a String[] of all values between the commas, cleaned from non-significant characters, 
                // but within quotes (") double quote within a string can be doubled and single quotes (') within empty strings can be added
                // ',        "test12""34", e,d",   123,,,,"", 0, fg "q", "g, h"'
                // "test12""34" , "e,d"", 123         , "", "", "", "", 0, fg "q"
                String Expr = ",(?=(?:[^']*'[^']*')*(?![^']*'))(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))";

                // Lines are split with the same quote-aware comma regex as ReadAttributesInMemory.
                StreamReader sr = new StreamReader(inputFileFullName);
                string line;
                idx = 0;

                // Blank lines are not skipped. Splitting an empty line gives one element, so a
                // blank line throws the field-count error unless fieldNames has exactly one entry.
                while ((line = sr.ReadLine()) != null)
                {
                    idx++;

                    // Unlike ReadAttributesInMemory, this split has no id parsing; the first
                    // column simply feeds the first field name.
                    String[] strArray = Regex.Split(line, Expr);
                    if (format == Format.Waqua || format == Format.Rooster || format == Format.General)
                    {
                        if (strArray.Length != fieldNames.Count)
                        {
                            throw new BaselineException(
                            String.Format(Localization.Baseline_Core.ErrorFieldnameNumber, fieldNames.Count, inputFileFullName, line));
                        }
                        
                        // Reset so the loop below starts at column 0; the id column is written to
                        // the first listed field like any other value.
                        idx = 0;
                    }

                    int fieldIndex = 0;

                    for (; idx < strArray.Length; idx++, fieldIndex++)
                    {                        
                        strArray[idx] = (strArray[idx]).Trim();
                        string strId = strArray[idx].Split( new[]{ '.' } )[ 0 ];

                        switch(fieldTypes[fieldIndex])
                        {
                            case esriFieldType.esriFieldTypeSmallInteger:
                                buffer.set_Value(fieldIndexes[fieldIndex], Int16.Parse(strId, Baseline.EnCultureInfo));
                                break;
                            case esriFieldType.esriFieldTypeInteger:
                                buffer.set_Value(fieldIndexes[fieldIndex], Int32.Parse(strId, Baseline.EnCultureInfo));
                                break;
                            case esriFieldType.esriFieldTypeSingle:
                                buffer.set_Value(fieldIndexes[fieldIndex], Single.Parse(strArray[idx], Baseline.EnCultureInfo)); 
                                break;
                            case esriFieldType.esriFieldTypeDouble:
                                buffer.set_Value(fieldIndexes[fieldIndex], Double.Parse(strArray[idx], Baseline.EnCultureInfo));
                                break;
                            case esriFieldType.esriFieldTypeString:
                                buffer.set_Value(fieldIndexes[fieldIndex], strArray[idx].Trim(' '));
                                break;
                        }
                    }
                    // The same buffer is inserted for every line, after the loop above has filled
                    // all its listed fields.
                    tableCursor.InsertRow(buffer);
                    counter++;

                    // Flushes after every 501st row, which keeps the amount of buffered inserts
                    // bounded on large files.
                    if (counter > 500)
                    {
                        tableCursor.Flush();
                        counter = 0;
                    }
                }
                sr.Close();

                // Flushes the remainder. For 1,200 rows the flushes happen after rows 501 and
                // 1,002, and the last 198 are flushed here.
                if (counter > 0)
                {
                    tableCursor.Flush();
                }
            }
            finally
            {
                if (tableCursor != null)
                {
                    // Releases the insert cursor even when a parse error aborts the load.
                    if (Marshal.IsComObject(tableCursor)) Marshal.FinalReleaseComObject(tableCursor);
                }
            }
        }

        /// <summary>
        /// Generate Waqua attributes file
        /// </summary>
        /// <param name="inputFeatureClass"></param>
        /// <param name="outputPath"></param>
        /// <param name="fileName"></param>
        /// <param name="attributeNames"></param>
        /// <param name="format"></param>
        /// <param name="ascFileFullName"></param>        
        /// <param name="clippingGeometry"></param>
        /// <returns></returns>
        private static int UnGenerateAttributes(IFeatureClass inputFeatureClass, string outputPath, string fileName, List<string> attributeNames, Format format, out string ascFileFullName, IGeometry clippingGeometry)
        {
            IFeatureCursor featureCursor = null;
            string ascFileName = null;
            int result = 0;

            try
            {
                StreamWriter sw = null;

                // Initialize export files
                if (String.IsNullOrEmpty(fileName))
                {
                    // The file is named "<name>.asc", with no _p, _l or _v suffix, in contrast to
                    // the geometry exports.
                    ascFileName = Path.Combine(outputPath, FeatureClassHelper.FeatClsName(inputFeatureClass) + ".asc");
                }
                else
                    ascFileName = Path.Combine(outputPath, fileName + ".asc");

                // Opens or overwrites the .asc file before the cursor is read, so an empty class
                // still leaves an empty file.
                sw = new StreamWriter(ascFileName);
                
                // Opens a recycling cursor over all features; it is released in the finally block.
                featureCursor = inputFeatureClass.Search(null, true);
                IFeature feature = featureCursor.NextFeature();
                while (feature != null)
                {
                    // This export uses Contains for every geometry type, so a line or polygon that
                    // crosses the clipping boundary is left out here, while UnGeneratePolyline and
                    // UnGeneratePolygon export it.
                    if (clippingGeometry == null || ((IRelationalOperator)clippingGeometry).Contains(feature.Shape))
                    {
                        // With a name list, only those fields are written. Without one, every
                        // non-shape, non-OID, non-geometry field is written.
                        if (attributeNames != null)
                        {
                            UnGenerateAttributes(feature.OID, feature, sw, attributeNames, format);
                        }
                        else
                        {
                            UnGenerateAttributes(feature.OID, feature, sw, format);
                        }
                        // Counts attribute lines written, one per feature that passed the clip
                        // test.
                        result++;
                    }
                    feature = featureCursor.NextFeature();
                }

                // The writer is closed here, on the normal path, after all features have been
                // written.
                sw.Close();
            }
            finally
            {
                if (featureCursor != null)
                {
                    if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
                }
            }

            ascFileFullName = ascFileName;
            return result;
        }
        
        /// <summary>
        /// Generate Rooster or Waqua points
        /// </summary>
        /// <param name="inputFileFullName"></param>
        /// <param name="featureClass"></param>        
        /// <param name="clippingGeometry"></param>
        /// <param name="format"></param>        
        /// <param name="attributesSorted"></param>
        /// <param name="attributesFileFullname"></param>
        /// <param name="fieldNames"></param>
        /// <param name="attributesDict"></param>
        private static void GeneratePoint(string inputFileFullName, IFeatureClass featureClass, IGeometry clippingGeometry,
            Format format = Format.General, bool attributesSorted = false, string attributesFileFullname = null,
            List<string> fieldNames = null, Dictionary<int, string[]> attributesDict = null)
        {
            // Log service
            BaselineSystem Baseline = BaselineSystem.GetInstance();
            if (clippingGeometry != null)
            {
                Baseline.Log.Debug(EnumLogType.BaseLine, "Clipping geometry will be used");
            }

            // Filled in the same order as fieldNames. ProcessAttributes pairs them with the
            // attribute values by position.
            List<esriFieldType> fieldTypes = new List<esriFieldType>();
            List<int> fieldIndexes = new List<int>();

            GenericParserAdapter parser = null;
            DataSet attributesDataSet = null;
            StreamReader readerAttr = null;

            // Attributes are prepared only when field names come with a file or a dictionary.
            // Otherwise both lists stay empty and every point stores only its geometry and id
            // field.
            if ((!String.IsNullOrEmpty(attributesFileFullname) && (fieldNames != null)) || (attributesDict != null && fieldNames != null))
            {
                string tableName = ((IDataset)featureClass).Name;

                for (int i = 0; i < fieldNames.Count; i++)
                {
                    int index = featureClass.FindField(fieldNames[i]);
                    if (index == -1)
                    {
                        throw new BaselineException(
                        String.Format(Localization.Baseline_Core.ErrorFieldNotExistInTable, fieldNames[i], tableName));
                    }

                    IField field = featureClass.Fields.get_Field(index);
                    fieldTypes.Add(field.Type);
                    fieldIndexes.Add(index);
                }

                // Streams the attributes file only when it is sorted and no dictionary was passed.
                // A dictionary from the caller always takes precedence over the file.
                if (attributesSorted && attributesDict == null)
                {
                    readerAttr = new StreamReader( attributesFileFullname );
                }
                else
                {
                    // Loads the file into a dictionary when none was passed. If that runs out of
                    // memory, it falls back to a DataSet that is slower to search.
                    if (attributesDict == null)
                    {
                        try
                        {
                            // read attributesDict into memory
                            attributesDict = ReadAttributesInMemory(attributesFileFullname, format);
                            Baseline.Log.Info(EnumLogType.BaseLine, string.Format("Attributes file {0} read into memory ({1} lines)",
                                attributesFileFullname, attributesDict.Count));
                        }
                        catch (Exception ex)
                        {
                            // Only OutOfMemoryException triggers the fallback. Any other error,
                            // such as a bad id line, is rethrown with throw;, which keeps its
                            // stack trace.
                            if (ex is OutOfMemoryException)
                            {
                                Baseline.Log.Warn(EnumLogType.BaseLine, "Not enough memory to process attributes file " +
                                attributesFileFullname + " This will take more time to process.");
                                // read attribute lines into DataTable record by record (more time)
                                parser = ReadAttributesInParserAdapter(format, attributesFileFullname, out attributesDataSet);
                                Baseline.Log.Info(EnumLogType.BaseLine, "Attributes parsed successfully");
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
                // The geometry file is read once from start to end. Every line except an exact END
                // becomes one point.
                StreamReader sr = new StreamReader( inputFileFullName );

                string line;

                int idx = 0;

                IFeatureCursor featureCursor = null;
                IFeatureBuffer featureBufferInsert = null;

                try
                {
                    // The true argument asks for a buffered insert cursor, so features reach the
                    // class only when Flush is called.
                    featureCursor = featureClass.Insert(true);
                    featureBufferInsert = featureClass.CreateFeatureBuffer();
                    // Counts inserted points since the last flush; points rejected by clipping do
                    // not count.
                    int counter = 0;

                    while ((line = sr.ReadLine()) != null)
                    {
                        idx++;

                        // The comparison is case-sensitive and exact, so "end" or " END" is
                        // treated as a point line and fails to parse.
                        if (String.Compare(line, "END", false) != 0)
                        {
                            // Attribute fields are cleared so a point without an attribute line
                            // does not keep the values of the previous point.
                            foreach (int attrFieldIndex in fieldIndexes)
                            {
                                featureBufferInsert.set_Value(attrFieldIndex, DBNull.Value);
                            }

                            string strId = null;
                            string strX = null;
                            string strY = null;

                            // Waqua and Rooster lines carry their own id; General lines carry only
                            // fixed-width coordinates.
                            switch (format)
                            {
                                case Format.Waqua: case Format.Rooster:

                                    // Layout "id, x, y". For example, "12, 155000.25, 463000.5"
                                    // gives id "12" and the two coordinates. Extra columns are
                                    // ignored, and fewer than three throw an index error.
                                    string[] pointArray = line.Split(new char[] { ',' });
                                    for (int j = 0; j < pointArray.Length; j++)
                                    {
                                        pointArray[j] = pointArray[j].TrimStart(new [] { ' ' });
                                    }
                                    // always assume id,x,y order
                                    strId = pointArray[0];
                                    strX = pointArray[1];
                                    strY = pointArray[2];
             
                                    // The id goes to the ID field for Rooster and to baswaqid for
                                    // Waqua. Convert.ToInt32 requires a plain integer, so "12.0"
                                    // throws here.
                                    if (format == Format.Rooster)
                                    {
                                        int tmp = Convert.ToInt32(strId);
                                        featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("ID"), tmp);
                                    }
                                    else if (format == Format.Waqua)
                                    {
                                        int tmp = Convert.ToInt32(strId);
                                        featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), tmp);
                                    }

                                    break;

                                case Format.General:

                                    // Reads the columns written by UnGeneratePoint: X at positions
                                    // 10–37 and Y at 38–65. The line must be at least 66
                                    // characters long, and strId stays null.
                                    strX = line.Substring(10, 28).TrimStart(new [] { ' ' });
                                    strY = line.Substring(38, 28).TrimStart(new [] { ' ' });

                                    break;
                            }

                            // Create point
                            IPoint point = new PointClass();                           
                            // Parsed with the same EnCultureInfo used when the file was written,
                            // so the E14 text such as "1.55000250000000E+005" parses back to
                            // 155000.25.
                            point.X = Double.Parse(strX, Baseline.EnCultureInfo);
                            point.Y = Double.Parse(strY, Baseline.EnCultureInfo);

                            // With a null strId (General format) no attributes are looked up, even
                            // when fieldNames is set.
                            if (fieldNames != null && strId != null)
                            {
                                // Store attributes                             
                                string[] attributes;
                                // The sources are checked in a fixed order: the streamed reader,
                                // then the dictionary, then the DataSet. Only one of them is set
                                // up for a call.
                                if (readerAttr != null)
                                {
                                    if (AscStreamReaderTryGetValue(Baseline, Convert.ToInt32(strId), out attributes, format, readerAttr))
                                        ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                }
                                else
                                {
                                    // A point whose id has no dictionary entry keeps the DBNull
                                    // values cleared above.
                                    if (attributesDict != null)
                                    {
                                        if (attributesDict.TryGetValue(Convert.ToInt32(strId), out attributes))
                                            ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                    }
                                    else
                                    {
                                        // parser is non-null only after the out-of-memory
                                        // fallback, in which case attributesDataSet holds the
                                        // rows.
                                        if (parser != null)
                                        {
                                            // the TryGetValue call is achieved from a cached data structure in memory,
                                            // bit slower than above, but we have no memory left
                                            if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(strId), out attributes, format))
                                                ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                    }
                                }                                
                            }

                            // Store point in featureclass
                            if (clippingGeometry == null || ((IRelationalOperator)clippingGeometry).Contains(point))
                            {
                                // The id field and attributes are already in the buffer. A point
                                // rejected by clipping has still consumed its line from a streamed
                                // attributes reader.
                                featureBufferInsert.Shape = point;
                                featureCursor.InsertFeature(featureBufferInsert);
                                counter++;
                            }
                        
                            // Checked after every line, but counter grows only on insert, so the
                            // flush still happens after every 501st inserted point.
                            if (counter > 500)
                            {
                                featureCursor.Flush();
                                counter = 0;
                            }
                        }
                    }
                    sr.Close();

                    // Flushes the points left after the last full batch; when no point was
                    // inserted, nothing is flushed.
                    if (counter > 0)
                    {
                        featureCursor.Flush();
                    }
                }
                finally
                {
                    // Releases both COM objects even when parsing fails part way. Features already
                    // flushed stay in the class.
                    if (featureCursor != null)
                    {
                        if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
                    }
                    if (featureBufferInsert != null)
                    {
                        if (Marshal.IsComObject(featureBufferInsert)) Marshal.FinalReleaseComObject(featureBufferInsert);
                    }
                }
            }
            finally
            {
                // StreamReader
                if (readerAttr != null)
                {
                    // Closes the streamed attributes file, which is opened outside the inner try
                    // block and so is released here.
                    readerAttr.Close();
                }

                // GenericParserAdapter
                if (parser != null)
                {
                    // Dispose is called on the adapter, which its using block in
                    // ReadAttributesInParserAdapter has already disposed.
                    parser.Dispose();
                }
            }

        }


        /// <summary>
        /// Splits a string into tokens at Unicode space-separator characters (Char.IsSeparator), so
        /// tabs do not separate tokens. It returns null when the string is empty or holds only
        /// separators.
        /// </summary>
        private static List<string> ParseBasconString(string str)
        {
            // Created on the first non-separator character; until then the method would return
            // null.
            List<String> retArray = null;

            // True while scanning separators. The first character after them starts a new token by
            // advancing j.
            bool splitChar = true;
            int j = -1;
            for (int i = 0; i < str.Length; i++)
            {
                // For example, "  ab cd": the spaces set splitChar, 'a' makes j 0, 'b' joins token
                // 0, the space sets splitChar, and 'c' makes j 1, giving "ab" and "cd".
                if (Char.IsSeparator(str[i]))
                {
                    splitChar = true;
                }
                else
                {
                    // j advances only on the first character of each token, so repeated separators
                    // never create empty tokens.
                    if (splitChar)
                    { j += 1; }
                    splitChar = false;
                }

                if (!splitChar)
                {                    
                    // The list starts with one empty slot for token 0. Later slots are added when
                    // j reaches the current count.
                    if (retArray == null)
                    {
                        retArray = new List<string> { "" };
                    }
                    else
                    {
                        if (((List<String>)retArray).Count <= j)
                        {
                            ((List<String>)retArray).Add("");
                        }
                    }
                    ((List<String>)retArray)[j] += str[i].ToString();
                }

            }
            // Returns null, not an empty list, when no token was found.
            return retArray;
        }

        private static void GeneratePolyline(string inputFileFullName, IFeatureClass featureClass, Format format, IGeometry clippingGeometry, 
            bool attributesSorted = false, string type = null, string attributesFileFullname = null, List<string> fieldNames = null)
        {
            // Log service
            BaselineSystem Baseline = BaselineSystem.GetInstance();
            if (clippingGeometry != null)
            {
                Baseline.Log.Debug(EnumLogType.BaseLine, "Clipping geometry will be used");
            }

            List<esriFieldType> fieldTypes = new List<esriFieldType>();
            List<int> fieldIndexes = new List<int>();

            // Unlike GeneratePoint and GeneratePolygon, this method takes no dictionary;
            // attributes come only from an attributes file.
            Dictionary<int, string[]> attributesDict = null;
            GenericParserAdapter parser = null;
            DataSet attributesDataSet = null;
            StreamReader readerAttr = null;

            // Attributes are prepared only with both a file name and field names; otherwise only
            // the fixed id fields and geometry are stored.
            if (!String.IsNullOrEmpty(attributesFileFullname) && (fieldNames != null))
            {
                string tableName = ((IDataset)featureClass).Name;

                for (int i = 0; i < fieldNames.Count; i++)
                {
                    int index = featureClass.FindField(fieldNames[i]);
                    if (index == -1)
                    {
                        throw new BaselineException(
                        String.Format(Localization.Baseline_Core.ErrorFieldNotExistInTable, fieldNames[i], tableName));
                    }

                    IField field = featureClass.Fields.get_Field(index);
                    fieldTypes.Add(field.Type);
                    fieldIndexes.Add(index);
                }

                // A sorted file is streamed line by line alongside the geometry file. Otherwise
                // the file is loaded into a dictionary, with the same out-of-memory fallback to a
                // DataSet.
                if (attributesSorted)
                {
                    readerAttr = new StreamReader( attributesFileFullname );
                }
                else
                {
                    try
                    {
                        // read attributesDict into memory
                        attributesDict = ReadAttributesInMemory(attributesFileFullname, format);
                        Baseline.Log.Info(EnumLogType.BaseLine, string.Format("Attributes file {0} read into memory ({1} lines)",
                            attributesFileFullname, attributesDict.Count));
                    }
                    catch (Exception ex)
                    {
                        if (ex is OutOfMemoryException)
                        {
                            Baseline.Log.Warn(EnumLogType.BaseLine, "Not enough memory to process attributes file " +
                            attributesFileFullname + " This will take more time to process.");
                            // read attribute lines into DataTable
                            parser = ReadAttributesInParserAdapter(format, attributesFileFullname, out attributesDataSet);
                            Baseline.Log.Info(EnumLogType.BaseLine, "Attributes parsed successfully");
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
                StreamReader sr = new StreamReader( inputFileFullName );
                string line;

                // Counts lines since the last END. A value of 1 means the line is a block header
                // (an id) or the final END of the file.
                int idx = 0;
                // Id of the last completed path. It stays empty until the first END, which is how
                // an empty file is told apart from the final END.
                string cur_id = "";
                // Id of the block being read, set at each header and copied to cur_id when the
                // block's END arrives.
                string id = "";
                // Type.Missing fills the optional before/after arguments of AddGeometry and
                // AddPoint, which appends the part or point at the end.
                object missing = System.Type.Missing;

                IFeatureCursor featureCursor = null;
                IFeatureBuffer featureBufferInsert = null;

                try
                {
                    featureCursor = featureClass.Insert(true);
                    featureBufferInsert = featureClass.CreateFeatureBuffer();
                    int counter = 0;

                    // The polyline being built. It is stored only when a header with a different
                    // id or the final END arrives, so a file without a trailing END never stores
                    // its last polyline.
                    IPolyline polyline = null;
                    IGeometryCollection polylineCollection = null;
                    IGeometry geoPath = null;

                    while ((line = sr.ReadLine()) != null)
                    {
                        idx++;

                        // Header state: the line is either the final END or the id of a new path.
                        if (idx == 1)
                        {
                            // An END in header position ends the data: with no completed path the
                            // loop just stops, otherwise the pending polyline is stored first.
                            if (String.Compare(line, "END", false) == 0)
                            {
                                // cur_id is still empty only when no path has been completed, for
                                // example when the file holds just END.
                                if (String.IsNullOrEmpty(cur_id))
                                {
                                    // empty ASC-file
                                    break;
                                }
                                else
                                {
                                    // last geometry
                                    switch (format)
                                    {
                                        // Rooster stores the id in WAARDE and the caller's type
                                        // string in TYPE; Waqua stores the id in baswaqid.
                                        case Format.Rooster:
                                            int tmp1 = Convert.ToInt32(cur_id);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("WAARDE"), tmp1);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("TYPE"), type);
                                            break;
                                        case Format.Waqua:
                                            int tmp2 = Convert.ToInt32(cur_id);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), tmp2);
                                            break;
                                        case Format.General:
                                            break;
                                    }

                                    // get attributes
                                    if (fieldNames != null)
                                    {
                                        // store attributes
                                        string[] attributes;
                                        // Attributes are looked up by cur_id in the same source
                                        // order as for points: streamed reader, dictionary, then
                                        // DataSet.
                                        if (readerAttr != null)
                                        {
                                            if (AscStreamReaderTryGetValue(Baseline, Convert.ToInt32(cur_id), out attributes, format, readerAttr))
                                                ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                        else
                                        {
                                            if (attributesDict != null)
                                            {
                                                if (attributesDict.TryGetValue(Convert.ToInt32(cur_id), out attributes))
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                            }
                                            else
                                            {
                                                if (parser != null)
                                                {
                                                    // the TryGetValue call is achieved from a cached data structure in memory,
                                                    // bit slower than above, but we have no memory left
                                                    if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(cur_id), out attributes, format))
                                                        ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                        }
                                    }

                                    // store feature
                                    if (clippingGeometry == null || !((IRelationalOperator)clippingGeometry).Disjoint(polyline))
                                    {
                                        // The buffer is reused and its attribute fields are not
                                        // cleared here, so when no attribute line matches, the
                                        // values from the previous feature remain in the buffer.
                                        featureBufferInsert.Shape = polyline;
                                        featureCursor.InsertFeature(featureBufferInsert);
                                        counter++;
                                    }

                                    if (counter > 500)
                                    {
                                        featureCursor.Flush();
                                        counter = 0;
                                    }

                                    // Stops reading; any lines after the final END are ignored.
                                    break;
                                }
                            }

                            // Waqua and Rooster headers are comma-separated with the id first;
                            // General headers hold the id in the first 10 columns.
                            switch (format)
                            {
                                case Format.Waqua: case Format.Rooster: 
                                    
                                    // assume id as first entry of the row, The rest of the row contains coordinates.
                                    string[] idArray = line.Split(new char[] { ',' });
                                    for (int j = 0; j < idArray.Length; j++)
                                    {
                                        idArray[j] = idArray[j].TrimStart(new [] { ' ' });
                                    }
                                    // Only the first column is used as the id; any further columns
                                    // on the header line are ignored.
                                    id = idArray[0].TrimStart(new [] { ' ' });
                                    break;

                                // Matches the {0,10} header written by UnGeneratePolyline.
                                case Format.General:

                                    id = line.Substring(0, 10).TrimStart(new [] { ' ' });
                                    break;
                            }
                            
                            // Consecutive blocks with the same id form one multipart polyline. For
                            // the ids 5, 5, 6 the first two paths go into feature 5, and the
                            // header 6 stores feature 5 before starting a new polyline.
                            if (String.Compare(id, cur_id, false) != 0)
                            {
                                // On the very first header cur_id is empty, so nothing is stored
                                // yet and only a new polyline is created.
                                if (!String.IsNullOrEmpty(cur_id))
                                {
                                    // new geometry
                                    switch (format)
                                    {
                                        case Format.Rooster:
                                            int tmp1 = Convert.ToInt32(cur_id);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("WAARDE"), tmp1);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("TYPE"), type);
                                            break;
                                        case Format.Waqua:
                                            int tmp2 = Convert.ToInt32(cur_id);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), tmp2);
                                            break;
                                        case Format.General:
                                            break;
                                    }

                                    if (fieldNames != null)
                                    {
                                        // store attributes
                                        string[] attributes;
                                        if (readerAttr != null)
                                        {
                                            if (AscStreamReaderTryGetValue(Baseline, Convert.ToInt32(cur_id), out attributes, format, readerAttr))
                                                ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                        else
                                        {
                                            if (attributesDict != null)
                                            {
                                                if (attributesDict.TryGetValue(Convert.ToInt32(cur_id), out attributes))
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                            }
                                            else
                                            {
                                                if (parser != null)
                                                {
                                                    // the TryGetValue call is achieved from a cached data structure in memory,
                                                    // bit slower than above, but we have no memory left
                                                    if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(cur_id), out attributes, format))
                                                        ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                        }                                           
                                    }

                                    // store feature
                                    if (clippingGeometry == null || !((IRelationalOperator)clippingGeometry).Disjoint(polyline))
                                    {
                                        featureBufferInsert.Shape = polyline;
                                        featureCursor.InsertFeature(featureBufferInsert);
                                        counter++;
                                    }

                                    if (counter > 500)
                                    {
                                        featureCursor.Flush();
                                        counter = 0;
                                    }
                                }

                                // A fresh polyline for the new id; the stored one has already been
                                // handed to the insert cursor.
                                polyline = new PolylineClass();
                                polylineCollection = polyline as IGeometryCollection;
                            }

                            // Every block, including a repeated id, gets its own path, which is
                            // added to the polyline at the block's END.
                            geoPath = new PathClass();

                        }
                        else
                        {
                            // END closes the current path and resets idx, so the next line is read
                            // as a header.
                            if (String.Compare(line, "END", false) == 0)
                            {
                                polylineCollection.AddGeometry(geoPath, ref missing, ref missing);
                                // The completed path's id becomes cur_id, which is compared with
                                // the next header to decide whether to start a new feature.
                                cur_id = id;
                                idx = 0;
                            }
                            else
                            {
                                string strX = "";
                                string strY = "";

                                // Coordinate lines: Waqua and Rooster use "x, y" with any further
                                // columns ignored; General uses two fixed 28-character columns.
                                switch (format)
                                {
                                    case Format.Waqua: case Format.Rooster:

                                        string[] pointArray = line.Split(new char[] { ',' });
                                        for (int j = 0; j < pointArray.Length; j++)
                                        {
                                            pointArray[j] = pointArray[j].TrimStart(new [] { ' ' });
                                        }
                                        // never check for id
                                        strX = pointArray[0];
                                        strY = pointArray[1];

                                        break;

                                    case Format.General:

                                        // Matches the {0,28}{1,28} coordinate lines written by
                                        // UnGeneratePolyline; the line must be at least 56
                                        // characters long.
                                        strX = line.Substring(0, 28).TrimStart(new [] { ' ' });
                                        strY = line.Substring(28, 28).TrimStart(new [] { ' ' });

                                        break;
                                }

                                // Create point
                                IPoint point = new PointClass();                                    
                                point.X = Double.Parse(strX, Baseline.EnCultureInfo);
                                point.Y = Double.Parse(strY, Baseline.EnCultureInfo);
                                IPointCollection pointCollection = geoPath as IPointCollection;
                                // Points are appended in file order, so the path keeps the
                                // direction it was written in.
                                pointCollection.AddPoint(point, ref missing, ref missing);
                            }
                        }
                    }
                    // The geometry reader is closed after the loop; the remaining inserts are
                    // flushed next.
                    sr.Close();

                    if (counter > 0)
                    {
                        featureCursor.Flush();
                    }
                }
                finally
                {
                    if (featureCursor != null)
                    {
                        if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
                    }
                    if (featureBufferInsert != null)
                    {
                        if (Marshal.IsComObject(featureBufferInsert)) Marshal.FinalReleaseComObject(featureBufferInsert);
                    }
                }
            }
            finally
            {
                // StreamReader
                if (readerAttr != null)
                {
                    readerAttr.Close();
                }

                // GenericParserAdapter
                if (parser != null)
                {
                    parser.Dispose();
                }
            }
        }


        private static void GeneratePolygon(string inputFileFullName, IFeatureClass featureClass, Format format, IGeometry clippingGeometry, 
            bool attributesSorted = false, string attributesFileFullname = null, List<string> fieldNames = null, Dictionary<int, string[]> attributesDict = null)
        {
            // Log service
            BaselineSystem Baseline = BaselineSystem.GetInstance();
            if (clippingGeometry != null)
            {
                Baseline.Log.Debug(EnumLogType.BaseLine, "Clipping geometry will be used");
            }

            List<esriFieldType> fieldTypes = new List<esriFieldType>();
            List<int> fieldIndexes = new List<int>();

            GenericParserAdapter parser = null;
            DataSet attributesDataSet = null;
            StreamReader readerAttr = null;

            // Attributes are prepared when field names come with either a file or a dictionary, as
            // in GeneratePoint.
            if ((!String.IsNullOrEmpty(attributesFileFullname) && (fieldNames != null)) || (attributesDict != null && fieldNames != null))
            {
                string tableName = ((IDataset)featureClass).Name;

                for (int i = 0; i < fieldNames.Count; i++)
                {
                    int index = featureClass.FindField(fieldNames[i]);
                    if (index == -1)
                    {
                        throw new BaselineException(
                        String.Format(Localization.Baseline_Core.ErrorFieldNotExistInTable, fieldNames[i], tableName));
                    }

                    IField field = featureClass.Fields.get_Field(index);
                    fieldTypes.Add(field.Type);
                    fieldIndexes.Add(index);
                }

                // A caller's dictionary takes precedence; the file is streamed only when it is
                // sorted and no dictionary was passed.
                if (attributesSorted && attributesDict == null)
                {
                    readerAttr = new StreamReader( attributesFileFullname );
                }
                else
                {
                    if (attributesDict == null)
                    {
                        try
                        {
                            // read attributesDict into memory
                            attributesDict = ReadAttributesInMemory(attributesFileFullname, format);
                            Baseline.Log.Info(EnumLogType.BaseLine, string.Format("Attributes file {0} read into memory ({1} lines)",
                                attributesFileFullname, attributesDict.Count));
                        }
                        catch (Exception ex)
                        {
                            // On OutOfMemoryException the attributes are read into a DataTable, as
                            // the point and polyline readers do.
                            if (ex is OutOfMemoryException)
                            {
                                Baseline.Log.Warn(EnumLogType.BaseLine, "Not enough memory to process attributes file " +
                                attributesFileFullname + " This will take more time to process.");
                                parser = ReadAttributesInParserAdapter(format, attributesFileFullname, out attributesDataSet);
                                Baseline.Log.Info(EnumLogType.BaseLine, "Attributes parsed successfully");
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
                // Same header/END state machine as GeneratePolyline, extended with -99999 hole
                // blocks that belong to the polygon being built.
                StreamReader sr = new StreamReader( inputFileFullName );
                string line;

                int idx = 0;
                // cur_id changes only when an exterior ring's END is read, so hole blocks never
                // replace it.
                string cur_id = "";
                string id = "";
                object missing = System.Type.Missing;

                IFeatureCursor featureCursor = null;
                IFeatureBuffer featureBufferInsert = null;

                try
                {
                    int counter = 0;
                    featureCursor = featureClass.Insert(true);
                    featureBufferInsert = featureClass.CreateFeatureBuffer();

                    // Built from one exterior block and every following block whose id is -99999
                    // or equal to cur_id.
                    IPolygon polygon = null;
                    IGeometryCollection polygonCollection = null;
                    IRing geoPath = null;

                    while ((line = sr.ReadLine()) != null)
                    {
                        idx++;

                        if (idx == 1)
                        {
                            // An END in header position ends the data, storing the pending polygon
                            // if at least one exterior ring was completed.
                            if (String.Compare(line, "END", false) == 0)
                            {
                                if (String.IsNullOrEmpty(cur_id))
                                {
                                    // empty ASC-file
                                    break;
                                }
                                else
                                {
                                    // last geometry
                                    switch (format)
                                    {
                                        // Only Rooster polygons are simplified before storage;
                                        // Waqua and General rings are stored as assembled.
                                        case Format.Rooster:
                                            int tmp1 = Convert.ToInt32(cur_id);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("ID"), tmp1);
                                            (polygon as ITopologicalOperator4).Simplify();
                                            break;
                                        case Format.Waqua:
                                            int tmp2 = Convert.ToInt32(cur_id);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), tmp2);
                                            break;
                                        case Format.General:
                                            break;
                                    }
                                    
                                    // get attributes
                                    if (fieldNames != null)
                                    {
                                        // store attributes
                                        string[] attributes;
                                        if (readerAttr != null)
                                        {
                                            if (AscStreamReaderTryGetValue(Baseline, Convert.ToInt32(cur_id), out attributes, format, readerAttr))
                                                ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                        else
                                        {
                                            if (attributesDict != null)
                                            {
                                                if (attributesDict.TryGetValue(Convert.ToInt32(cur_id), out attributes))
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                            }
                                            else if (parser != null)
                                            {
                                                if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(cur_id), out attributes, format))
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                            }
                                        }
                                    }

                                    // store feature
                                    if (clippingGeometry == null || !((IRelationalOperator)clippingGeometry).Disjoint(polygon))
                                    {
                                        featureBufferInsert.Shape = polygon;
                                        featureCursor.InsertFeature(featureBufferInsert);
                                        counter++;
                                    }

                                    if (counter > 500)
                                    {
                                        featureCursor.Flush();
                                        counter = 0;
                                    }

                                    break;
                                }

                            }

                            // Each format takes the id from the header line in its own layout.
                            switch (format)
                            {
                                case Format.Waqua: 
                                    // Delete the "AUTO" combination in the line.
                                    int j = line.IndexOf("AUTO");
                                    // Everything from the first "AUTO" to the end of the line is
                                    // dropped before the id is taken. For example, "12, AUTO"
                                    // becomes "12, " and gives id "12".
                                    if (j != -1)
                                    {
                                        line = line.Remove(j);
                                    }
                                                                        
                                    // Always check for the id (the string before the first comma)
                                    id = line.Split(new char[] { ',' })[0].Trim();
                                    break;
                                // Rooster headers give the text before the first comma as the id,
                                // trimmed on both sides.
                                case Format.Rooster:
                                    // RO-Data can have id's as first entry of the row, The rest of the row contains coordinates.
                                    id = line.Split(new char[] { ',' })[0].Trim();
                                    break;
                                // Matches the {0,10} header written by UnGeneratePolygon.
                                case Format.General:

                                    id = line.Substring(0, 10).TrimStart(new [] { ' ' });

                                    break;
                            }

                            // A hole header (-99999) or a repeated id extends the current polygon;
                            // any other id stores it and starts a new one. For the headers 7,
                            // -99999, 7, 9, the first three rings form polygon 7, and 9 stores it.
                            if ((String.Compare(id, "-99999", false) != 0) && (String.Compare(id, cur_id, false) != 0))
                            {
                                // Empty cur_id means this is the first exterior ring, so there is
                                // no previous polygon to store.
                                if (!String.IsNullOrEmpty(cur_id))
                                {
                                    // new geometry
                                    switch (format)
                                    {
                                        case Format.Rooster:
                                            int tmp1 = Convert.ToInt32(cur_id);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("ID"), tmp1);
                                            (polygon as ITopologicalOperator4).Simplify();
                                            break;
                                        case Format.Waqua:
                                            int tmp2 = Convert.ToInt32(cur_id);
                                            featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), tmp2);
                                            break;
                                        case Format.General:
                                            break;
                                    }

                                    // get attributes
                                    if (fieldNames != null)
                                    {
                                        // store attributes
                                        string[] attributes;
                                        if (readerAttr != null)
                                        {
                                            if (AscStreamReaderTryGetValue(Baseline, Convert.ToInt32(cur_id), out attributes, format, readerAttr))
                                                ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                        else
                                        {
                                            if (attributesDict != null)
                                            {
                                                if (attributesDict.TryGetValue(Convert.ToInt32(cur_id), out attributes))
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                            }
                                            else if (parser != null)
                                            {
                                                if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(cur_id), out attributes, format))
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                            }
                                        }
                                    }

                                    // store feature
                                    if (clippingGeometry == null || !((IRelationalOperator)clippingGeometry).Disjoint(polygon))
                                    {
                                        featureBufferInsert.Shape = polygon;
                                        featureCursor.InsertFeature(featureBufferInsert);
                                        counter++;
                                    }

                                    if (counter > 500)
                                    {
                                        featureCursor.Flush();
                                        counter = 0;
                                    }
                                }
                                // A fresh polygon for the new id; the ring started below becomes
                                // its first ring.
                                polygon = new PolygonClass();
                                polygonCollection = polygon as IGeometryCollection;
                            }

                            // Every block gets a new ring, hole or exterior alike.
                            geoPath = new RingClass();

                        }
                        else
                        {
                            // END closes the ring, adds it to the polygon and resets idx, so the
                            // next line is read as a header.
                            if (String.Compare(line, "END", false) == 0)
                            {
                                // Only Waqua exterior rings are reversed; holes (-99999) and the
                                // rings of other formats keep the orientation they have in the
                                // file.
                                if ((format == Format.Waqua) && (String.Compare(id, "-99999", false) != 0))
                                {
                                    // .asc files (WAQUA) do contain anticlockwise fill positions. Gen-files (RO), shp-files do not contain anticlockwise fill positions.
                                    geoPath.ReverseOrientation();
                                }

                                // Rings are added in file order, so each hole follows its exterior
                                // ring in the polygon's geometry collection.
                                polygonCollection.AddGeometry(geoPath, ref missing, ref missing);

                                // Keeps the owning polygon's id as cur_id across its holes, so a
                                // header with the same id after a hole still extends that polygon.
                                if (String.Compare(id, "-99999", false) != 0)
                                    cur_id = id;

                                // The next line is treated as a header again.
                                idx = 0;
                            }
                            else
                            {
                                string strX = "";
                                string strY = "";

                                switch (format)
                                {
                                    // Coordinates are the first two comma-separated columns;
                                    // further columns are ignored.
                                    case Format.Waqua: case Format.Rooster:

                                        string[] pointArray = line.Split(new char[] { ',' });
                                        for (int j = 0; j < pointArray.Length; j++)
                                        {
                                            pointArray[j] = pointArray[j].TrimStart(new [] { ' ' });
                                        }
                                        strX = pointArray[0];
                                        strY = pointArray[1];

                                        break;

                                    case Format.General:

                                        // Fixed-width columns matching the coordinate lines of
                                        // UnGeneratePolygon.
                                        strX = line.Substring(0, 28).TrimStart(new [] { ' ' });
                                        strY = line.Substring(28, 28).TrimStart(new [] { ' ' });

                                        break;
                                }

                                // Create point
                                IPoint point = new PointClass();
                                point.X = Double.Parse(strX, Baseline.EnCultureInfo);
                                point.Y = Double.Parse(strY, Baseline.EnCultureInfo);
                                IPointCollection pointCollection = geoPath as IPointCollection;
                                pointCollection.AddPoint(point, ref missing, ref missing);
                            }
                        }
                    }

                    // The geometry reader is closed after the loop; the remaining inserts are
                    // flushed next.
                    sr.Close();

                    if (counter > 0)
                    {
                        featureCursor.Flush();
                    }
                }
                finally
                {
                    if (featureCursor != null)
                    {
                        if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
                    }
                    if (featureBufferInsert != null)
                    {
                        if (Marshal.IsComObject(featureBufferInsert)) Marshal.FinalReleaseComObject(featureBufferInsert);
                    }
                }
            }
            finally
            {
                // StreamReader
                if (readerAttr != null)
                {
                    readerAttr.Close();
                }

                // GenericParserAdapter
                if (parser != null)
                {
                    parser.Dispose();
                }
            }

        }


        /// <summary>
        /// Writes every attribute field in General format, which puts the id at the start of the
        /// line.
        /// </summary>
        private static void UnGenerateAttributes(int id, IFeature feature, StreamWriter swAttributes)
        {
            UnGenerateAttributes(id, feature, swAttributes, Format.General);
        }

        /// <summary>
        /// Writes one attribute line for a feature. The id is written only in General format,
        /// followed by every field except OID, geometry and any field whose name starts with
        /// "shape" in any letter case.
        /// </summary>
        private static void UnGenerateAttributes(int id, IFeature feature, StreamWriter swAttributes, Format format)
        {
            BaselineSystem Baseline = BaselineSystem.GetInstance();
            
            // Waqua lines start directly with the first attribute value.
            if (format == Format.General)
            {
                swAttributes.Write(string.Format("{0},", id));
            }

            // Fields are written in the feature's field order, which sets the column order a
            // reader expects in fieldNames.
            for (int j = 0; j < feature.Fields.FieldCount; j++)
            {
                IField field = feature.Fields.get_Field(j);

                // The name test drops derived fields such as Shape_Length as well as the shape
                // field itself.
                if (!field.Name.StartsWith( "shape", StringComparison.OrdinalIgnoreCase))
                {
                    string str;

                    // OID and geometry fields are skipped by continue, which moves on to the next
                    // field without writing a value or a comma.
                    switch (field.Type)
                    {
                        case esriFieldType.esriFieldTypeOID: continue; // Always done in UnGenerate
                        case esriFieldType.esriFieldTypeGeometry: continue;
                        case esriFieldType.esriFieldTypeSingle:
                        case esriFieldType.esriFieldTypeDouble:
                            // "N2" groups digits with EnCultureInfo's group separator, which is
                            // empty, so 1234.5 becomes "1234.50" and the comma-splitting readers
                            // see a single column.
                            str = Convert.ToDouble(feature.get_Value(j)).ToString("N2", Baseline.EnCultureInfo);
                            break;
                        // Strings are wrapped in single quotes, which the quote-aware readers
                        // treat as one column even when the text contains commas.
                        case esriFieldType.esriFieldTypeString:
                            str = string.Format("'{0}'", feature.get_Value(j));
                            break;
                        default:
                            str = string.Format("{0}", feature.get_Value(j));
                            break;
                    }

                    // The comma is left out only after the last field index. If that last field is
                    // skipped, such as a trailing Shape field, the line ends with a comma: fields
                    // OID, NAME, Shape give "5,'x',".
                    if (j == feature.Fields.FieldCount - 1)
                    {
                        swAttributes.Write(str);
                    }
                    else
                    {
                        swAttributes.Write( str + "," );
                    }
                }
            }
            // Ends the line after all fields, so one feature always gives exactly one line.
            swAttributes.Write(swAttributes.NewLine);
        }

        /// <summary>
        /// Writes only the named fields in General format, with the id at the start of the line.
        /// </summary>
        private static void UnGenerateAttributes(int id, IFeature feature, StreamWriter swAttributes, List<string> attributeNames)
        {
            UnGenerateAttributes(id, feature, swAttributes, attributeNames, Format.General);
        }

        /// <summary>
        /// Builds the line in a StringBuilder, appending a comma after every value and then
        /// removing the last character.
        /// </summary>
        private static void UnGenerateAttributes(int id, IFeature feature, StreamWriter swAttributes, List<string> attributeNames, Format format)
        {
            BaselineSystem Baseline = BaselineSystem.GetInstance();

            // In General format the id comes first, for example "12,".
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (format == Format.General)
            {
                sb.AppendFormat("{0},", id);
            }

            foreach (string str in attributeNames)
            {
                // Names that are not fields of the feature are skipped without an error, so the
                // line can have fewer columns than attributeNames.
                int j = feature.Fields.FindField(str);
                if (j != -1)
                {
                    IField field = feature.Fields.get_Field(j);

                    string fstr;
                    // The route id field is written as its plain value, without quotes or number
                    // formatting, whatever its field type.
                    if (string.Compare(field.Name, DataProtocol.RouteFeatClsProps.RouteIdFieldName, false) == 0)
                    {
                        fstr = string.Format("{0}", feature.get_Value(j));
                    }
                    else
                    {
                        switch (field.Type)
                        {
                            case esriFieldType.esriFieldTypeOID: continue; // Always done in UnGenerate
                            case esriFieldType.esriFieldTypeGeometry: continue;
                            case esriFieldType.esriFieldTypeSingle:
                            case esriFieldType.esriFieldTypeDouble:
                                // Null values are written as "0.000000", so every float column
                                // holds a number that Double.Parse can read back.
                                object pl = feature.get_Value(j);
                                // In contrast to most of the Generate* methods, we need special treatment for DBNull here
                                if (pl == null || pl.Equals(System.DBNull.Value))
                                {
                                    fstr = "0.000000";
                                }
                                else
                                {
                                    // "N6" groups digits with the same empty separator, so
                                    // 1234567.5 becomes "1234567.500000" and stays one column.
                                    fstr = Convert.ToDouble(pl).ToString("N6", Baseline.EnCultureInfo);
                                }
                                break;
                            case esriFieldType.esriFieldTypeString:
                                fstr = string.Format("'{0}'", feature.get_Value(j));
                                break;
                            default:
                                fstr = string.Format("{0}", feature.get_Value(j));
                                break;
                        }
                    }
                    // Every value is followed by a comma, including the last; the trailing one is
                    // removed below.
                    sb.AppendFormat("{0},", fstr);
                }
            }

            // Removes the trailing comma. In Waqua format with no matching names the builder is
            // empty, and Remove(-1, 1) throws.
            sb.Remove(sb.Length - 1, 1);
            // WriteLine ends the line, matching the one-line-per-feature layout of the other
            // overload.
            swAttributes.WriteLine(sb.ToString());
        }
        #endregion Private Members
    }
}
