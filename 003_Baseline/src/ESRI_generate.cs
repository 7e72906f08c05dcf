/*
 * Moves geometry and attributes between ArcGIS feature classes or tables and text exchange files:
 * a .gen coordinate file of id headers, coordinate lines and END terminators, and a
 * comma-separated .asc attribute file. The UnGenerate methods walk a recycling search cursor over
 * the features and write E14-formatted coordinates using the culture from the BaselineSystem
 * singleton, which also supplies the log. The Generate methods read a coordinate file line by line
 * and build points, polylines or polygons, then insert them through a buffered insert cursor that
 * is flushed in batches. Attributes are looked up by id from one of three sources: a sequential
 * reader, an in-memory dictionary, or a GenericParser DataSet used when the dictionary runs out of
 * memory. The Format value selects column layout, header skipping, id handling and target field
 * names, and search and insert cursors are released with FinalReleaseComObject in finally blocks.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Text.RegularExpressions;
using System.Data;
using Baseline.Localization;
using GenericParsing;
using GenericParsing.FieldTypes;

namespace Baseline
{
    /// <summary>
    /// Holds only static members and no fields, so its methods share no state apart from the
    /// BaselineSystem singleton that several of them fetch.
    /// </summary>
    public class ESRI_generate
    {
        /// <summary>
        /// Chooses the text layout for reading and writing. Bascon and Waqview attribute files
        /// start with a header line that is skipped, and Bascon attribute rows lose their leading
        /// id column before mapping. Waqua writes the id to a baswaqid field, and Rooster writes it
        /// to ID for points and polygons or to WAARDE for polylines. Generate3d reads
        /// column-aligned coordinates with Z for points and polylines, and General puts the id
        /// first in written ASC lines.
        /// </summary>
        public enum Format
        {
            /// <summary>
            /// sil data type
            /// </summary>
            Bascon,
            /// <summary>
            /// sil data type with header
            /// </summary>
            Waqview,
            /// <summary>
            /// sil data type + baswaqid column
            /// </summary>
            Waqua,
            /// <summary>
            /// sil data type + ID Waarde Type columns
            /// </summary>
            Rooster,
            /// <summary>
            /// sil data type with Z values
            /// </summary>
            Generate3d,
            /// <summary>
            /// id column plus sil data
            /// </summary>
            General
        };

        #region Exported functions

        /// <summary>
        /// UnGenerate geometries contained in a featureclass [inputFeatureclass]. UnGenerate X-Y coordinates of the rings and arcs
        /// that make up the partitions to ESRI GEN file [.gen]. Unless specified in [attributeNames] all fields, except shape fields,will be UnGenerated
        /// to accompanied ASC file [.asc] file. The sequential order of the geometries is maintained and determines the output file name and sequence: e.g.
        /// if the first featureclass feature is in the first geometry set, then the output geometry file name will be = <see cref="IFeatureClass.AliasName"/>.gen
        /// </summary>
        /// <param name="inputFeatureClass">The input featureclass.</param>
        /// <param name="idFieldName">ID or Number column name.</param>
        /// <param name="outputPath">UnGenerated files output path.</param>
        /// <param name="fileName">The <see cref="file name/>.</param>
        /// <param name="includeAttributes">Indicates whether table attributes must be UnGenerated.</param>
        public static void UnGenerate (IFeatureClass inputFeatureClass, string idFieldName, string outputPath, string fileName, bool includeAttributes)
        {
            // The folder, including any missing parents, is created before any writer opens a file
            // in it; otherwise the StreamWriter constructor would fail on a missing directory.
            DirectoryInfo outputDirInfo = new DirectoryInfo(outputPath);
            if (!outputDirInfo.Exists)
            {
                outputDirInfo.Create();
            }
            // Only point, polyline and polygon feature classes are written; any other shape type,
            // such as multipoint, leaves the new folder empty and returns without an error.
            switch ((esriGeometryType)inputFeatureClass.ShapeType)
            {
                case esriGeometryType.esriGeometryPoint:
                    // A null attribute list selects the per-feature writer that outputs every
                    // non-shape field, preceded by the id, to the ASC file.
                    UnGeneratePoint(inputFeatureClass, idFieldName, outputPath, fileName, includeAttributes, null);
                    break;
                case esriGeometryType.esriGeometryPolyline:
                    UnGeneratePolyline(inputFeatureClass, idFieldName, outputPath, fileName, includeAttributes, null);
                    break;
                case esriGeometryType.esriGeometryPolygon:
                    // Polygons take no id field, because the polygon writer uses each feature's
                    // ObjectID as the block id.
                    UnGeneratePolygon(inputFeatureClass, outputPath, fileName, includeAttributes, null);
                    break;
            }
        }

        /// <summary>
        /// UnGenerate point geometries contained in a featureclass [inputFeatureclass]. UnGenerate X-Y coordinates of
        /// the points to ESRI GEN file [.gen]. If the <see cref="attributeNames"/> parameter is not null, the attributes
        /// specified in <see cref="attributeNames"/> of the specified features are UnGenerated in an ESRI ASC file [.asc].
        /// The sequential order of the geometries is maintained and determines the output file name and sequence: e.g.
        /// if the first featureclass feature is in the first geometry set, then the output geometry file name will be = <see cref="IFeatureClass.AliasName"/>_p.gen
        /// </summary>
        /// <param name="inputFeatureClass">The input featureclass</param>
        /// <param name="idFieldName">ID or Number column name.</param>
        /// <param name="outputPath">UnGenerated files output path.</param>
        /// <param name="fileName">The <see cref="file name/>.</param>
        /// <param name="includeAttributes">Indicates whether table attributes must be UnGenerated.</param>
        /// <param name="attributeNames">If <value>null</value> all fields are UnGenerated to accompanied ASC file [.asc] file, except shape fields.
        /// If not <value>null</value> supplied the selected fields non-null fields are UnGenerated to ASC file [.asc].</param>
        public static void UnGeneratePoint(IFeatureClass inputFeatureClass, string idFieldName, string outputPath, string fileName, bool includeAttributes, List<string> attributeNames)
        {
            string unGenFileFullName;
            string ascFileFullName;
            // The produced file names are discarded; callers that need them use the overload with
            // out parameters.
            UnGeneratePoint(inputFeatureClass, idFieldName, outputPath, fileName, includeAttributes, attributeNames, out unGenFileFullName, out ascFileFullName);
        }

        /// <summary>
        /// UnGenerate point geometries contained in a featureclass [inputFeatureclass]. UnGenerate X-Y coordinates of
        /// the points to ESRI GEN file [.gen]. If the <see cref="attributeNames"/> parameter is not null, the attributes
        /// specified in <see cref="attributeNames"/> of the specified features are UnGenerated in an ESRI ASC file [.asc].
        /// The sequential order of the geometries is maintained and determines the output file name and sequence: e.g.
        /// if the first featureclass feature is in the first geometry set, then the output geometry file name will be = <see cref="IFeatureClass.AliasName"/>_p.gen
        /// </summary>
        /// <param name="inputFeatureClass">The input featureclass</param>
        /// <param name="idFieldName">ID or Number column name.</param>
        /// <param name="outputPath">UnGenerated files output path.</param>
        /// <param name="fileName">The <see cref="file name/>.</param>
        /// <param name="includeAttributes">Indicates whether table attributes must be UnGenerated.</param>
        /// <param name="attributeNames">If <value>null</value> all fields are UnGenerated to accompanied ASC file [.asc] file, except shape fields.
        /// If not <value>null</value> supplied the selected fields non-null fields are UnGenerated to ASC file [.asc].</param>
        /// <param name="unGenFileFullName">Full path and name of the gen file</param>
        /// <param name="ascFileFullName">Full path and name of the asc file if idAddAttributes is true</param>
        public static void UnGeneratePoint(IFeatureClass inputFeatureClass, string idFieldName, string outputPath, string fileName, bool includeAttributes, List<string> attributeNames, out string unGenFileFullName, out string ascFileFullName)
        {
            // A recycling cursor without a query filter visits every feature. Because it is
            // recycling, the same feature object is refilled on each NextFeature, so no feature
            // reference is kept past its iteration. The cursor is handed over to the called
            // overload, which releases it.
            UnGeneratePoint(inputFeatureClass.Search(null, true), inputFeatureClass.AliasName, idFieldName, outputPath, fileName, includeAttributes, attributeNames, out unGenFileFullName, out ascFileFullName);
        }

        /// <summary>
        /// Accepts any cursor the caller made, for example a filtered one, and takes ownership of
        /// it: the finally block releases the COM object, so the caller must not use the cursor
        /// after this returns or throws. The alias name only serves for default file names and
        /// error messages.
        /// </summary>
        public static void UnGeneratePoint(IFeatureCursor featureCursor, string inputFeatureClassAliasName, string idFieldName, string outputPath, string fileName, bool includeAttributes, List<string> attributeNames, out string unGenFileFullName, out string ascFileFullName)
        {
            // The singleton's CustomCultureInfo sets the decimal separator of the written
            // coordinates, and the Generate readers parse them back with the same culture.
            BaselineSystem baseline = BaselineSystem.GetInstance();

            string unGenFileName;
            string assFileName = null;
            StreamWriter swGen = null;
            StreamWriter swAttributes = null;
            try
            {
                // UnGenerate point geometry
                if (string.IsNullOrEmpty(fileName))
                {
                    // Without a file name the feature class alias is used, so alias Wells gives
                    // Wells_p.gen in outputPath. The _p suffix marks point output; the polyline
                    // and polygon writers use _l and _v.
                    unGenFileName = Path.Combine(outputPath, inputFeatureClassAliasName + "_p" + ".gen");
                }
                else
                {
                    unGenFileName = Path.Combine(outputPath, fileName + "_p" + ".gen");
                }
                // The StreamWriter constructor creates the file or overwrites an existing one, so
                // an earlier export with the same name is replaced.
                swGen = new StreamWriter(unGenFileName);
                if (includeAttributes)
                {
                    // UnGenerate attributes
                    if (string.IsNullOrEmpty(fileName))
                    {
                        // The ASC file shares the GEN file's base name and suffix, e.g. obs_p.asc
                        // next to obs_p.gen, so the two are paired by name.
                        assFileName = Path.Combine(outputPath, inputFeatureClassAliasName + "_p" + ".asc");
                    }
                    else
                    {
                        assFileName = Path.Combine(outputPath, fileName + "_p" + ".asc");
                    }
                    swAttributes = new StreamWriter(assFileName);
                }

                IFeature currentFeature = featureCursor.NextFeature();
                while (currentFeature != null)
                {
                    int id;
                    // Without an id field the ObjectID serves as id. Otherwise the field value
                    // goes through Convert.ToInt32, which rounds a double such as 12.5 to the even
                    // integer 12 rather than truncating it, and throws on a null value.
                    if (string.IsNullOrEmpty(idFieldName))
                    {
                        id = currentFeature.OID;
                    }
                    else
                    {
                        id = Convert.ToInt32(currentFeature.get_Value(featureCursor.FindField(idFieldName)));
                    }

                    //UG Geometry & attributes
                    if (includeAttributes)
                    {
                        // Attributes are written before the shape is checked, so when the
                        // empty-shape check below throws, the ASC file already holds that
                        // feature's line and is closed with it in the finally block.
                        if (attributeNames != null)
                        {
                            UnGenerateAttributes(id, currentFeature, swAttributes, attributeNames);
                        }
                        else
                        {
                            UnGenerateAttributes(id, currentFeature, swAttributes);
                        }
                    }

                    // The cast gives null both for a missing shape and for a non-point shape, and
                    // either case stops the export.
                    IPoint p = currentFeature.Shape as IPoint;
                    if (p == null)
                        throw new BaselineException(string.Format("Unexpected error, feature with id {0} from '{1}' has an empty shape",id,inputFeatureClassAliasName));
                    // An empty point stops the whole export in every branch. The LOC_ERROR field,
                    // when present and not equal to no error ignoring case, only supplies a more
                    // specific localized message.
                    if (p.IsEmpty)
                    {
                        int locIndex = featureCursor.FindField("LOC_ERROR");
                        if (locIndex >= 0)
                        {
                            var locError = Convert.ToString(currentFeature.get_Value(locIndex));
                            if (!locError.Equals("no error", StringComparison.InvariantCultureIgnoreCase))
                                throw new BaselineException(string.Format(Baseline_Core.ErrorGeneratePointIsEmpty, id, inputFeatureClassAliasName, locError));
                            else
                                throw new BaselineException(string.Format("Unexpected error, feature with id {0} from featureclass '{1}' has an empty geometry", id, inputFeatureClassAliasName));
                        }
                        else
                            throw new BaselineException(string.Format("Unexpected error, feature with id {0} from featureclass '{1}' has an empty geometry", id, inputFeatureClassAliasName));
                    }
                    // E14 gives one digit before the separator, 14 after it and a three-digit
                    // exponent, e.g. 49481.5 becomes 4.94815000000000E+004 with a point separator.
                    // The 21-character result, 22 with a minus sign, fits the 28-character columns
                    // below.
                    string x = p.X.ToString("E14", baseline.CustomCultureInfo);
                    string y = p.Y.ToString("E14", baseline.CustomCultureInfo);

                    // Each point becomes one 66-character line: the id right-aligned in 10
                    // columns, then X and Y right-aligned in 28 columns each. This is exactly the
                    // layout the General point reader slices with Substring(10, 28) and
                    // Substring(38, 28).
                    swGen.WriteLine("{0,10}{1,28}{2,28}", id, x, y);
                    currentFeature = featureCursor.NextFeature();
                }
                // A point file holds a single END after the last point, not one per point.
                swGen.WriteLine("END");
            }
            finally
            {
                // The finally block runs on success and failure alike: it releases the cursor and
                // closes both writers, which flushes whatever was written so far.
                if (featureCursor != null)
                    if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
                if (swGen != null)
                    swGen.Close();
                if (includeAttributes)
                {
                    if (swAttributes != null)
                        swAttributes.Close();
                }
            }
            // The out values are assigned only after a normal finish; an exception leaves the
            // method before they are set.
            unGenFileFullName = unGenFileName;
            ascFileFullName = assFileName;
        }

        /// <summary>
        /// UnGenerate polyline geometries contained in a featureclass [inputFeatureclass]. UnGenerate X-Y coordinates of
        /// multipoint polylines to ESRI GEN file [.gen]. If the <see cref="attributeNames"/> parameter is not null, the attributes
        /// specified in <see cref="attributeNames"/> of the specified features are UnGenerated in an ESRI ASC file [.asc].
        /// The sequential order of the geometries is maintained and determines the output file name and sequence: e.g.
        /// if the first featureclass feature is in the first geometry set, then the output geometry file name will be = <see cref="IFeatureClass.AliasName"/>_l.gen
        /// </summary>
        /// <param name="inputFeatureClass">The input featureclass</param>
        /// <param name="idFieldName">ID or Number column name.</param>
        /// <param name="outputPath">UnGenerated files output path.</param>
        /// <param name="fileName">The <see cref="file name/>.</param>
        /// <param name="includeAttributes">Indicates whether table attributes must be UnGenerated.</param>
        /// <param name="attributeNames">If <value>null</value> all fields are UnGenerated to accompanied ASC file [.asc] file, except shape fields.
        /// If not <value>null</value> supplied the selected fields non-null fields are UnGenerated to ASC file [.asc].</param>
        public static void UnGeneratePolyline(IFeatureClass inputFeatureClass, string idFieldName, string outputPath, string fileName, bool includeAttributes, List<string> attributeNames)
        {
            string unGenFileFullName;
            string ascFileFullName;
            // As in the point wrapper, the produced file names are dropped.
            UnGeneratePolyline(inputFeatureClass, idFieldName, outputPath, fileName, includeAttributes, attributeNames, out unGenFileFullName, out ascFileFullName);
        }

        /// <summary>
        /// UnGenerate polyline geometries contained in a featureclass [inputFeatureclass]. UnGenerate X-Y coordinates of
        /// multipoint polylines to ESRI GEN file [.gen]. If the <see cref="attributeNames"/> parameter is not null, the attributes
        /// specified in <see cref="attributeNames"/> of the specified features are UnGenerated in an ESRI ASC file [.asc].
        /// The sequential order of the geometries is maintained and determines the output file name and sequence: e.g.
        /// if the first featureclass feature is in the first geometry set, then the output geometry file name will be = <see cref="IFeatureClass.AliasName"/>_l.gen
        /// </summary>
        /// <param name="inputFeatureClass">The input featureclass</param>
        /// <param name="idFieldName">ID or Number column name.</param>
        /// <param name="outputPath">UnGenerated files output path.</param>
        /// <param name="fileName">The <see cref="file name/>.</param>
        /// <param name="includeAttributes">Indicates whether table attributes must be UnGenerated.</param>
        /// <param name="attributeNames">If <value>null</value> all fields are UnGenerated to accompanied ASC file [.asc] file, except shape fields.
        /// If not <value>null</value> supplied the selected fields non-null fields are UnGenerated to ASC file [.asc].</param>
        /// <param name="unGenFileFullName">Full path and name of the gen file</param>
        /// <param name="ascFileFullName">Full path and name of the asc file if idAddAttributes is true</param>
        public static void UnGeneratePolyline(IFeatureClass inputFeatureClass, string idFieldName, string outputPath, string fileName, bool includeAttributes, List<string> attributeNames, out string unGenFileFullName, out string ascFileFullName)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();
            IFeatureCursor featureCursor = null;
            string unGenFileName;
            string assFileName = null;
            try
            {
                // UnGenerate polyline geomtery
                if (string.IsNullOrEmpty(fileName))
                {
                    unGenFileName = Path.Combine(outputPath, inputFeatureClass.AliasName + "_l" + ".gen");
                }
                else
                {
                    unGenFileName = Path.Combine(outputPath, fileName + "_l" + ".gen");
                }

                StreamWriter swGen = new StreamWriter(unGenFileName);

                StreamWriter swAttributes = null;
                if (includeAttributes)
                {
                    // UnGenerate attributes
                    if (string.IsNullOrEmpty(fileName))
                    {
                        assFileName = Path.Combine(outputPath, inputFeatureClass.AliasName + "_l" + ".asc");
                    }
                    else
                    {
                        assFileName = Path.Combine(outputPath, fileName + "_l" + ".asc");
                    }
                    swAttributes = new StreamWriter(assFileName);
                }

                IQueryFilter filter = null;
                // A null filter with a recycling cursor reads every feature; the cursor is
                // released in the finally block below.
                featureCursor = inputFeatureClass.Search(filter, true);

                IFeature currentFeature = featureCursor.NextFeature();
                while (currentFeature != null)
                {
                    int id;
                    if (string.IsNullOrEmpty(idFieldName))
                    {
                        id = currentFeature.OID;
                    }
                    else
                    {
                        id = Convert.ToInt32(currentFeature.get_Value(featureCursor.FindField(idFieldName)));
                    }

                    // Each path of a multipart polyline is written as its own block under the same
                    // id, so a feature with three paths yields three GEN blocks. GeneratePolyline
                    // joins consecutive blocks with equal ids back into one multipart feature.
                    IGeometryCollection mpPolyline = (currentFeature.Shape as IPolyline) as IGeometryCollection;
                    for (int i = 0; i < mpPolyline.GeometryCount; i++)
                    {
                        // attributes
                        if (includeAttributes)
                        {
                            // The attribute line is repeated once per path, so ASC lines
                            // correspond one-to-one with GEN blocks rather than with features.
                            if (attributeNames != null)
                            {
                                UnGenerateAttributes(id, currentFeature, swAttributes, attributeNames);
                            }
                            else
                            {
                                UnGenerateAttributes(id, currentFeature, swAttributes);
                            }
                        }

                        // UG geometry
                        swGen.WriteLine(string.Format("{0,10}", id));
                        // A part that is not a point collection still gets its id line and END,
                        // which produces an empty block.
                        IPointCollection pointCollection = mpPolyline.get_Geometry(i) as IPointCollection;
                        if (pointCollection != null)
                        {
                            for (int j = 0; j < pointCollection.PointCount; ++j)
                            {
                                IPoint point = pointCollection.get_Point(j);
                                string x = point.X.ToString("E14", baseline.CustomCultureInfo);
                                string y = point.Y.ToString("E14", baseline.CustomCultureInfo);
                                // Vertex lines carry only X and Y in two 28-character columns, 56
                                // characters in all, matching the General polyline reader's
                                // Substring(0, 28) and Substring(28, 28).
                                swGen.WriteLine(string.Format("{0,28}{1,28}", x, y));
                            }
                        }

                        // END closes each part, and a second END after the last feature marks the
                        // end of the file. For example, id 7 with one path gives the right-aligned
                        // 7, its vertex lines, END, then the closing END.
                        swGen.WriteLine("END");
                    }
                    currentFeature = featureCursor.NextFeature();
                }
                swGen.WriteLine("END");
                swGen.Close();
                if (includeAttributes)
                {
                    // The attribute writer exists only when includeAttributes is set, so it is
                    // closed under the same condition.
                    swAttributes.Close();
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
            ascFileFullName = assFileName;
        }

        /// <summary>
        /// UnGenerate polygon geometries contained in a featureclass [inputFeatureclass]. UnGenerate X-Y coordinates of the exterior/exclave 
        /// and interior/enclave rings that make up the partitions to ESRI GEN file [.gen]. If the <see cref="attributeNames"/> parameter is not null, the attributes
        /// specified in <see cref="attributeNames"/> of the specified features are UnGenerated in an ESRI ASC file [.asc].
        /// The sequential order of the geometries is maintained and determines the output file name and sequence: e.g.
        /// if the first featureclass feature is in the first geometry set, then the output geometry file name will be = <see cref="IFeatureClass.AliasName"/>_v.gen
        /// </summary>
        /// <param name="inputFeatureClass">The input featureclass</param>
        /// <param name="outputPath">UnGenerated files output path.</param>
        /// <param name="fileName">The <see cref="file name/>.</param>
        /// <param name="includeAttributes">Indicates whether table attributes must be UnGenerated.</param>
        /// <param name="attributeNames">If <value>null</value> all fields are UnGenerated to accompanied ASC file [.asc] file, except shape fields.
        /// If not <value>null</value> supplied the selected fields non-null fields are UnGenerated to ASC file [.asc].</param>
        /// <param name="unGenFileFullName">Full path and name of the gen file</param>
        /// <param name="ascFileFullName">Full path and name of the asc file if idAddAttributes is true</param>
        public static void UnGeneratePolygon(IFeatureClass inputFeatureClass, string outputPath, string fileName, bool includeAttributes, List<string> attributeNames, out string unGenFileFullName, out string ascFileFullName)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            IFeatureCursor featureCursor = null;
            string unGenFileName;
            string assFileName = null;
            try
            {
                // UG POLYGON geometries
                if (string.IsNullOrEmpty(fileName))
                {
                    // The _v suffix marks polygon output; when fileName is given, the alias is not
                    // used.
                    unGenFileName = Path.Combine(outputPath, inputFeatureClass.AliasName + "_v" + ".gen");
                }
                else
                {
                    unGenFileName = Path.Combine(outputPath, fileName + "_v" + ".gen");
                }
                StreamWriter swGen = new StreamWriter(unGenFileName);

                StreamWriter swAttributes = null;
                if (includeAttributes)
                {
                    // UnGenerate attributes
                    if (string.IsNullOrEmpty(fileName))
                    {
                        assFileName = Path.Combine(outputPath, inputFeatureClass.AliasName + "_v" + ".asc");
                    }
                    else
                    {
                        assFileName = Path.Combine(outputPath, fileName + "_v" + ".asc");
                    }
                    swAttributes = new StreamWriter(assFileName);
                }
                IQueryFilter filter = null;
                featureCursor = inputFeatureClass.Search(filter, true);

                IFeature currentFeature = featureCursor.NextFeature();
                while (currentFeature != null)
                {
                    if (includeAttributes)
                    {
                        if (attributeNames != null)
                        {
                            // Polygons use the ObjectID as id for both the ASC line and the GEN
                            // headers, and one attribute line is written per feature, not per
                            // ring.
                            UnGenerateAttributes(currentFeature.OID, currentFeature, swAttributes, attributeNames);
                        }
                        else
                        {
                            UnGenerateAttributes(currentFeature.OID, currentFeature, swAttributes);
                        }
                    }
                    // ExteriorRingBag lists the outer rings of a multipart polygon. Each outer
                    // ring becomes a block headed by the ObjectID, followed by blocks for its own
                    // holes.
                    IPolygon4 mpPolygon = currentFeature.Shape as IPolygon4;
                    IGeometryCollection exteriorRingBag = mpPolygon.ExteriorRingBag as IGeometryCollection;

                    for (int i = 0; i < exteriorRingBag.GeometryCount; i++)
                    {
                        swGen.WriteLine(string.Format("{0,10}", currentFeature.OID));

                        // 1st (exterior) Ring
                        IGeometry firstRing = exteriorRingBag.get_Geometry(i);
                        IPointCollection exteriorPointCollection = firstRing as IPointCollection;
                        for (int j = 0; j < exteriorPointCollection.PointCount; j++)
                        {
                            IPoint point = exteriorPointCollection.get_Point(j);
                            string x = point.X.ToString("E14", baseline.CustomCultureInfo);
                            string y = point.Y.ToString("E14", baseline.CustomCultureInfo);
                            swGen.WriteLine(string.Format("{0,28}{1,28}", x, y));
                        }
                        // An outer ring without points gets no END, while every hole block below
                        // ends with END whatever its point count.
                        if (exteriorPointCollection.PointCount > 0)
                        {
                            swGen.WriteLine("END");
                        }

                        // Interior Ring(s)
                        IGeometryCollection interiorRingBag = mpPolygon.get_InteriorRingBag(firstRing as IRing) as IGeometryCollection;
                        // get_InteriorRingBag returns only the holes of this outer ring, so holes
                        // are written right after the ring that contains them.
                        for (int j = 0; j < interiorRingBag.GeometryCount; j++)
                        {
                            // A hole block is headed by -99999 right-aligned in 10 columns instead
                            // of an id. GeneratePolygon recognises this marker and adds the ring
                            // to the current polygon without starting a new feature.
                            swGen.WriteLine(string.Format("{0,10}", "-99999"));
                            IPointCollection interiorPointCollection = interiorRingBag.get_Geometry(j) as IPointCollection;
                            for (int k = 0; k < interiorPointCollection.PointCount; ++k)
                            {
                                IPoint point = interiorPointCollection.get_Point(k);
                                string x = point.X.ToString("E14", baseline.CustomCultureInfo);
                                string y = point.Y.ToString("E14", baseline.CustomCultureInfo);
                                swGen.WriteLine(string.Format("{0,28}{1,28}", x, y));
                            }
                            swGen.WriteLine("END");
                        }
                    }
                    currentFeature = featureCursor.NextFeature();
                }

                // This closing END follows the last ring's END, so the file ends in two END lines;
                // the readers take an END in header position as their stop signal.
                swGen.WriteLine("END");
                swGen.Close();
                if (includeAttributes)
                {
                    swAttributes.Close();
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
            ascFileFullName = assFileName;
        }

        /// <summary>
        /// UnGenerate tabular attributes to an ESRI ASC file [.asc]. If the <see cref="attributeNames"/> parameter is not null, the
        /// attributes specified in the <see cref="attributeNames"/> list are UnGenerated to an ESRI ASC file [.asc].
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="outputPath">Output path of UnGenerated file</param>
        /// <param name="fileName">The file name</param>
        /// <param name="attributeNames">If <value>null</value> all fields are UnGenerated to accompanied ASC file [.asc] file, except shape fields.
        /// If not <value>null</value> supplied the selected fields non-null fields are UnGenerated to ASC file [.asc].</param>
        public static void UnGenerateAttributes(IFeatureClass inputFeatureClass, string outputPath, string fileName, List<string> attributeNames, out string ascFileFullName)
        {
            // General format makes each ASC line start with the feature's ObjectID before the
            // field values.
            UnGenerateAttributes(inputFeatureClass, outputPath, fileName, attributeNames, Format.General, out ascFileFullName);
        }

        /// <summary>
        /// UnGenerate tabular attributes to an ESRI ASC file [.asc]. If the <see cref="attributeNames"/> parameter is not null, the
        /// attributes specified in the <see cref="attributeNames"/> list are UnGenerated to an ESRI ASC file [.asc].
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="outputPath">Output path of UnGenerated file</param>
        /// <param name="fileName">The file name</param>
        /// <param name="attributeNames">If <value>null</value> all fields are UnGenerated to accompanied ASC file [.asc] file, except shape fields.
        /// If not <value>null</value> supplied the selected fields non-null fields are UnGenerated to ASC file [.asc].</param>
        public static void UnGenerateWaquaAttributes(IFeatureClass inputFeatureClass, string outputPath, string fileName, List<string> attributeNames, out string ascFileFullName)
        {
            // Waqua format omits the leading id column, so each ASC line holds only field values.
            UnGenerateAttributes(inputFeatureClass, outputPath, fileName, attributeNames, Format.Waqua, out ascFileFullName);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates of the points from Bascon PNT file [.pnt] to featureclass geometries. If the <see cref="attributesFileFullname"/> & 
        /// <see cref="fieldNames"/> parameters are not null, the attributes specified in <see cref="fieldNames"/> are Generated to the corresponding
        /// features in their corresponding <see cref="IFeatureClass"/>.
        /// </summary>
        /// <param name="inputFileFullName">Input points File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        /// <param name="attributesFileFullname">Points attribute File Full Name</param>
        /// <param name="fieldNames">List of column names</param>
        public static void GenerateBasconPoint(string inputFileFullName, IFeatureClass featureClass, string attributesFileFullname, List<string> fieldNames)
        {
            // Bascon points are read as whitespace-separated id, X and Y lines. With
            // attributesSorted false the attribute file is loaded into a dictionary keyed by id,
            // with its header line skipped and its id column dropped.
            GeneratePoint(inputFileFullName, featureClass, Format.Bascon, false, attributesFileFullname, fieldNames);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates of the points from Rooster sample file [.sll, sam, spn, scm, slw or sil] to featureclass geometries. 
        /// If the <see cref="attributesDict"/> & <see cref="fieldNames"/> parameters are not null, the attributes specified in <see cref="fieldNames"/> are 
        /// Generated to the corresponding features in their corresponding <see cref="IFeatureClass"/>.
        /// </summary>
        /// <param name="inputFileFullName">Input points File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        /// <param name="attributesDict">Points attribute dictionary</param>
        /// <param name="fieldNames">List of column names</param>
        public static void GenerateRoosPoint(string inputFileFullName, IFeatureClass featureClass, Dictionary<int, string[]> attributesDict, List<string> fieldNames)
        {
            // Rooster points take a dictionary the caller has already read, e.g. through
            // ReadRoosAttributesInMemory, so no attribute file is opened; each id is also written
            // to the ID field.
            GeneratePoint(inputFileFullName, featureClass, Format.Rooster, false, null, fieldNames, attributesDict);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates of the points from Waqua sample file [.sil with baswaqid column] to featureclass geometries. If the <see cref="attributesFileFullname"/> & 
        /// <see cref="fieldNames"/> parameters are not null, the attributes specified in <see cref="fieldNames"/> are Generated to the corresponding
        /// features in their corresponding <see cref="IFeatureClass"/>.
        /// </summary>
        /// <param name="inputFileFullName">Input points File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        /// <param name="attributesFileFullname">Points attribute File Full Name</param>
        /// <param name="fieldNames">List of column names</param>
        public static void GenerateWaquaPoint(string inputFileFullName, IFeatureClass featureClass, string attributesFileFullname, List<string> fieldNames)
        {
            // attributesSorted true makes the attribute file be read sequentially alongside the
            // points, so its rows must follow the id order of the point file; each id is also
            // written to baswaqid.
            GeneratePoint(inputFileFullName, featureClass, Format.Waqua, true, attributesFileFullname, fieldNames);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates of the points from Universal GEN file [.gen] to featureclass geometries. If the <see cref="attributesFileFullname"/> & 
        /// <see cref="fieldNames"/> parameters are not null, the attributes specified in <see cref="fieldNames"/> are Generated to the corresponding
        /// features in their corresponding <see cref="IFeatureClass"/>.
        /// </summary>
        /// <param name="inputFileFullName">Input points File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        public static void Generate3dPoint(string inputFileFullName, IFeatureClass featureClass)
        {
            // Generate3d reads X, Y and Z from set character columns, and attaches no attributes
            // because no id is parsed from its lines.
            GeneratePoint(inputFileFullName, featureClass, ESRI_generate.Format.Generate3d);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates of the points from Rooster GSL file [.gsl] to featureclass geometries. 
        /// </summary>
        /// <param name="inputFileFullName">Input polylines File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        /// <param name="type">Geometry attribute</param>
        public static void GenerateRoosPolyline(string inputFileFullName, IFeatureClass featureClass, string type)
        {
            // The type text is written to the TYPE field of every inserted polyline, next to the
            // block id in WAARDE.
            GeneratePolyline(inputFileFullName, featureClass, Format.Rooster, false, type);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates of the points from Waqua GSLW file [.gslw] to featureclass geometries. 
        /// </summary>
        /// <param name="inputFileFullName">Input polylines File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        /// <param name="attributesFileFullname">Points attribute File Full Name</param>
        /// <param name="fieldNames">List of column names</param>
        public static void GenerateWaquaPolyline(string inputFileFullName, IFeatureClass featureClass, string attributesFileFullname = null, List<string> fieldNames = null)
        {
            // Waqua polylines read the optional attribute file sequentially, so its rows must
            // follow the block order of the GEN file.
            GeneratePolyline(inputFileFullName, featureClass, Format.Waqua, true, null, attributesFileFullname, fieldNames);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates of the points from Universal GEN file [.gen] to featureclass geometries. 
        /// </summary>
        /// <param name="inputFileFullName">Input polylines File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        public static void Generate3dPolyline(string inputFileFullName, IFeatureClass featureClass)
        {
            // Vertices are read from 15-character X, Y and Z columns, and the whole header line is
            // taken as the id.
            GeneratePolyline(inputFileFullName, featureClass, Format.Generate3d);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates with optional Attribute data of the polygon partitions from Rooster GSL file [.gsg] to featureclass geometries.
        /// </summary>
        /// <param name="inputFileFullName">Input polygons File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        public static void GenerateRoosPolygon(string inputFileFullName, IFeatureClass featureClass, Dictionary<int, string[]> attributesDict = null, List<string> fieldNames = null)
        {
            // Attributes come only from the given dictionary; with a null dictionary no attributes
            // are looked up.
            GeneratePolygon(inputFileFullName, featureClass, Format.Rooster, false, null, fieldNames, attributesDict);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates of the points from Waqua GSLW file [.gslg] to featureclass geometries. 
        /// </summary>
        /// <param name="inputFileFullName">Input polygons File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        public static void GenerateWaquaPolygon(string inputFileFullName, IFeatureClass featureClass)
        {
            // No attribute file is passed, so only geometry and the baswaqid field are filled, and
            // attributesSorted has no effect.
            GeneratePolygon(inputFileFullName, featureClass, ESRI_generate.Format.Waqua, true);
        }

        /// <summary>
        /// Generate ID and X-Y coordinates of the points from Waqview CSV file [.csv with header single line] to featureclass geometries. 
        /// </summary>
        /// <param name="inputFileFullName">Input polygons File Full Name</param>
        /// <param name="featureClass">The feature class</param>
        /// <param name="attributesFileFullname">Points attribute File Full Name</param>
        /// <param name="fieldNames">List of column names</param>
        public static void GenerateWaqviewAttributes(string inputFileFullName, ITable table, List<string> fieldNames)
        {
            // Waqview rows go into a table without geometry; the first CSV line is treated as a
            // header and skipped.
            GenerateAttributesOnly(inputFileFullName, table, fieldNames, Format.Waqview);
        }

        /// <summary>
        /// Read whole Rooster Sample file. Replaces For OutOfMemoryException
        /// </summary>
        /// <param name="inputFileFullName">Full name of input sll,swq,sam .. file</param>
        /// <returns>Dictionary containg all attributes in sample file</returns>
        internal static Dictionary<int, string[]> ReadRoosAttributesInMemory(string inputFileFullName)
        {
            // Rooster sample files have no header line, and their id stays at index 0 of each
            // stored array.
            return ReadAttributesInMemory(inputFileFullName, Format.Rooster);
        }

        /// <summary>
        /// Loads a whole comma-separated attribute file into a dictionary keyed by the integer id
        /// in the first column. Blank lines are ignored, and for Bascon and Waqview the first line
        /// is skipped as a header. A first column that does not parse as an integer throws
        /// BaselineException, and a repeated id makes Dictionary.Add throw. An OutOfMemoryException
        /// escapes to the Generate methods, which then switch to the DataSet reader.
        /// </summary>
        private static Dictionary<int, string[]> ReadAttributesInMemory(string inputFileFullName, Format format)
        {
            Dictionary<int, string[]> attributesDict = new Dictionary<int, string[]>();

            StreamReader sr = new StreamReader(inputFileFullName);
            try
            {
                string line;
                bool header = true;
                while ((line = sr.ReadLine()) != null)
                {
                    // header turns false after the first line in every format, so only the very
                    // first line, even a blank one, can be skipped.
                    if ((format == Format.Bascon || format == Format.Waqview) && header)
                    {
                        header = false;
                    }
                    else
                    {
                        header = false;
                        if (!line.Trim().Equals(string.Empty))
                        {
                            // Splits on commas outside single- and double-quoted text, and the
                            // quotes stay in the values; e.g. 12,'a,b',3.5 gives 12, 'a,b' and
                            // 3.5.
                            string[] attributes = Regex.Split(line, ",(?=(?:[^']*'[^']*')*(?![^']*'))(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
                            int searchId;
                            // Only the text before the first dot counts as the id, so 12.0 and
                            // 12.9 both become 12.
                            if ((int.TryParse(attributes[0].Trim().Split('.')[0], out searchId)))
                            {
                                if (format == Format.Bascon)
                                {
                                    // Bascon arrays lose the id column so their length matches the
                                    // field list that ProcessAttributes checks. Other formats keep
                                    // the id at index 0, so their field list must start with a
                                    // field that receives it.
                                    string[] idlessAttributes = new string[attributes.Length - 1];
                                    Array.Copy(attributes, 1, idlessAttributes, 0, attributes.Length - 1);
                                    attributesDict.Add(searchId, idlessAttributes);
                                }
                                else
                                {
                                    attributesDict.Add(searchId, attributes);
                                }
                            }
                            else
                            {
                                throw new BaselineException(string.Format(Baseline_Core.ErrorAscFileFormat, line, inputFileFullName));
                            }
                        }
                    }
                }
            }
            finally
            {
                // The reader is closed even when a parse error or a duplicate id throws.
                sr.Close();
            }

            return attributesDict;
        }

        /// <summary>
        /// Fallback reader for attribute files too large for the dictionary: GenericParser loads
        /// the file into a DataSet and makes its first column the primary key. The using block
        /// disposes the adapter before it is returned. Callers keep the reference only as a sign
        /// that the DataSet path is active, and dispose it again later.
        /// </summary>
        private static GenericParserAdapter ReadAttributesInParserAdapter(Format format, string attributesFileFullname, out DataSet attributesDataSet)
        {
            GenericParserAdapter gpa;
            using (gpa = new GenericParserAdapter(attributesFileFullname))
            {
                gpa.ColumnDelimiter = ',';
                if (format == ESRI_generate.Format.Bascon || format == ESRI_generate.Format.Waqview)
                {
                    // Only Bascon and Waqview files have a header row, matching the header skip in
                    // the other readers.
                    gpa.FirstRowHasHeader = true;
                }
                else
                {
                    gpa.FirstRowHasHeader = false;
                }
                gpa.SkipStartingDataRows = 0;
                gpa.MaxBufferSize = 4096;
                gpa.MaxRows = 0;
                // Both quote kinds act as text qualifiers, so commas inside quoted values do not
                // split fields, as with the regular expression used elsewhere.
                gpa.TextQualifiers = new List<char>() { '\"', '\'' };
                gpa.TextFieldType = FieldType.Delimited;
                attributesDataSet = gpa.GetDataSet();
                // Setting the primary key requires unique values in the first column; a duplicate
                // id makes the assignment throw.
                attributesDataSet.Tables[0].PrimaryKey = new DataColumn[1] { attributesDataSet.Tables[0].Columns[0] };
            }
            return gpa;
        }

        /// <summary>
        /// Sequential lookup for attribute files sorted like the geometry file. It reads at most
        /// two non-empty lines from the current position and stops at the first whose integer id
        /// equals searchId; non-matching lines are consumed and cannot be read again. Searching id
        /// 6 with the reader at rows 5 and 6 consumes row 5 and returns row 6. With rows 8 and 9
        /// both are consumed, false is returned and a not-found message is logged.
        /// </summary>
        private static bool AscStreamReaderTryGetValue(BaselineSystem baseline, int searchId, out string[] attributes, Format format, StreamReader sr)
        {
            attributes = null;
            bool found = false;
            int i = 0;
            while (i <= 1)
            {
                string line = sr.ReadLine();
                if (line == null)
                {
                    break;
                }
                if (!line.Trim().Equals(string.Empty))
                {
                    i++;
                    // Same quote-aware comma split as ReadAttributesInMemory.
                    attributes = Regex.Split(line, ",(?=(?:[^']*'[^']*')*(?![^']*'))(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
                    int id;
                    if (((int.TryParse(attributes[0].Trim().Split('.')[0], out id)) && (id.Equals(searchId))))
                    {
                        // Bascon rows drop the id column as in the dictionary reader, so all three
                        // lookups return arrays of the same length and order for a given format.
                        if (format == Format.Bascon)
                        {
                            string[] reducedAttributes = new string[attributes.Length - 1];
                            Array.Copy(attributes, 1, reducedAttributes, 0, attributes.Length - 1);
                            attributes = reducedAttributes;
                        }
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                // A missing match is only logged as information; the caller then skips
                // ProcessAttributes for that feature.
                baseline.Log.Info(EnumLogType.Geoprocessing, string.Format("Attributes corresponding to id {0} not found in asc-file", searchId));
            }
            return found;
        }

        /// <summary>
        /// Finds the single DataSet row whose first column equals id through a DataTable.Select
        /// filter of the form first-column-name= '42'; zero or several matches return false. The
        /// array mirrors the dictionary arrays. For Bascon it holds columns 1 to n-1. For other
        /// formats it holds the id as text at index 0 followed by those columns, so a four-column
        /// table yields the id plus three values.
        /// </summary>
        private static bool AttributesDataSetTryGetValue(DataSet attributesDataSet, int id, out string[] attributes, Format format)
        {
            // The array is allocated before the search, so a false result still leaves a non-null
            // array whose entries are null.
            attributes = (format == Format.Bascon) ? new string[attributesDataSet.Tables[0].Columns.Count - 1] : new string[attributesDataSet.Tables[0].Columns.Count];
            var rows = attributesDataSet.Tables[0].Select(string.Format("{0}= '{1}'", attributesDataSet.Tables[0].Columns[0].ColumnName, id));
            if (rows.Length == 1)
            {
                var row = rows[0];
                int ij = 0;
                if (format != Format.Bascon)
                {
                    attributes[0] = Convert.ToString(id);
                    ij++;
                }
                for (int x = 1; x < row.Table.Columns.Count; x++)
                {
                    attributes[ij] = Convert.ToString(row[x]);
                    ij++;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes attribute strings into the feature buffer by position: attributes[k] goes to
        /// fieldIndexes[i] and is converted according to fieldTypes[i], both counting from 0. A
        /// null or empty array leaves the buffer as it is.
        /// </summary>
        private static void ProcessAttributes(IFeatureBuffer featureBufferInsert, string[] attributes, Format format, List<string> fieldNames, List<esriFieldType> fieldTypes, List<int> fieldIndexes)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            if ((attributes == null) || (attributes.Length == 0))
            {
                return;
            }

            int k = 0; // attribute index
            switch ((ESRI_generate.Format)format)
            {
                case Format.Bascon:
                case Format.Waqview:
                    // Bascon and Waqview need exactly one value per field name; otherwise a
                    // BaselineException reports the expected count and the offending values.
                    if (attributes.Length != fieldNames.Count) throw new BaselineException(string.Format(Baseline_Core.ErrorFieldnameNumber, fieldNames.Count, string.Empty, string.Join(",", attributes)));
                    k = 0;
                    break;
                // These formats are not counted: a shorter array leaves the remaining fields
                // unchanged, while a longer array runs past fieldTypes and throws
                // ArgumentOutOfRangeException.
                case Format.Waqua:
                case Format.Rooster:
                case Format.Generate3d:
                case Format.General:
                    k = 0;
                    break;
            }
            for (int i = 0; k < attributes.Length; k++, i++)
            {
                attributes[k] = attributes[k].Trim();
                // Integer fields use only the text before the first dot, so 12.7 is stored as 12
                // and -3.9 as -3, truncated rather than rounded; a value outside the Int16 or
                // Int32 range makes Parse throw OverflowException.
                string intValue = attributes[k].Split('.')[0];
                switch (fieldTypes[i])
                {
                    case esriFieldType.esriFieldTypeSmallInteger:
                        featureBufferInsert.set_Value(fieldIndexes[i], (short)Int16.Parse(intValue, baseline.CustomCultureInfo));
                        break;
                    case esriFieldType.esriFieldTypeInteger:
                        featureBufferInsert.set_Value(fieldIndexes[i], (int)Int32.Parse(intValue, baseline.CustomCultureInfo));
                        break;
                    case esriFieldType.esriFieldTypeSingle:
                        // Floating-point fields parse the full text with CustomCultureInfo, so the
                        // decimal separator in the file must match that culture.
                        featureBufferInsert.set_Value(fieldIndexes[i], (float)Single.Parse(attributes[k], baseline.CustomCultureInfo));
                        break;
                    case esriFieldType.esriFieldTypeDouble:
                        featureBufferInsert.set_Value(fieldIndexes[i], (double)Double.Parse(attributes[k], baseline.CustomCultureInfo));
                        break;
                    case esriFieldType.esriFieldTypeString:
                        if (format == Format.Bascon)
                        {
                            // Bascon strings lose every single quote, so 'abc' is stored as abc;
                            // for other formats the quotes kept by the split end up in the stored
                            // text.
                            attributes[k] = attributes[k].Replace("\'", null);
                        }
                        featureBufferInsert.set_Value(fieldIndexes[i], (string)attributes[k].Trim());
                        break;
                    // Fields of other types, such as dates, are skipped while both positional
                    // counters still advance, so later values stay aligned with their fields.
                    default:
                        break;
                }
            }
        }

        #endregion

        #region generate_support

        /// <summary>
        /// Appends one row per data line of a comma-separated file to a table without geometry.
        /// Field positions and types are resolved once before reading, and a missing field throws
        /// BaselineException. Each row is mapped by position with the same conversions as
        /// ProcessAttributes. The row buffer is reused for every row, so a field not set in one
        /// iteration keeps the previous row's value.
        /// </summary>
        private static void GenerateAttributesOnly(string inputFileFullName, ITable table, List<string> fieldNames, Format format)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            string fcName = ((IDataset)table).Name;
            List<esriFieldType> fieldTypes = new List<esriFieldType>();
            List<int> fieldIndexes = new List<int>();

            int i = 0;
            for (; i < fieldNames.Count; i++)
            {
                int index = table.FindField(fieldNames[i]);
                if (index == -1) throw new BaselineException(string.Format(Baseline_Core.ErrorFieldNotExistInTable, fieldNames[i], fcName));

                IField field = table.Fields.get_Field(index);
                fieldTypes.Add(field.Type);
                fieldIndexes.Add(index);
            }

            ICursor insertCursor = null;
            try
            {
                // Insert(true) opens a buffered insert cursor, and rows are written to the table
                // in batches by Flush.
                insertCursor = table.Insert(true);
                IRowBuffer inputBuffer = table.CreateRowBuffer();
                int n = 0;
                StreamReader inputFileReader = new StreamReader(inputFileFullName);
                i = 0;
                string line;
                while ((line = inputFileReader.ReadLine()) != null)
                {
                    i++;
                    // i is both the line counter and, further down, the attribute index. The loop
                    // leaves it at attributes.Length, which is at least 1, so after the first line
                    // the increment never yields 1 again and only the first line is skipped as a
                    // header.
                    if ((format == Format.Bascon || format == Format.Waqview) && i == 1)
                    {
                        continue;
                    }
                    // Same quote-aware comma pattern as elsewhere, written as a verbatim string
                    // with doubled quotes.
                    string delimiterPattern = @",(?=(?:[^']*'[^']*')*(?![^']*'))(?=(?:[^\""]*\""[^\""]*\"")*(?![^\""]*\""))";
                    string[] attributes;
                    if (format == Format.Bascon)
                    {
                        var splitted = Regex.Split(line, delimiterPattern);
                        attributes = new string[splitted.Length - 1];
                        Array.Copy(splitted, 1, attributes, 0, attributes.Length - 1);
                    }
                    else
                    {
                        attributes = Regex.Split(line, delimiterPattern);
                    }

                    switch ((ESRI_generate.Format)format)
                    {
                        case Format.Bascon:
                        case Format.Waqview:
                            // For Waqview the value count must equal the field count, so every
                            // field of the row is set.
                            if (attributes.Length != fieldNames.Count) throw new BaselineException(string.Format(Baseline_Core.ErrorFieldnameNumber, fieldNames.Count, inputFileFullName, line));
                            i = 0;
                            break;
                        case Format.Waqua:
                        case Format.Rooster:
                        case Format.Generate3d:
                        case Format.General:
                            i = 0;
                            break;
                    }
                    int j = 0;
                    // i walks the values and j walks the field lists in step, both from 0.
                    for (; i < attributes.Length; i++, j++)
                    {
                        attributes[i] = attributes[i].Trim();
                        string intValue = attributes[i].Split('.')[0];
                        switch (fieldTypes[j])
                        {
                            case esriFieldType.esriFieldTypeSmallInteger:
                                inputBuffer.set_Value(fieldIndexes[j], (short)Int16.Parse(intValue, baseline.CustomCultureInfo));
                                break;
                            case esriFieldType.esriFieldTypeInteger:
                                inputBuffer.set_Value(fieldIndexes[j], (int)Int32.Parse(intValue, baseline.CustomCultureInfo));
                                break;
                            case esriFieldType.esriFieldTypeSingle:
                                inputBuffer.set_Value(fieldIndexes[j], (float)Single.Parse(attributes[i], baseline.CustomCultureInfo));
                                break;
                            case esriFieldType.esriFieldTypeDouble:
                                inputBuffer.set_Value(fieldIndexes[j], (double)Double.Parse(attributes[i], baseline.CustomCultureInfo));
                                break;
                            case esriFieldType.esriFieldTypeString:
                                if (format == Format.Bascon)
                                {
                                    attributes[i] = attributes[i].Replace("\'", null);
                                }
                                inputBuffer.set_Value(fieldIndexes[j], (string)attributes[i].Trim());
                                break;
                            default:
                                break;
                        }
                    }
                    // InsertRow copies the buffer into a new row, and the buffer stays in use for
                    // the next line.
                    insertCursor.InsertRow(inputBuffer);
                    n++;
                    // The counter is checked after incrementing, so a flush follows every 501
                    // inserts; 1200 rows are flushed at 501 and 1002, and the remaining 198 after
                    // the loop.
                    if (n > 500)
                    {
                        insertCursor.Flush();
                        n = 0;
                    }
                }
                inputFileReader.Close();
                // Rows left after the last full batch are written here; with an empty file nothing
                // is flushed.
                if (n > 0)
                {
                    insertCursor.Flush();
                }
            }
            finally
            {
                // Releasing the insert cursor in finally also covers the paths where parsing or
                // inserting throws.
                if (insertCursor != null)
                    if (Marshal.IsComObject(insertCursor)) Marshal.FinalReleaseComObject(insertCursor);
            }
        }

        /// <summary>
        /// Writes one ASC line per feature with no GEN file, named alias.asc or fileName.asc
        /// without a _p, _l or _v suffix. The format is passed down to the per-feature writers,
        /// where General adds the leading ObjectID column and Waqua does not.
        /// </summary>
        private static void UnGenerateAttributes(IFeatureClass inputFeatureClass, string outputPath, string fileName, List<string> attributeNames, Format format, out string ascFileFullName)
        {
            IFeatureCursor featureCursor = null;
            string assFileName = null;
            try
            {
                StreamWriter swAttributes = null;
                // UnGenerate attributes
                if (string.IsNullOrEmpty(fileName))
                {
                    assFileName = Path.Combine(outputPath, inputFeatureClass.AliasName + ".asc");
                }
                else
                {
                    assFileName = Path.Combine(outputPath, fileName + ".asc");
                }
                swAttributes = new StreamWriter(assFileName);

                IQueryFilter filter = null;
                featureCursor = inputFeatureClass.Search(filter, true);
                IFeature currentFeature = featureCursor.NextFeature();
                while (currentFeature != null)
                {
                    if (attributeNames != null)
                    {
                        UnGenerateAttributes(currentFeature.OID, currentFeature, swAttributes, attributeNames, format);
                    }
                    else
                    {
                        UnGenerateAttributes(currentFeature.OID, currentFeature, swAttributes, format);
                    }
                    currentFeature = featureCursor.NextFeature();
                }

                swAttributes.Close();
            }
            finally
            {
                if (featureCursor != null)
                {
                    if (Marshal.IsComObject(featureCursor)) Marshal.FinalReleaseComObject(featureCursor);
                }
            }
            ascFileFullName = assFileName;
        }

        /// <summary>
        /// Builds point features from a coordinate file, one feature per non-END line. Attribute
        /// rows are looked up by the parsed id in one of three sources chosen before the loop. A
        /// sequential reader is used when attributesSorted is set and no dictionary was given.
        /// Otherwise a dictionary is used, either from the caller or loaded here, and a
        /// GenericParser DataSet replaces it when loading runs out of memory.
        /// </summary>
        private static void GeneratePoint(string inputFileFullName, IFeatureClass featureClass,
            Format format = Format.General, bool attributesSorted = false, string attributesFileFullname = null, List<string> fieldNames = null, Dictionary<int, string[]> attributesDict = null)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            List<esriFieldType> fieldTypes = new List<esriFieldType>();
            List<int> fieldIndexes = new List<int>();

            // Together with attributesDict at most one of these sources ends up in use; the reader
            // and the adapter are closed in the outer finally.
            GenericParserAdapter attributesGenericParserAdapter = null;
            DataSet attributesDataSet = null;
            StreamReader attributeStreamReader = null;

            // && binds tighter than ||, so attributes are set up when field names come with either
            // an attribute file or a dictionary; without field names no attribute source is
            // opened.
            if (!string.IsNullOrEmpty(attributesFileFullname) && fieldNames != null || (attributesDict != null && fieldNames != null))
            {
                string fcName = ((IDataset)featureClass).Name;
                for (int j = 0; j < fieldNames.Count; j++)
                {
                    int index = featureClass.FindField(fieldNames[j]);
                    // Every requested field must exist in the feature class. The type and index
                    // lists are kept in fieldNames order, which is the order in which values are
                    // mapped.
                    if (index == -1) throw new BaselineException(string.Format(Baseline_Core.ErrorFieldNotExistInTable, fieldNames[j], fcName));

                    IField field = featureClass.Fields.get_Field(index);
                    fieldTypes.Add(field.Type);
                    fieldIndexes.Add(index);
                }

                // A dictionary passed by the caller takes precedence over the attribute file even
                // when attributesSorted is set.
                if (attributesSorted && (attributesDict == null))
                {
                    attributeStreamReader = new StreamReader(attributesFileFullname);
                    if (format == Format.Bascon || format == Format.Waqview)
                    {
                        // The header line is read and dropped here, so the first lookup starts at
                        // a data row.
                        attributeStreamReader.ReadLine();
                    }
                }
                else if (attributesDict == null)
                {
                    try
                    {
                        attributesDict = ReadAttributesInMemory(attributesFileFullname, format);
                        baseline.Log.Info(EnumLogType.Geoprocessing, string.Format("Attributes file {0} read into memory ({1} lines)", attributesFileFullname, attributesDict.Count));
                    }
                    catch (Exception e)
                    {
                        // Only OutOfMemoryException leads to the slower DataSet path; parse
                        // errors, duplicate ids and file errors are rethrown unchanged with their
                        // stack trace.
                        if (e is OutOfMemoryException)
                        {
                            baseline.Log.Warn(EnumLogType.Geoprocessing, string.Format("Not enough memory to process attributes file {0} This will take more time to process.", attributesFileFullname));
                            attributesGenericParserAdapter = ReadAttributesInParserAdapter(format, attributesFileFullname, out attributesDataSet);
                            baseline.Log.Info(EnumLogType.Geoprocessing, "Attributes parsed successfully");
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }

            //Read asc-file & generate SIL
            try
            {
                StreamReader inputFileReader = new StreamReader(inputFileFullName);
                string line;
                int i = 0;
                IFeatureCursor insertCursor = null;
                IFeatureBuffer featureBufferInsert = null;
                try
                {
                    // The cast to IFeatureCursor provides InsertFeature, and the single feature
                    // buffer is refilled for each line.
                    insertCursor = (IFeatureCursor)featureClass.Insert(true);
                    featureBufferInsert = featureClass.CreateFeatureBuffer();
                    int n = 0;
                    while ((line = inputFileReader.ReadLine()) != null)
                    {
                        i++;
                        // END lines are skipped wherever they appear. The comparison is
                        // case-sensitive, so end in lower case would be parsed as a point line.
                        if (string.Compare(line, "END", false) == 0) continue;
                        // Attribute fields are cleared so a point without an attribute line does
                        // not keep the values of the previous point.
                        foreach (int attrFieldIndex in fieldIndexes)
                        {
                            featureBufferInsert.set_Value(attrFieldIndex, DBNull.Value);
                        }
                        //Process each new line for reoccurance of Id in each 3rd line
                        string idLine = null;
                        string xLine = null;
                        string yLine = null;
                        string zLine = null;
                        // Each format fills idLine, xLine and yLine differently. General and
                        // Generate3d leave idLine null, which turns off the attribute lookup
                        // below.
                        switch (format)
                        {
                            case Format.Bascon:
                                // Bascon lines are split on runs of separator characters, and the
                                // first three tokens are taken as id, X and Y; e.g. two spaces,
                                // 12, two spaces, 49481.5, two spaces, 430745 gives 12, 49481.5
                                // and 430745.
                                List<string> list = ParseBasconString(line);
                                idLine = list[0];
                                xLine = list[1];
                                yLine = list[2];
                                break;
                            case Format.Waqua:
                            case Format.Rooster:
                                //'1'        '49481.50'      '430745.00'     '10' Or '117', '156216.25', '418539.03', '10'
                                var splittedLine = line.Split(',');
                                // Only leading spaces are trimmed; trailing whitespace is accepted
                                // later because Double.Parse and Convert.ToInt32 allow it by
                                // default.
                                for (int k = 0; k < splittedLine.Length; k++)
                                {
                                    splittedLine[k] = splittedLine[k].TrimStart(' ');
                                }
                                idLine = splittedLine[0];
                                xLine = splittedLine[1];
                                yLine = splittedLine[2];
                                if (format == Format.Rooster)
                                {
                                    // The id is stored in the ID field for Rooster and in baswaqid
                                    // for Waqua, so the feature class needs that field.
                                    int id = Convert.ToInt32(idLine);
                                    featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("ID"), id);
                                }
                                else if (format == Format.Waqua)
                                {
                                    int id = Convert.ToInt32(idLine);
                                    featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), id);
                                }
                                break;
                            case Format.General:
                                // Column positions match the point writer: characters 0 to 9 hold
                                // the id, which is not read, 10 to 37 hold X and 38 to 65 hold Y.
                                // A line shorter than 66 characters makes Substring throw.
                                xLine = line.Substring(10, 28).TrimStart(' ');
                                yLine = line.Substring(38, 28).TrimStart(' ');
                                break;
                            case Format.Generate3d:
                                xLine = line.Substring(10, 28).TrimStart(' ');
                                yLine = line.Substring(38, 28).TrimStart(' ');
                                // Generate3d adds Z in characters 66 to 93, so its lines must be
                                // at least 94 characters long.
                                zLine = line.Substring(66, 28).TrimStart(' ');
                                break;
                            default:
                                break;
                        }

                        IPoint pnt = new PointClass();
                        // X and Y are parsed with CustomCultureInfo, the culture the writers use
                        // for output.
                        pnt.X = Double.Parse(xLine, baseline.CustomCultureInfo);
                        pnt.Y = Double.Parse(yLine, baseline.CustomCultureInfo);
                        if (format == Format.Generate3d)
                        {
                            ((IZAware)pnt).ZAware = true;
                            // ZAware is switched on just before this, so the point carries the
                            // parsed Z value.
                            pnt.Z = Double.Parse(zLine, baseline.CustomCultureInfo);
                        }
                        featureBufferInsert.Shape = pnt;

                        // Attributes are attached only when field names were given and the format
                        // supplied an id, which is the case for Bascon, Waqua and Rooster lines.
                        if (fieldNames != null && idLine != null)
                        {
                            string[] attributes;
                            // The sources are tried in a set order, but the setup leaves at most
                            // one of them non-null, so this picks the source chosen before the
                            // loop.
                            if (attributeStreamReader != null)
                            {
                                if (AscStreamReaderTryGetValue(baseline, Convert.ToInt32(idLine), out attributes, format, attributeStreamReader))
                                {
                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                }
                            }
                            else if (attributesDict != null)
                            {
                                if (attributesDict.TryGetValue(Convert.ToInt32(idLine), out attributes))
                                {
                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                }
                            }
                            else if (attributesGenericParserAdapter != null)
                            {
                                if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(idLine), out attributes, format))
                                {
                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                }
                            }
                        }
                        // InsertFeature copies the buffer into a new feature. The flush counter
                        // works as in GenerateAttributesOnly, flushing after every 501 features.
                        insertCursor.InsertFeature(featureBufferInsert);
                        n++;
                        if (n > 500)
                        {
                            insertCursor.Flush();
                            n = 0;
                        }
                    }
                    inputFileReader.Close();
                    // Features left in the last partial batch are flushed here.
                    if (n > 0)
                    {
                        insertCursor.Flush();
                    }
                }
                finally
                {
                    // The insert cursor and the feature buffer are both released even when parsing
                    // or inserting throws.
                    if (insertCursor != null)
                        if (Marshal.IsComObject(insertCursor)) Marshal.FinalReleaseComObject(insertCursor);
                    if (featureBufferInsert != null)
                        if (Marshal.IsComObject(featureBufferInsert)) Marshal.FinalReleaseComObject(featureBufferInsert);
                }
            }
            finally
            {
                // This outer finally closes the attribute sources opened before the geometry loop,
                // including when the loop throws.
                if (attributeStreamReader != null)
                    attributeStreamReader.Close();
                if (attributesGenericParserAdapter != null)
                    attributesGenericParserAdapter.Dispose();
            }
        }

        /// <summary>
        /// Splits a line into tokens at runs of characters that char.IsSeparator accepts, that is,
        /// Unicode space, line and paragraph separators. Tabs are not separators and stay inside
        /// tokens. An empty or separator-only line returns null, not an empty list.
        /// </summary>
        private static List<string> ParseBasconString(string str)
        {
            List<string> items = null;
            var inSep = true;
            // index counts the tokens seen so far, starting at -1 so the first token gets slot 0.
            var index = -1;
            for (int i = 0; i < str.Length; i++)
            {
                if (char.IsSeparator(str[i]))
                {
                    inSep = true;
                }
                else
                {
                    // A non-separator after a separator, or at the very start because inSep begins
                    // true, opens a new token.
                    if (inSep)
                    {
                        index += 1;
                    }
                    inSep = false;
                }

                if (!inSep)
                {
                    if (items == null)
                    {
                        // The list is created only when the first token starts, with one empty
                        // slot, which is why an input without tokens returns null.
                        items = new List<string>() { string.Empty };
                    }
                    else if (items.Count <= index)
                    {
                        items.Add(string.Empty);
                    }
                    // Characters are appended one at a time; e.g. a leading space, 12, a space,
                    // 4.5 yields the tokens 12 and 4.5.
                    items[index] = items[index] + str[i].ToString();
                }
            }
            return items;
        }

        /// <summary>
        /// Builds polyline features from a block-structured file: each block is a header line with
        /// the id, its vertex lines and END, and a further END closes the file. Consecutive blocks
        /// with the same id text become paths of one multipart polyline. That polyline is inserted
        /// when a header with a different id or the final END arrives. The attribute setup matches
        /// GeneratePoint, except that no dictionary can be passed in.
        /// </summary>
        private static void GeneratePolyline(string inputFileFullName, IFeatureClass featureClass,
            Format format, bool attributesSorted = false, string type = null, string attributesFileFullname = null, List<string> fieldNames = null)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            List<esriFieldType> fieldTypes = new List<esriFieldType>();
            List<int> fieldIndexes = new List<int>();

            Dictionary<int, string[]> attributesDict = null;
            GenericParserAdapter attributesGenericParserAdapter = null;
            DataSet attributesDataSet = null;
            StreamReader attributeStreamReader = null;

            // Without both an attribute file and field names nothing is looked up, and only the
            // format's id field is filled.
            if (!string.IsNullOrEmpty(attributesFileFullname) && fieldNames != null)
            {
                string fcName = ((IDataset)featureClass).Name;
                for (int j = 0; j < fieldNames.Count; j++)
                {
                    int index = featureClass.FindField(fieldNames[j]);
                    if (index == -1) throw new BaselineException(string.Format(Baseline_Core.ErrorFieldNotExistInTable, fieldNames[j], fcName));

                    IField field = featureClass.Fields.get_Field(index);
                    fieldTypes.Add(field.Type);
                    fieldIndexes.Add(index);
                }

                if (attributesSorted)
                {
                    attributeStreamReader = new StreamReader(attributesFileFullname);
                    if (format == Format.Bascon || format == Format.Waqview)
                    {
                        attributeStreamReader.ReadLine();
                    }
                }
                else
                {
                    try
                    {
                        attributesDict = ReadAttributesInMemory(attributesFileFullname, format);
                        baseline.Log.Info(EnumLogType.Geoprocessing, string.Format("Attributes file {0} read into memory ({1} lines)", attributesFileFullname, attributesDict.Count));
                    }
                    catch (Exception ex)
                    {
                        if (ex is OutOfMemoryException)
                        {
                            baseline.Log.Warn(EnumLogType.Geoprocessing, string.Format("Not enough memory to process attributes file {0} This will take more time to process.", attributesFileFullname));
                            attributesGenericParserAdapter = ReadAttributesInParserAdapter(format, attributesFileFullname, out attributesDataSet);
                            baseline.Log.Info(EnumLogType.Geoprocessing, "Attributes parsed successfully");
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
                StreamReader inputFileReader = new StreamReader(inputFileFullName);
                string line;
                int i = 0;
                // idLine1 holds the id of the feature being built and idLine2 the id of the block
                // just started. Both start empty, so the first header never triggers an insert.
                string idLine1 = string.Empty;
                string idLine2 = string.Empty;
                // Type.Missing fills the optional before and after arguments of AddGeometry and
                // AddPoint, so each call appends at the end.
                object missing = Type.Missing;
                IFeatureCursor insertCursor = null;
                IFeatureBuffer featureBufferInsert = null;
                try
                {
                    insertCursor = (IFeatureCursor)featureClass.Insert(true);
                    featureBufferInsert = featureClass.CreateFeatureBuffer();
                    int n = 0;

                    // These hold the feature and the path under construction across loop
                    // iterations.
                    IPolyline mpPolyline = null;
                    IGeometryCollection polylineMultiPathGC = null;
                    IPath pathPolyline = null;

                    while ((line = inputFileReader.ReadLine()) != null)
                    {
                        // i counts lines within the current block and is reset to 0 at each END,
                        // so i == 1 means the line is either a new header or the file's closing
                        // END.
                        i++;
                        if (i == 1)
                        {
                            // An END where a header is expected is the closing END after the last
                            // block. The pending polyline is inserted and reading stops, so
                            // anything after it is ignored.
                            if (string.Compare(line, "END", false) == 0)
                            {
                                // Stop if EN is the 2nd line and the idLine1 is empty
                                // That means that in the last chunk of polyline coordinates,  no Id is present.
                                // Therefore the featureclass cannot be built
                                if (string.IsNullOrEmpty(idLine1))
                                {
                                    // With no completed block, e.g. a file holding only END, no
                                    // feature is inserted.
                                    break;
                                }
                                int intValue;
                                switch (format)
                                {
                                    // Rooster stores the block id in WAARDE and the type text in
                                    // TYPE, Waqua stores the id in baswaqid, and other formats
                                    // write no id field.
                                    case Format.Rooster:
                                        intValue = Convert.ToInt32(idLine1);
                                        featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("WAARDE"), intValue);
                                        featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("TYPE"), type);
                                        break;
                                    case Format.Waqua:
                                        intValue = Convert.ToInt32(idLine1);
                                        featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), intValue);
                                        break;
                                    default:
                                        break;
                                }
                                // The polyline built so far, with all its paths, becomes the shape
                                // of the buffered feature.
                                featureBufferInsert.Shape = mpPolyline;

                                if (fieldNames != null)
                                {
                                    string[] attributes;
                                    if (attributeStreamReader != null)
                                    {
                                        if (AscStreamReaderTryGetValue(baseline, Convert.ToInt32(idLine1), out attributes, format, attributeStreamReader))
                                        {
                                            ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                    }
                                    else if (attributesDict != null)
                                    {
                                        if (attributesDict.TryGetValue(Convert.ToInt32(idLine1), out attributes))
                                        {
                                            ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                    }
                                    else if (attributesGenericParserAdapter != null)
                                    {
                                        if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(idLine1), out attributes, format))
                                        {
                                            ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                    }
                                }
                                insertCursor.InsertFeature(featureBufferInsert);
                                n++;
                                if (n > 500)
                                {
                                    insertCursor.Flush();
                                    n = 0;
                                }
                                // This break leaves the read loop, because the switch above is
                                // already closed.
                                break;
                            }
                            else
                            {
                                switch (format)
                                {
                                    case Format.Waqua:
                                    case Format.Rooster:
                                        var splittedLine = line.Split(',');
                                        for (int k = 0; k < splittedLine.Length; k++)
                                        {
                                            splittedLine[k] = splittedLine[k].TrimStart(' ');
                                        }
                                        // Headers are parsed per format: Waqua and Rooster take
                                        // the first comma field, Generate3d the whole line, and
                                        // General the first 10 characters as written by
                                        // UnGeneratePolyline. Bascon and Waqview set no id here.
                                        idLine2 = splittedLine[0].TrimStart(' ');
                                        break;
                                    case Format.Generate3d:
                                        idLine2 = line.TrimStart(' ');
                                        break;
                                    case Format.General:
                                        idLine2 = line.Substring(0, 10).TrimStart(' ');
                                        break;
                                }
                                // Ids are compared as text, so 07 and 7 count as different and
                                // start separate features; an equal id adds the new block as
                                // another path of the current polyline.
                                if (string.Compare(idLine2, idLine1, false) != 0)
                                {
                                    // A changed id closes the previous polyline, which is inserted
                                    // with the same field filling and attribute lookup as at the
                                    // closing END.
                                    if (!string.IsNullOrEmpty(idLine1))
                                    {
                                        int intValue;
                                        switch (format)
                                        {
                                            case Format.Rooster:
                                                intValue = Convert.ToInt32(idLine1);
                                                featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("WAARDE"), intValue);
                                                featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("TYPE"), type);
                                                break;
                                            case Format.Waqua:
                                                intValue = Convert.ToInt32(idLine1);
                                                featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), intValue);
                                                break;
                                            default:
                                                break;
                                        }
                                        featureBufferInsert.Shape = mpPolyline;

                                        if (fieldNames != null)
                                        {
                                            string[] attributes;
                                            if (attributeStreamReader != null)
                                            {
                                                if (AscStreamReaderTryGetValue(baseline, Convert.ToInt32(idLine1), out attributes, format, attributeStreamReader))
                                                {
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                            else if (attributesDict != null)
                                            {
                                                if (attributesDict.TryGetValue(Convert.ToInt32(idLine1), out attributes))
                                                {
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                            else if (attributesGenericParserAdapter != null)
                                            {
                                                if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(idLine1), out attributes, format))
                                                {
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                        }
                                        insertCursor.InsertFeature(featureBufferInsert);
                                        n++;
                                        if (n > 500)
                                        {
                                            insertCursor.Flush();
                                            n = 0;
                                        }
                                    }
                                    // A fresh polyline is started for the new id, and the very
                                    // first block also starts one here.
                                    mpPolyline = new PolylineClass();
                                    polylineMultiPathGC = mpPolyline as IGeometryCollection;
                                }
                            }
                            // Each block, whether it continues a feature or starts one, gets its
                            // own path.
                            pathPolyline = new PathClass();
                        }
                        else if (string.Compare(line, "END", false) == 0)
                        {
                            // The finished path is added to the current polyline and the block id
                            // becomes the current feature id; i is reset so the next line is read
                            // as a header.
                            polylineMultiPathGC.AddGeometry(pathPolyline, ref missing, ref missing);
                            idLine1 = idLine2;
                            i = 0;
                        }
                        else
                        {
                            string xLine = null;
                            string yLine = null;
                            string zLine = null;
                            switch (format)
                            {
                                case Format.Waqua:
                                case Format.Rooster:
                                    var splittedLine = line.Split(',');
                                    for (int k = 0; k < splittedLine.Length; k++)
                                    {
                                        splittedLine[k] = splittedLine[k].TrimStart(' ');
                                    }
                                    // Waqua and Rooster vertices are the first two comma fields.
                                    xLine = splittedLine[0];
                                    yLine = splittedLine[1];
                                    break;
                                case Format.Generate3d:
                                    // Generate3d vertices use 15-character columns, with X in 0 to
                                    // 14, Y in 15 to 29 and Z in 30 to 44, unlike the 28-character
                                    // General layout.
                                    xLine = line.Substring(0, 15).TrimStart(' ');
                                    yLine = line.Substring(15, 15).TrimStart(' ');
                                    zLine = line.Substring(30, 15).TrimStart(' ');
                                    break;
                                case Format.General:
                                    // General vertices match UnGeneratePolyline output, with X in
                                    // characters 0 to 27 and Y in 28 to 55.
                                    xLine = line.Substring(0, 28).TrimStart(' ');
                                    yLine = line.Substring(28, 28).TrimStart(' ');
                                    break;
                            }
                            IPoint pnt = new PointClass();
                            pnt.X = Double.Parse(xLine, baseline.CustomCultureInfo);
                            pnt.Y = Double.Parse(yLine, baseline.CustomCultureInfo);
                            if (format == Format.Generate3d)
                            {
                                ((IZAware)mpPolyline).ZAware = true;
                                // The polyline has just been made Z-aware, so the Z value parsed
                                // from the third column is kept on each added point.
                                pnt.Z = Double.Parse(zLine, baseline.CustomCultureInfo);
                            }
                            ((IPointCollection)pathPolyline).AddPoint(pnt, ref missing, ref missing);
                        }
                    }
                    inputFileReader.Close();
                    if (n > 0)
                    {
                        // The last partial batch is flushed after the loop.
                        insertCursor.Flush();
                    }
                }
                finally
                {
                    if (insertCursor != null)
                    {
                        if (Marshal.IsComObject(insertCursor)) Marshal.FinalReleaseComObject(insertCursor);
                    }
                    if (featureBufferInsert != null)
                    {
                        if (Marshal.IsComObject(featureBufferInsert)) Marshal.FinalReleaseComObject(featureBufferInsert);
                    }
                }
            }
            finally
            {
                if (attributeStreamReader != null)
                    attributeStreamReader.Close();
                if (attributesGenericParserAdapter != null)
                    attributesGenericParserAdapter.Dispose();
            }
        }

        /// <summary>
        /// Drops the file names returned by the public overload; UnGenerate calls this form.
        /// </summary>
        private static void UnGeneratePolygon(IFeatureClass inputFeatureClass, string outputPath, string fileName, bool includeAttributes, List<string> attributeNames)
        {
            string unGenFileFullName;
            string ascFileFullName;
            UnGeneratePolygon(inputFeatureClass, outputPath, fileName, includeAttributes, attributeNames, out unGenFileFullName, out ascFileFullName);
        }

        /// <summary>
        /// Builds polygon features with the same block state machine as GeneratePolyline, plus hole
        /// handling: a -99999 header starts a ring that is added to the current polygon without
        /// changing its id. Rooster polygons are simplified before insertion, and Waqua outer rings
        /// have their orientation reversed. Attributes come from a passed dictionary or from an
        /// attribute file, set up as in GeneratePoint.
        /// </summary>
        private static void GeneratePolygon(string inputFileFullName, IFeatureClass featureClass,
            Format format, bool attributesSorted = false, string attributesFileFullname = null, List<string> fieldNames = null, Dictionary<int, string[]> attributesDict = null)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            List<esriFieldType> fieldTypes = new List<esriFieldType>();
            List<int> fieldIndexes = new List<int>();
            GenericParserAdapter attributesGenericParserAdapter = null;
            DataSet attributesDataSet = null;
            StreamReader attributeStreamReader = null;

            // As in GeneratePoint, && binds tighter than ||, so field names plus either an
            // attribute file or a dictionary activate the lookup.
            if (!string.IsNullOrEmpty(attributesFileFullname) && fieldNames != null || attributesDict != null && fieldNames != null)
            {
                string fcName = ((IDataset)featureClass).Name;
                for (int j = 0; j < fieldNames.Count; j++)
                {
                    int index = featureClass.FindField(fieldNames[j]);
                    if (index == -1) throw new BaselineException(string.Format(Baseline_Core.ErrorFieldNotExistInTable, fieldNames[j], fcName));

                    IField field = featureClass.Fields.get_Field(index);
                    fieldTypes.Add(field.Type);
                    fieldIndexes.Add(index);
                }

                // A passed dictionary takes precedence over sequential reading of the attribute
                // file.
                if (attributesSorted && attributesDict == null)
                {
                    attributeStreamReader = new StreamReader(attributesFileFullname);
                    if (format == Format.Bascon || format == Format.Waqview)
                    {
                        attributeStreamReader.ReadLine();
                    }
                }
                else if (attributesDict == null)
                {
                    try
                    {
                        attributesDict = ReadAttributesInMemory(attributesFileFullname, format);
                        baseline.Log.Info(EnumLogType.Geoprocessing, string.Format("Attributes file {0} read into memory ({1} lines)", attributesFileFullname, attributesDict.Count));
                    }
                    catch (Exception e)
                    {
                        // When the in-memory read runs out of memory, the read moves over to the
                        // GenericParser data set, which is slower.
                        if (e is OutOfMemoryException)
                        {
                            baseline.Log.Warn(EnumLogType.Geoprocessing, string.Format("Not enough memory to process attributes file {0} This will take more time to process.", attributesFileFullname));
                            attributesGenericParserAdapter = ReadAttributesInParserAdapter(format, attributesFileFullname, out attributesDataSet);
                            baseline.Log.Info(EnumLogType.Geoprocessing, "Attributes parsed successfully");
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
                StreamReader inputFileReader = new StreamReader(inputFileFullName);
                string line;
                int i = 0;
                string idLine1 = string.Empty;
                string idLine2 = string.Empty;
                object missing = Type.Missing;
                IFeatureCursor insertCursor = null;
                IFeatureBuffer featureBufferInsert = null;
                try
                {
                    int n = 0;
                    insertCursor = (IFeatureCursor)featureClass.Insert(true);
                    featureBufferInsert = featureClass.CreateFeatureBuffer();
                    IPolygon polygonInsert = null;
                    IGeometryCollection polygonMultiPathGC = null;
                    IRing ring = null;
                    while ((line = inputFileReader.ReadLine()) != null)
                    {
                        i++;
                        if (i == 1)
                        {
                            if (string.Compare(line, "END", false) == 0)
                            {
                                // Stop if EN is the 2nd line and the idLine1 is empty
                                // That means that in the last chunk of polygon coordinates, no Id is present.
                                // Therefore the featureclass cannot be built
                                if (string.IsNullOrEmpty(idLine1))
                                {
                                    break;
                                }
                                switch (format)
                                {
                                    // Rooster polygons store the id in ID and are simplified,
                                    // letting ArcObjects correct ring orientation and overlaps
                                    // before the shape goes into the buffer. Waqua only stores
                                    // baswaqid.
                                    case Format.Rooster:
                                        int intValue = Convert.ToInt32(idLine1);
                                        featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("ID"), intValue);
                                        ((ITopologicalOperator4)polygonInsert).Simplify();
                                        break;
                                    case Format.Waqua:
                                        intValue = Convert.ToInt32(idLine1);
                                        featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), intValue);
                                        break;
                                    default:
                                        break;
                                }
                                // The shape is assigned after Simplify, so the simplified polygon
                                // is the one stored.
                                featureBufferInsert.Shape = polygonInsert;
                                if (fieldNames != null)
                                {
                                    string[] attributes;
                                    if (attributeStreamReader != null)
                                    {
                                        if (AscStreamReaderTryGetValue(baseline, Convert.ToInt32(idLine1), out attributes, format, attributeStreamReader))
                                        {
                                            ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                    }
                                    else if (attributesDict != null)
                                    {
                                        if (attributesDict.TryGetValue(Convert.ToInt32(idLine1), out attributes))
                                        {
                                            ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                    }
                                    else if (attributesGenericParserAdapter != null)
                                    {
                                        if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(idLine1), out attributes, format))
                                        {
                                            ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                        }
                                    }
                                }
                                insertCursor.InsertFeature(featureBufferInsert);
                                n++;
                                if (n > 500)
                                {
                                    insertCursor.Flush();
                                    n = 0;
                                }
                                // Leaves the read loop, so lines after the closing END are not
                                // read.
                                break;
                            }
                            else
                            {
                                switch (format)
                                {
                                    case Format.Waqua:
                                        // Waqua headers lose everything from the first AUTO onward
                                        // before the id is taken from the first comma field.
                                        int index = line.IndexOf("AUTO");
                                        if (index != -1)
                                        {
                                            line = line.Remove(index);
                                        }
                                        idLine2 = line.Split(',')[0].Trim();
                                        break;
                                    case Format.Rooster:
                                        idLine2 = line.Split(',')[0].Trim();
                                        break;
                                    case Format.Generate3d:
                                    case Format.General:
                                        // General and Generate3d headers are the first 10
                                        // characters, where the writer right-aligned the ObjectID
                                        // or -99999.
                                        idLine2 = line.Substring(0, 10).TrimStart(' ');
                                        break;
                                }
                                // A new feature starts only for a header that is neither the hole
                                // marker nor the current id. For example, headers 12, -99999, 12,
                                // 15 give one polygon 12 with an outer ring, a hole and a second
                                // outer ring, followed by polygon 15.
                                if ((string.Compare(idLine2, "-99999", false) != 0) && (string.Compare(idLine2, idLine1, false) != 0))
                                {
                                    if (!string.IsNullOrEmpty(idLine1))
                                    {
                                        int intValue;
                                        switch (format)
                                        {
                                            case Format.Rooster:
                                                intValue = Convert.ToInt32(idLine1);
                                                featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("ID"), intValue);
                                                ((ITopologicalOperator4)polygonInsert).Simplify();
                                                break;
                                            case Format.Waqua:
                                                intValue = Convert.ToInt32(idLine1);
                                                featureBufferInsert.set_Value(featureBufferInsert.Fields.FindField("baswaqid"), intValue);
                                                break;
                                            default:
                                                break;
                                        }
                                        featureBufferInsert.Shape = polygonInsert;
                                        if (fieldNames != null)
                                        {
                                            string[] attributes;
                                            if (attributeStreamReader != null)
                                            {
                                                if (AscStreamReaderTryGetValue(baseline, Convert.ToInt32(idLine1), out attributes, format, attributeStreamReader))
                                                {
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                            else if (attributesDict != null)
                                            {
                                                if (attributesDict.TryGetValue(Convert.ToInt32(idLine1), out attributes))
                                                {
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                            else if (attributesGenericParserAdapter != null)
                                            {
                                                if (AttributesDataSetTryGetValue(attributesDataSet, Convert.ToInt32(idLine1), out attributes, format))
                                                {
                                                    ProcessAttributes(featureBufferInsert, attributes, format, fieldNames, fieldTypes, fieldIndexes);
                                                }
                                            }
                                        }
                                        insertCursor.InsertFeature(featureBufferInsert);
                                        n++;
                                        if (n > 500)
                                        {
                                            insertCursor.Flush();
                                            n = 0;
                                        }
                                    }
                                    // The new polygon replaces the one just inserted; the first
                                    // header also lands here because idLine1 starts empty.
                                    polygonInsert = new PolygonClass();
                                    polygonMultiPathGC = polygonInsert as IGeometryCollection;
                                }
                            }
                            // Every block, outer ring or hole, starts a new ring.
                            ring = new RingClass();
                        }
                        else if (string.Compare(line, "END", false) == 0)
                        {
                            // Waqua outer rings are reversed while holes keep the orientation they
                            // were read with; idLine2 still holds this block's header when its END
                            // arrives.
                            if (format == ESRI_generate.Format.Waqua && string.Compare(idLine2, "-99999", false) != 0)
                            {
                                ring.ReverseOrientation();
                            }
                            // Rings are appended to the polygon in file order, each hole after the
                            // outer ring it follows.
                            polygonMultiPathGC.AddGeometry(ring, ref missing, ref missing);
                            // A hole leaves idLine1 unchanged, so after 12 and -99999 the current
                            // id is still 12, and a following header 12 continues the same
                            // polygon.
                            if (string.Compare(idLine2, "-99999", false) != 0)
                            {
                                idLine1 = idLine2;
                            }
                            // Reset so the next line is read as a header or as the closing END.
                            i = 0;
                        }
                        else
                        {
                            string xLine = null;
                            string yLine = null;
                            switch (format)
                            {
                                case Format.Waqua:
                                case Format.Rooster:
                                    var splittedLine = line.Split(',');
                                    for (int k = 0; k < splittedLine.Length; k++)
                                    {
                                        splittedLine[k] = splittedLine[k].TrimStart(' ');
                                    }
                                    xLine = splittedLine[0];
                                    yLine = splittedLine[1];
                                    break;
                                case Format.Generate3d:
                                case Format.General:
                                    // Polygon vertices are read as X and Y from two 28-character
                                    // columns for both column formats, and no Z is read, even for
                                    // Generate3d.
                                    xLine = line.Substring(0, 28).TrimStart(' ');
                                    yLine = line.Substring(28, 28).TrimStart(' ');
                                    break;
                            }
                            IPoint pnt = new PointClass();
                            pnt.X = Double.Parse(xLine, baseline.CustomCultureInfo);
                            pnt.Y = Double.Parse(yLine, baseline.CustomCultureInfo);
                            ((IPointCollection)ring).AddPoint(pnt, ref missing, ref missing);
                        }
                    }
                    inputFileReader.Close();
                    if (n > 0)
                    {
                        insertCursor.Flush();
                    }
                }
                finally
                {
                    if (insertCursor != null)
                        if (Marshal.IsComObject(insertCursor)) Marshal.FinalReleaseComObject(insertCursor);
                    if (featureBufferInsert != null)
                        if (Marshal.IsComObject(featureBufferInsert)) Marshal.FinalReleaseComObject(featureBufferInsert);
                }
            }
            finally
            {
                if (attributeStreamReader != null)
                    attributeStreamReader.Close();
                if (attributesGenericParserAdapter != null)
                    attributesGenericParserAdapter.Dispose();
            }
        }

        /// <summary>
        /// General format puts the id before the field values.
        /// </summary>
        private static void UnGenerateAttributes(int id, IFeature feature, StreamWriter swAttributes)
        {
            UnGenerateAttributes(id, feature, swAttributes, Format.General);
        }

        /// <summary>
        /// Writes one ASC line with every field of the feature, except fields whose name starts
        /// with shape in any case and ObjectID or geometry fields. Single and double values use N2,
        /// which gives two decimals with the grouping of CustomCultureInfo. Strings are wrapped in
        /// single quotes and other types use their default text. For example, id 7 with NAME A and
        /// DEPTH 2.5 gives 7,'A',2.50 when the culture uses a point as decimal separator.
        /// </summary>
        private static void UnGenerateAttributes(int id, IFeature feature, StreamWriter swAttributes, Format format)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            // 1st field
            string separator = string.Empty;
            if (format == Format.General)
            {
                swAttributes.Write(string.Format("{0}", id));
                // separator becomes a comma once something is written, so no leading comma appears
                // whether or not the id column was written.
                separator = ",";
            }

            // remaining fields except shape fields (=geometry)
            for (int i = 0; i < feature.Fields.FieldCount; i++)
            {
                IField field = feature.Fields.get_Field(i);
                // Fields are excluded by the shape name prefix as well as by type, so fields such
                // as SHAPE_Length are left out.
                if (!field.Name.StartsWith("shape", StringComparison.OrdinalIgnoreCase))
                {
                    string fieldstr;
                    switch (field.Type)
                    {
                        case esriFieldType.esriFieldTypeOID:
                        case esriFieldType.esriFieldTypeGeometry:
                            // continue moves on to the next field without writing anything and
                            // without changing the separator.
                            continue;
                        case esriFieldType.esriFieldTypeSingle:
                        case esriFieldType.esriFieldTypeDouble:
                            fieldstr = Convert.ToDouble(feature.get_Value(i)).ToString("N2", baseline.CustomCultureInfo);
                            break;
                        case esriFieldType.esriFieldTypeString:
                            // String values are quoted so that commas inside them stay part of the
                            // value for the quote-aware readers.
                            fieldstr = string.Format("'{0}'", feature.get_Value(i));
                            break;
                        default:
                            fieldstr = string.Format("{0}", feature.get_Value(i));
                            break;
                    }
                    // field delimiter, before every field output except the first
                    swAttributes.Write(string.Format("{0}{1}", separator, fieldstr));
                    separator = ",";
                }
            }
            // line delimiter
            swAttributes.Write(swAttributes.NewLine);
        }

        /// <summary>
        /// General format adds the id as the first column.
        /// </summary>
        private static void UnGenerateAttributes(int id, IFeature feature, StreamWriter swAttributes, List<string> attributeNames)
        {
            UnGenerateAttributes(id, feature, swAttributes, attributeNames, Format.General);
        }

        /// <summary>
        /// Writes only the named fields, in list order, and skips names the feature does not have.
        /// NUMMER is written with default formatting and no quotes whatever its type; single and
        /// double fields use N6, and strings are quoted. Each value is followed by a comma and the
        /// last comma is removed. With Waqua format and no matching field the builder is therefore
        /// empty, and Remove throws ArgumentOutOfRangeException.
        /// </summary>
        private static void UnGenerateAttributes(int id, IFeature feature, StreamWriter swAttributes, List<string> attributeNames, Format format)
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();

            // use StringBuilder instead of string for performance
            System.Text.StringBuilder sbFieldList = new System.Text.StringBuilder();

            // 1st field
            if (format == Format.General)
            {
                // The id is followed by its comma straight away, so field values simply append
                // after it.
                sbFieldList.AppendFormat("{0},", id);
            }

            // remaining fields
            foreach (var attribName in attributeNames)
            {
                int i = feature.Fields.FindField(attribName);
                if (i != -1)
                {
                    IField field = feature.Fields.get_Field(i);
                    string tempString;

                    // Zorgen dat NUMMER in het ASC bestand altijd in ascii & Leading 0 formaat
                    if (string.Compare(field.Name, "NUMMER", ignoreCase: false) == 0)
                    {
                        tempString = string.Format("{0}", feature.get_Value(i));
                    }
                    else
                    {
                        switch (field.Type)
                        {
                            case esriFieldType.esriFieldTypeOID:
                            case esriFieldType.esriFieldTypeGeometry:
                                // OID and geometry fields named in the list are skipped without
                                // adding a comma.
                                continue;
                            case esriFieldType.esriFieldTypeSingle:
                            case esriFieldType.esriFieldTypeDouble:
                                // N6 keeps six decimals, more than the N2 of the all-fields
                                // writer; e.g. 2.5 becomes 2.500000.
                                tempString = Convert.ToDouble(feature.get_Value(i)).ToString("N6", baseline.CustomCultureInfo);
                                break;
                            case esriFieldType.esriFieldTypeString:
                                tempString = string.Format("'{0}'", feature.get_Value(i));
                                break;
                            default:
                                tempString = string.Format("{0}", feature.get_Value(i));
                                break;
                        }
                    }
                    // field delimiter
                    sbFieldList.AppendFormat("{0},", tempString);
                }
            }

            //remove last char (,)
            sbFieldList.Remove(sbFieldList.Length - 1, 1);
            // WriteLine ends the line with the writer's NewLine, the same terminator the
            // all-fields writer adds explicitly.
            swAttributes.WriteLine(sbFieldList.ToString());
        }
        #endregion
    }
}
