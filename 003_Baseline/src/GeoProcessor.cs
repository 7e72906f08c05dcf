/*
 * GeoProcessor wraps two kinds of work: tools of the host's geoprocessing libraries, and tools of
 * the project's own BaselineTools.tbx. Host tools go through Run, which returns the tool's return
 * value and turns a failed run into an exception carrying the error messages. Toolbox tools go
 * through RunToolboxTool, which passes string parameters in order, logs the error messages and
 * reports failure only as false. Between them sit helpers that work on geodatabase objects
 * directly: an envelope over the feature datasets, an inverse clip polygon, copying event rows
 * whose route still exists, and reading text files into the log. The only instance state is the
 * map helper given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Localization;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.SpatialAnalystTools;

namespace Baseline
{
    /// <summary>
    /// Runs the host's geoprocessing tools for the functions and the tools of the project's own toolbox
    /// (BaselineTools.tbx in the Scripts folder beside the assembly, where the tool dialogs open it). A tool that fails
    /// raises a BaselineException with the tool's messages; the toolbox runs report success as a boolean.
    /// </summary>
    public partial class GeoProcessor
    {
        public enum SpatialOperation { Clip, Erase }

        /// <summary>Surface feature types of a terrain.</summary>
        public enum SfTypeType { Masspoints, Hardline, Softline, Harderase, Hardclip, Softclip, Softerase, Hardreplace, Softreplace }

        /// <summary>One feature class to add to a terrain (Add Feature Class To Terrain).</summary>
        public class TerrainAddFeatureclassInputParameters
        {
            /// <summary>
            /// Values are stored exactly as given, with no checks; since every setter is private,
            /// an instance cannot change after construction.
            /// </summary>
            public TerrainAddFeatureclassInputParameters(string featureClassPath, string heightField, SfTypeType sfType, int group, int maxResolutionWindowSize, bool embed)
            {
                FeatureClassPath = featureClassPath;
                HeightField = heightField;
                SfType = sfType;
                Group = group;
                MaxResolutionWindowSize = maxResolutionWindowSize;
                Embed = embed;
            }

            public string FeatureClassPath { get; private set; }
            public string HeightField { get; private set; }
            public SfTypeType SfType { get; private set; }
            public int Group { get; private set; }
            public int MaxResolutionWindowSize { get; private set; }
            public bool Embed { get; private set; }
        }

        /// <summary>
        /// Set once by the constructor; being readonly, it cannot be replaced afterwards.
        /// </summary>
        private readonly MapHelper _mapHelper;

        public GeoProcessor(MapHelper mapHelper)
        {
            _mapHelper = mapHelper;
        }

        #region host tools

        /// <summary>
        /// Every call builds its own Geoprocessor, so settings never carry over between calls.
        /// OverwriteOutput lets a rerun replace an output left by an earlier run, and
        /// AddOutputsToMap false keeps results out of the map. The operation text is used only in
        /// the error message.
        /// </summary>
        private static object Run(IGPProcess tool, string operation)
        {
            var gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
            gp.OverwriteOutput = true;
            gp.AddOutputsToMap = false;
            // No cancel tracker is passed, and a null result is the only sign of failure that is
            // checked here.
            var result = gp.Execute(tool, null);
            if (result == null)
            {
                // Severity 2 makes GetMessages return only the error messages of the run, not its
                // informative messages or warnings.
                object severity = 2;
                throw new BaselineException(string.Format(Baseline_Core.ErrorGeoproccesingOperation, operation, gp.GetMessages(ref severity)));
            }
            // Most callers drop this value; Dissolve passes it on to Output together with the
            // output path.
            return result.ReturnValue;
        }

        public void AddFieldToFeatureClass(object table, string fieldName, string fieldType, int fieldLength)
        {
            Run(new AddField { in_table = table, field_name = fieldName, field_type = fieldType, field_length = fieldLength }, "add field");
        }

        /// <summary>
        /// This passes the feature class object itself as the table, so it does the same work as
        /// AddFieldToFeatureClass.
        /// </summary>
        public void AddFieldToFeatureClassVoid(IFeatureClass featureClass, string fieldName, string fieldType, int fieldLength)
        {
            AddFieldToFeatureClass(featureClass, fieldName, fieldType, fieldLength);
        }

        public void CalculateField(object table, string fieldName, string expression)
        {
            // The expression is parsed as VBScript because expression_type is "VB", so an
            // expression in Python syntax fails and raises through Run.
            Run(new CalculateField { in_table = table, field = fieldName, expression = expression, expression_type = "VB" }, "calculate field");
        }

        public void DeleteField(object table, string fieldName)
        {
            Run(new DeleteField { in_table = table, drop_field = fieldName }, "delete field");
        }

        public void AddAttributeIndex(string table, string fieldName, string indexName)
        {
            Run(new AddIndex { in_table = table, fields = fieldName, index_name = indexName }, "add attribute index");
        }

        public IFeatureClass Intersect(List<string> inputFeatureClasses, string outputFeatureClass)
        {
            // The inputs are joined into one multivalue string, for example ["a.gdb\\x",
            // "a.gdb\\y"] becomes "a.gdb\\x;a.gdb\\y". The output is then reopened by its path.
            Run(new Intersect { in_features = string.Join(";", inputFeatureClasses), out_feature_class = outputFeatureClass }, "intersect");
            return OpenFeatureClass(outputFeatureClass);
        }

        public void Clip(IFeatureClass inputFeatureClass, IFeatureClass clipFeatureClass, string outputFeatureClass)
        {
            Run(new Clip { in_features = inputFeatureClass, clip_features = clipFeatureClass, out_feature_class = outputFeatureClass }, "clip");
        }

        public void Erase(IFeatureClass inputFeatureClass, IFeatureClass eraseFeatureClass, string outputFeatureClass)
        {
            Run(new Erase { in_features = inputFeatureClass, erase_features = eraseFeatureClass, out_feature_class = outputFeatureClass }, "erase");
        }

        public void MultiToSingle(string inputFeatureClass, string outputFeatureClass)
        {
            Run(new MultipartToSinglepart { in_features = inputFeatureClass, out_feature_class = outputFeatureClass }, "multipart to singlepart");
        }

        public void RepairGeometry(IFeatureClass featureClass)
        {
            Run(new RepairGeometry { in_features = featureClass }, "repair geometry");
        }

        public void Generalize(string featureClass)
        {
            Run(new Generalize { in_features = featureClass }, "generalize");
        }

        public IFeatureClass Dissolve(string inputFeatureClass, string dissolveField, string outputFeatureClass)
        {
            // The as cast yields null when Output returns anything other than a feature class.
            return Output(Run(new Dissolve { in_features = inputFeatureClass, dissolve_field = dissolveField, out_feature_class = outputFeatureClass }, "dissolve"), outputFeatureClass) as IFeatureClass;
        }

        public void Delete(string dataset)
        {
            Run(new Delete { in_data = dataset }, "delete");
        }

        public void CopyTable(string inputDataset, string outputDataset)
        {
            Run(new Copy { in_data = inputDataset, out_data = outputDataset }, "copy");
        }

        public void Append(string input, string target)
        {
            // NO_TEST lets the input's schema differ from the target's, so the two need not have
            // matching fields.
            Run(new Append { inputs = input, target = target, schema_type = "NO_TEST" }, "append");
        }

        /// <summary>Empties the target, then appends all inputs to it.</summary>
        public void AppendRecordsToDatasetDeletingFirst(List<string> inputs, string target)
        {
            // The delete runs before the append, so if the append fails the target is left empty
            // and the exception from Run reports the append.
            Run(new DeleteFeatures { in_features = target }, "delete features");
            Run(new Append { inputs = string.Join(";", inputs), target = target, schema_type = "NO_TEST" }, "append");
        }

        public void TerrainBuild(string terrain)
        {
            Run(new BuildTerrain { in_terrain = terrain }, "build terrain");
        }

        public void TerrainToRaster(string terrain, string raster)
        {
            Run(new TerrainToRaster { in_terrain = terrain, out_raster = raster }, "terrain to raster");
        }

        public void SurfaceInterpolateShape(string featureClass, string surface, string outputFeatureClass, IGeometry clippingGeometry)
        {
            Run(new InterpolateShape { in_surface = surface, in_feature_class = featureClass, out_feature_class = outputFeatureClass }, "interpolate shape");
        }

        public void ZonalStatistics(string zones, string zoneField, string raster, string outputRaster)
        {
            Run(new ZonalStatistics { in_zone_data = zones, zone_field = zoneField, in_value_raster = raster, out_raster = outputRaster }, "zonal statistics");
        }

        public void ClipRaster(IFeatureClass clipFeatureClass, string inputRaster, string outputRaster)
        {
            Run(new ExtractByMask { in_raster = inputRaster, in_mask_data = clipFeatureClass, out_raster = outputRaster }, "clip raster");
        }

        public void RasterToPoints(string raster, string outputFeatureClass)
        {
            Run(new RasterToPoint { in_raster = raster, out_point_features = outputFeatureClass }, "raster to points");
        }

        public void ProjectDatasetToGiven(string inputDataset, string outputDataset, int srid, string transformMethod)
        {
            // The output coordinate system is built from the factory code before the tool runs.
            // For example, srid 4326 gives WGS 84.
            Run(new Project { in_dataset = inputDataset, out_dataset = outputDataset, out_coor_system = new SpatialReferenceEnvironmentClass().CreateSpatialReference(srid), transform_method = transformMethod }, "project");
        }

        /// <summary>Projects to WGS 84 (EPSG 4326).</summary>
        public void ProjectDatasetToGeographic(string inputDataset, string outputDataset, string transformMethod)
        {
            ProjectDatasetToGiven(inputDataset, outputDataset, 4326, transformMethod);
        }

        public void ProjectRaster(string inputRaster, string outputRaster, string transformMethod)
        {
            // The target is always WGS 84, unlike ProjectDatasetToGiven, which takes the code as a
            // parameter.
            Run(new ProjectRaster { in_raster = inputRaster, out_raster = outputRaster, out_coor_system = new SpatialReferenceEnvironmentClass().CreateSpatialReference(4326), geographic_transform = transformMethod }, "project raster");
        }

        /// <summary>Creates the mosaic dataset elevation_mosaic in the geodatabase.</summary>
        public void CreateNewMosaicDataset(string gdbPath)
        {
            // Both the mosaic dataset name and its WGS 84 coordinate system are fixed, so every
            // geodatabase gets the same dataset name.
            Run(new CreateMosaicDataset { in_workspace = gdbPath, in_mosaicdataset_name = "elevation_mosaic", coordinate_system = new SpatialReferenceEnvironmentClass().CreateSpatialReference(4326) }, "create mosaic dataset");
        }

        public void AddRastersToMosaicDataset(string rasters, string mosaicDataset)
        {
            // rasters is handed to the tool as its input path, and each input is added as a plain
            // raster dataset.
            Run(new AddRastersToMosaicDataset { in_mosaic_dataset = mosaicDataset, raster_type = "Raster Dataset", input_path = rasters }, "add rasters to mosaic dataset");
        }

        public void MosaicIntoExistingRaster(string rasters, string targetRaster)
        {
            // Unlike the mosaic dataset tools, this writes the input rasters into the pixels of an
            // existing target raster.
            Run(new Mosaic { inputs = rasters, target = targetRaster }, "mosaic");
        }

        #endregion host tools

        #region work done here

        /// <summary>The extent of all feature classes in the feature datasets of the workspace.</summary>
        public IEnvelope GetEnvelopeOfAllFeatureDatasets(IWorkspace workspace)
        {
            // Stays null until the first non-empty feature class is found, so a workspace without
            // any gives null. Only classes inside feature datasets are visited, not standalone
            // classes at the workspace root.
            IEnvelope envelope = null;
            var datasets = workspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            for (var dataset = datasets.Next(); dataset != null; dataset = datasets.Next())
            {
                var subsets = dataset.Subsets;
                for (var subset = subsets.Next(); subset != null; subset = subsets.Next())
                {
                    // Subsets that are not feature classes, such as tables, and classes without
                    // features are skipped, so neither widens the result.
                    if (!(subset is IFeatureClass) || ((IFeatureClass)subset).FeatureCount(null) == 0) continue;
                    var extent = ((IGeoDataset)subset).Extent;
                    if (envelope == null)
                    {
                        // A new envelope is built from the values instead of keeping the extent
                        // object, so the widening below writes only to this envelope. It takes the
                        // spatial reference of the first class found, and later extents are merged
                        // by raw coordinates. For example, (0,0,10,10) and (5,-2,20,8) give
                        // (0,-2,20,10).
                        envelope = new EnvelopeClass { XMin = extent.XMin, YMin = extent.YMin, XMax = extent.XMax, YMax = extent.YMax, SpatialReference = extent.SpatialReference };
                    }
                    else
                    {
                        envelope.XMin = Math.Min(envelope.XMin, extent.XMin);
                        envelope.YMin = Math.Min(envelope.YMin, extent.YMin);
                        envelope.XMax = Math.Max(envelope.XMax, extent.XMax);
                        envelope.YMax = Math.Max(envelope.YMax, extent.YMax);
                    }
                }
            }
            return envelope;
        }

        /// <summary>
        /// A polygon class in the scratch workspace holding the envelope minus the clip polygons (the inverse of the clip),
        /// so that a raster clip with it erases the clip area.
        /// </summary>
        public IFeatureClass CreateEraseFeatureClass(IFeatureClass clipFeatureClass, IEnvelope envelope)
        {
            // The name is fixed and an existing class of that name is deleted first, so each call
            // replaces the result of the previous one.
            var scratch = GdbWorkspaceHelper.ReturnFileGdbDefaultScratchWorkspace();
            string name = "temp_inverse_clip";
            if (((IWorkspace2)scratch).get_NameExists(esriDatasetType.esriDTFeatureClass, name))
            {
                ((IDataset)((IFeatureWorkspace)scratch).OpenFeatureClass(name)).Delete();
            }
            // The output takes the clip class's spatial reference, while the envelope's
            // coordinates are used as they are.
            var output = FeatureClassHelper.CreateFeatureClass(scratch, ((IGeoDataset)clipFeatureClass).SpatialReference, name, esriGeometryType.esriGeometryPolygon);

            var envelopePolygon = new PolygonClass();
            object missing = Type.Missing;
            // The corners are added in the order lower-left, upper-left, upper-right, lower-right.
            foreach (var xy in new[] { new[] { envelope.XMin, envelope.YMin }, new[] { envelope.XMin, envelope.YMax }, new[] { envelope.XMax, envelope.YMax }, new[] { envelope.XMax, envelope.YMin } })
            {
                envelopePolygon.AddPoint(new PointClass { X = xy[0], Y = xy[1] }, ref missing, ref missing);
            }
            IGeometry inverse = envelopePolygon;
            var cursor = clipFeatureClass.Search(null, false);
            for (var feature = cursor.NextFeature(); feature != null; feature = cursor.NextFeature())
            {
                // Each clip feature is subtracted in turn from the running result. With an empty
                // clip class, the whole envelope remains.
                inverse = ((ITopologicalOperator)inverse).Difference(feature.Shape);
            }

            var buffer = output.CreateFeatureBuffer();
            buffer.Shape = inverse;
            // The insert cursor buffers its rows, so the Flush below is what writes the single
            // feature to the class.
            var insert = output.Insert(true);
            insert.InsertFeature(buffer);
            insert.Flush();
            return output;
        }

        /// <summary>Copies the events of inEvents whose route id is among the routes of routeFc in outWs into outEvents of outWs.</summary>
        public void CopyMatchingEventRecords(IWorkspace outWorkspace, string routeFeatureClass, IWorkspace inWorkspace, string inEvents, string outEvents)
        {
            // The same field name is looked up both in the route class and in the event table.
            var idField = DataProtocol.RouteFeatClsProps.RouteIdFieldName;
            var routes = ((IFeatureWorkspace)outWorkspace).OpenFeatureClass(routeFeatureClass);
            int routeIdIndex = routes.FindField(idField);
            // Ids are compared as text through Convert.ToString, so a numeric id and its string
            // form match, and duplicate route ids collapse into one entry.
            var routeIds = new HashSet<string>();
            var routeCursor = routes.Search(null, false);
            for (var route = routeCursor.NextFeature(); route != null; route = routeCursor.NextFeature())
            {
                routeIds.Add(Convert.ToString(route.get_Value(routeIdIndex)));
            }

            var source = ((IFeatureWorkspace)inWorkspace).OpenTable(inEvents);
            var target = ((IFeatureWorkspace)outWorkspace).OpenTable(outEvents);
            int eventIdIndex = source.FindField(idField);
            var insert = target.Insert(true);
            var cursor = source.Search(null, false);
            for (var row = cursor.NextRow(); row != null; row = cursor.NextRow())
            {
                if (!routeIds.Contains(Convert.ToString(row.get_Value(eventIdIndex)))) continue;
                var buffer = target.CreateRowBuffer();
                // Fields are matched by name. Fields that are not editable, such as the object id,
                // are skipped, and target fields missing from the source keep their default value.
                for (int i = 0; i < target.Fields.FieldCount; i++)
                {
                    var field = target.Fields.get_Field(i);
                    int j = source.FindField(field.Name);
                    if (field.Editable && j >= 0) buffer.set_Value(i, row.get_Value(j));
                }
                insert.InsertRow(buffer);
            }
            // Without this flush, rows still held in the cursor's buffer would not reach the
            // target table.
            insert.Flush();
        }

        /// <summary>The whole text of a file (read while others may write to it).</summary>
        public string FileToString(string path)
        {
            // FileShare.ReadWrite lets the file be opened even while another process holds it open
            // for writing, for example a script that is still logging.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>Writes the first maxLines lines of a file into the log, each after the prefix.</summary>
        public void FileToBaselineLog(BaselineLogger logger, EnumLogType logType, string file, string prefix, int maxLines)
        {
            if (!File.Exists(file)) return;
            // Splitting on '\n' and then trimming '\r' handles both LF and CRLF files. Take
            // returns nothing when maxLines is 0 or negative.
            foreach (var line in FileToString(file).Split('\n').Take(maxLines))
            {
                logger.Info(logType, prefix + line.TrimEnd('\r'));
            }
        }

        private static IFeatureClass OpenFeatureClass(string path)
        {
            // The path is cut after its last ".gdb", matched without regard to case. For example,
            // "C:\\d\\A.GDB\\ds\\roads" gives "C:\\d\\A.GDB", and the class name opened is
            // "roads". With no ".gdb" in the path, the index is -1 + 4 = 3, which leaves the first
            // three characters.
            string gdb = path.Substring(0, path.ToLowerInvariant().LastIndexOf(".gdb", StringComparison.Ordinal) + 4);
            return GdbWorkspaceHelper.OpenGdb(gdb) is IFeatureWorkspace ws ? ws.OpenFeatureClass(Path.GetFileName(path.Replace('\\', '/'))) : null;
        }

        #endregion work done here

        #region toolbox tools

        /// <summary>
        /// Adding the toolbox makes its tools callable by name. The parameters go into the variant
        /// array in the order given, all as strings.
        /// </summary>
        private static bool RunToolboxTool(string tool, params string[] parameters)
        {
            var gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
            gp.OverwriteOutput = true;
            gp.AddToolbox(Path.Combine(ScriptsDir, BaselineToolsToolbox));
            IVariantArray values = new VarArrayClass();
            foreach (var parameter in parameters)
            {
                values.Add(parameter);
            }
            // A null result means the tool failed; no exception is raised here.
            var result = gp.Execute(tool, values, null);
            object severity = 2;
            // The error messages are logged at Info level whether or not the run succeeded, and
            // the log stays empty of them when there were none.
            BaselineSystem.GetInstance().Log.Info(EnumLogType.Geoprocessing, gp.GetMessages(ref severity));
            return result != null;
        }

        /// <summary>Runs the protocol or content check of the toolbox; success is read from the log the run wrote.</summary>
        public static bool CheckVariantOrMeasure(CheckScriptType checkScriptType, VariantType variantType, string variantPath)
        {
            // The tool name is the enum name of the check type, and its parameters are the path
            // followed by the variant type's name.
            var ran = RunToolboxTool(checkScriptType.ToString(), variantPath, variantType.ToString());
            var check = new CheckScript(checkScriptType, variantType, variantPath);
            // All three conditions must hold: the run returned a result, the check's log file
            // exists, and CheckScript reads it as a success. The && operator stops early, so
            // IsExecutionSuccessfull is called only when both earlier conditions hold.
            return ran && File.Exists(Path.Combine(VariantDataHelper.LogPath(variantPath), checkScriptType == CheckScriptType.ProtocolCheck ? DataProtocol.Files.ProtocolCheckLogFile : DataProtocol.Files.ContentCheckLogFile))
                && check.IsExecutionSuccessfull();
        }

        public static bool ExecuteBas2FmTool(List<string> parameters)
        {
            // The list is passed to the tool as positional parameters in list order.
            return RunToolboxTool("bas2fm", parameters.ToArray());
        }

        public static bool ExecuteBas2FmInputTool(List<string> parameters)
        {
            return RunToolboxTool("bas2fm2", parameters.ToArray());
        }

        public static bool ExecuteInitialWaterLevelTool(List<string> parameters)
        {
            return RunToolboxTool("initialwaterlevel", parameters.ToArray());
        }

        public static void ExecuteVariantToMeasureTool(string variantPath, string measurePath)
        {
            // Unlike the other toolbox methods, a failure here throws. The message carries the
            // variant path, while the tool's own messages have already been logged by
            // RunToolboxTool.
            if (!RunToolboxTool("varianttomeasure", variantPath, measurePath))
            {
                throw new BaselineException(string.Format(Baseline_Core.ErrorGeoproccesingOperation, "variant to measure", variantPath));
            }
        }

        public static bool ExecuteNetCdf2PolygonTool(string netCdfPath, string gdbPath)
        {
            // The NetCDF file path goes first and the geodatabase path second; failure is reported
            // only as false.
            return RunToolboxTool("netcdf2polygon", netCdfPath, gdbPath);
        }

        #endregion toolbox tools
    }
}
