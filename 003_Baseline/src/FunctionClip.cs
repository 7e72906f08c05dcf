using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Baseline.Localization;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Baseline
{
    /// <summary>
    /// Clip is the function in Baseline that clips a variant with a clip polygon featureclass by calling the
    /// PerformClipToNewMeasure function, once per named feature when the clip featureclass holds multiple records
    /// </summary>
    public class FunctionClip : BaselineFunction
    {
        /// <inheritdoc />
        public FunctionClip()
            : base("Function Clip", 3)
        {
            ProgressSteps = 3;
        }

        /// <summary>
        /// Will execute the clip actions with the clip polygon featureclass; when it contains multiple records with a Name field
        /// a separate temporary clip featureclass is used per record, and after that this featclass gets deleted
        /// </summary>
        /// <param name="uiResult">Contains clip featureclass name, clip featureclass IFeatureClass and output clipping directory string</param>
        public override void Execute(object uiResult)
        {
            if (uiResult == null) return;
            var funcStartTime = DateTime.Now;
            ProgressUpdate?.Invoke(Progress++);
            var runResult = (List<object>) uiResult;
            var sourceDirPath = (string) runResult[0];
            var clippingFc = (IFeatureClass) runResult[1];
            var destinationDirName = (string) runResult[2];

            // check if in clippingFc there are multiple records with a Name field, if yes, split the featureclass
            // and create output for every record
            var clipMultipleRecords = clippingFc.FeatureCount(null);
            var shapeFldNdx = clippingFc.Fields.FindField("Name");
            // Splitting happens only when there are at least two features and a Name field; a
            // single feature or a class without Name goes straight to one clip with the given
            // output name.
            if (clipMultipleRecords > 1 && shapeFldNdx != -1)
            {
                Baseline.Log.Info(EnumLogType.Detail, "Found multiple records in clipping featureclass, will create new separate clipping featureclasses.");
                var featureNames = FeatureClassHelper.SplitPolygonsToFeatureClasses(clippingFc);
                Baseline.Log.Info(EnumLogType.Detail, $"MULTIPLE CLIP, {featureNames.Count} records found");
                foreach (var featureName in featureNames)
                {
                    Baseline.Log.Info(EnumLogType.Detail, "  MULTIPLE CLIP, will now clip " + featureName);

                    // open the temporary clip featureclass of this feature
                    var dataset = (IDataset) clippingFc;
                    // The name must match the one used when the polygons were split, otherwise the
                    // open finds no class for this feature.
                    var fcName = "temp_clip_" + featureName;
                    var clippingFcOneFeat = FeatureClassHelper.OpenFeatureClass(dataset.Workspace, fcName);

                    // Each feature's name becomes its output folder name, so every named polygon
                    // yields its own sibling variant next to the source variant; the value chosen
                    // in the UI is overwritten here.
                    destinationDirName = featureName;
                    var sourceFolder = new DirectoryInfo(sourceDirPath);
                    var destinationDirPath = Path.Combine(sourceFolder.Parent.FullName, destinationDirName);

                    // a feature named like the source variant would write into the source folder itself
                    if (string.Equals(destinationDirName, sourceFolder.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        Baseline.Log.Warn(EnumLogType.Detail, "  MULTIPLE CLIP, " + featureName + " skipped: output folder name equals the source variant folder name");
                        var skippedDs = (IDataset) clippingFcOneFeat;
                        if (skippedDs.CanDelete())
                            skippedDs.Delete();
                        continue;
                    }

                    // delete previous created folder
                    if (Directory.Exists(destinationDirPath))
                        Directory.Delete(destinationDirPath, true);

                    // reset the progress
                    Progress = 0;

                    // perform the operation (Clip/Erase)
                    PerformClipToNewMeasure(sourceDirPath, destinationDirName, clippingFcOneFeat, Baseline.Log, Settings, Baseline.GeoProcessor, ProgressUpdate, MessageUpdate, Message2Update, false);
                    Baseline.Log.Info(EnumLogType.Detail, "  MULTIPLE CLIP, clip " + featureName + " finished");

                    // cleanup the temporary clip featureclass of the single feature
                    var ds = (IDataset) clippingFcOneFeat;
                    // The temporary per-feature class lives in the same workspace as the source
                    // clip class; it is removed after use so a later run can split again under the
                    // same names.
                    if (ds.CanDelete())
                    {
                        Baseline.Log.Info(EnumLogType.Detail, "  MULTIPLE CLIP, fc " + featureName + " deleted");
                        ds.Delete();
                    }
                }

                Baseline.Log.Info(EnumLogType.Detail, "MULTIPLE CLIP finished");
            }
            else
            {
                // perform the operation (Clip/Erase)
                PerformClipToNewMeasure(sourceDirPath, destinationDirName, clippingFc, Baseline.Log, Settings, Baseline.GeoProcessor, ProgressUpdate, MessageUpdate, Message2Update, false);
            }

            // Elapsed time is shown in minutes with one decimal, e.g. 90 seconds prints as "1.5
            // min".
            Baseline.Log.Info(EnumLogType.Detail, $"Function clip successfully finished. Elapsed: {(DateTime.Now - funcStartTime).TotalMinutes:#0.#} min");
            Baseline.Log.FinishFunctionLogger();
        }

        /// <summary>
        /// Create a new variant and perform the action specially directed towards everything that should be performed in the when
        /// Clip Action is chosen: the result will actually be a new variant with all the size variables altered
        /// </summary>
        /// <param name="variantPath">Path to variant that needs to be clipped</param>
        /// <param name="outputDirName">The output path where the newly created clipped variant is put</param>
        /// <param name="clippingFc">The clipping polygon featureclass</param>
        /// <param name="baselineLogger">Function to be notified of the progress</param>
        /// <param name="settings">Function to be notified of the progress</param>
        /// <param name="geoProcessor">GeoProcessor object</param>
        /// <param name="progressUpdate">Function to be notified of the progress (start with 0, end with maximumProgress)</param>
        /// <param name="messageUpdate">Function to be notified whenever the UI Text needs to be returned</param>
        /// <param name="message2Update">Function to be notified whenever the secondary UI Text needs to be returned</param>
        /// <param name="specialLandToSeaClip">Specific variant to clip a land only variant to the sea part only</param>
        public static void PerformClipToNewMeasure(string variantPath, string outputDirName, IFeatureClass clippingFc, BaselineLogger baselineLogger, Settings settings, GeoProcessor geoProcessor, 
            ProgressHandler progressUpdate, MessageHandler messageUpdate = null, MessageHandler message2Update = null, bool specialLandToSeaClip = false)
        {
            // first check the variant -> is presence, naming, even if not used maybe do something with it since it is known
            VariantDataHelper.CheckVariantDirAndInform(variantPath, baselineLogger);

            // the output new variant dir that needs to be created
            DirectoryInfo outputDir = VariantDataHelper.CreateNewVariantDirectory(variantPath, outputDirName, out var areaPath);

            // The variant name is the last segment of the path, used only in log text.
            var variantName = Path.GetFileName(variantPath);

            var functionName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType?.Name;
            // From here on the function log is written inside the new variant's log folder, so the
            // output carries its own log of how it was made.
            var logPath = baselineLogger.ActivateFunctionLogger(functionName, VariantDataHelper.LogPath(outputDir.FullName));
            baselineLogger.Info(EnumLogType.Detail, $@"Function logging now continues at this path: {logPath}");
            baselineLogger.Info(EnumLogType.Function, $@"Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            baselineLogger.Debug(EnumLogType.Function, $"Begin memory: {SystemHelper.GetMemoryProcessMb()} MB");

            // Clip always runs as a Clip operation; Erase reaches the shared preparation only
            // through other callers.
            ClipExtractPreparation(variantPath, clippingFc, outputDir, areaPath, variantName, functionName, GeoProcessor.SpatialOperation.Clip, baselineLogger, settings, geoProcessor, progressUpdate, messageUpdate, message2Update, specialLandToSeaClip);
        }

        /// <summary>
        /// A part of the preparation for Clip and Extract, they are similar and there are no IFs in this part needed
        /// to have the minimal necessary differences
        /// </summary>
        /// <param name="areaPath">Path to the area in which the variant is located</param>
        /// <param name="variantName">Name of variant to be affected</param>
        /// <param name="clippingFc">The clipping polygon featureclass</param>
        /// <param name="geoProcessor">GeoProcessor object</param>
        /// <param name="outputDirectory">The output path where the newly created clipped variant is put</param>
        /// <param name="functionName">name of the function executing, for tracking</param>
        /// <param name="baselineLogger">Function to be notified of the progress</param>
        /// <param name="settings">Function to be notified of the progress</param>
        /// <param name="progressUpdate">Function to be notified of the progress (start with 0, end with maximumProgress)</param>
        /// <param name="messageUpdate">Function to be notified whenever the UI Text needs to be returned</param>
        /// <param name="message2Update">Function to be notified whenever the secondary UI Text needs to be returned</param>
        /// <param name="operation">Clip or Erase</param>
        /// <param name="specialLandToSeaClip">Specific variant to clip a land only variant to the sea part only</param>
        public static void ClipExtractPreparation(string variantPath, IFeatureClass clippingFc, DirectoryInfo outputDirectory, string areaPath, string variantName, string functionName, GeoProcessor.SpatialOperation operation,
            BaselineLogger baselineLogger, Settings settings, GeoProcessor geoProcessor, ProgressHandler progressUpdate, MessageHandler messageUpdate, MessageHandler message2Update, bool specialLandToSeaClip = false)
        {
            int step = 0;
            messageUpdate?.Invoke($"Creating datastructure for output '{outputDirectory.Name}'");

            // Two steps are reported at once here; with the later two the preparation reports four
            // progress values, 0 to 3.
            progressUpdate?.Invoke(step++);
            progressUpdate?.Invoke(step++);

            // retrieve and check the projection
            if (!int.TryParse(settings.Projection, out int referenceToProjection))
                throw new BaselineException("No projected coordinate system defined in settings. Select one and try again.");

            // Argument checking
            if (clippingFc == null)
            {
                var msg = string.Format("No {0} feature class defined", operation);
                baselineLogger.Error(EnumLogType.Function, msg);
                throw new BaselineException(msg);
            }

            // A source holding an elevation raster is treated as a sea variant; this choice picks
            // the sea or land template and the required coordinate system of the clip polygons.
            var sourceContainsTerrain = GdbWorkspaceHelper.VariantContainsElevationRaster(variantPath);
            var variantString = sourceContainsTerrain ? @"Sea" : @"Land";

            var clipDataset = (IGeoDataset)clippingFc;
            if(sourceContainsTerrain)
            {
                baselineLogger.Debug(EnumLogType.Function, $@"Sea variant, will check that clipping featureclass is WGS84...");
                // Sea variants require the clip class in factory code 4326 (WGS84), whatever
                // projection the settings name.
                if (clipDataset.SpatialReference.FactoryCode != 4326)
                {
                    var msg = "Chosen clipping featureclass has to be in WGS84 because the input variant is a Sea variant";
                    baselineLogger.Error(EnumLogType.Detail, msg);
                    throw new BaselineException(msg);
                }
            }
            else
            {
                baselineLogger.Debug(EnumLogType.Function, $@"Land variant, will check that clipping featureclass' coordinate system is {referenceToProjection}...");
                // Land variants require the clip class in exactly the projection code from
                // settings, e.g. settings "28992" accept only a clip class with factory code
                // 28992.
                if (clipDataset.SpatialReference.FactoryCode != referenceToProjection)
                {
                    var msg = $"Chosen clipping featureclass spatial reference id: {clipDataset.SpatialReference.FactoryCode} not equal to the one defined in settings: {referenceToProjection}";
                    baselineLogger.Error(EnumLogType.Detail, msg);
                    throw new BaselineException(msg);
                }
            }

            // create the output sub in the new variant resulting from the Clip or Erase
            var resultingOutDir = outputDirectory.CreateSubdirectory(settings.TemplateGdb);

            var variantType = VariantDataHelper.DetermineVariantType(variantPath);
            baselineLogger.Info(EnumLogType.Function, $@"Template {variantString} {variantType} Geodatabase will be used");

            // copy the gdbs from templates
            switch (variantType)
            {
                case VariantType.Measure:
                    if (sourceContainsTerrain)
                        IOHelper.CopyDirectory(settings.UserTemplateMeasureSeaGdbPath, resultingOutDir.FullName, true);
                    else
                        IOHelper.CopyDirectory(settings.UserTemplateMeasureGdbPath, resultingOutDir.FullName, true);

                    break;
                case VariantType.Variant:
                    if (sourceContainsTerrain)
                        IOHelper.CopyDirectory(settings.UserTemplateVariantSeaGdbPath, resultingOutDir.FullName, true);
                    else
                        IOHelper.CopyDirectory(settings.UserTemplateVariantGdbPath, resultingOutDir.FullName, true);

                    break;
            }
            baselineLogger.Info(EnumLogType.Function,
                $@"Created Geo database '{resultingOutDir.Name}' from template in new output {variantString} {variantType} stored at '{outputDirectory.FullName}'");

            // create output variant dir with all the necessary subdirs
            VariantDataHelper.CreateDataStructure(outputDirectory, variantType);
            baselineLogger.Info(EnumLogType.Function, $@"Created datastructure for output {variantType} '{outputDirectory.Name}' in area stored at '{areaPath}'");

            var metaInfoDir = VariantDataHelper.VariantSubDirectory(variantPath, DataProtocol.Directories.MetaInfo);
            var outputMetaInfoDir = VariantDataHelper.VariantSubDirectory(outputDirectory.FullName, DataProtocol.Directories.MetaInfo);

            // copy the metainfo, the log file of this function is renamed with .old so that it is known that there has been a prior log saved
            var nameToNameMapping = new Dictionary<string, string>() {{functionName + @".log", functionName + @".old.log"}};
            IOHelper.CopyDirectory(metaInfoDir.FullName, outputMetaInfoDir.FullName, true, nameToNameMapping);
            baselineLogger.Info(EnumLogType.Function, $@"Copied all metainfo data (mainly log and list files) from original {variantType} {variantName}");

            // The list files describe the source and are copied unchanged, so after clipping they
            // may name features that no longer exist.
            baselineLogger.Warn(EnumLogType.Function, $@"Warning: the copied list files in the {DataProtocol.Directories.MetaInfoLijsten} folder of the new {variantType} can be invalid");

            // For a land-to-sea clip the full terrain is first turned into a raster in the output,
            // and then the terrain and its feature classes are removed except weirs and terrain
            // jumps, before any clipping takes place.
            if (specialLandToSeaClip)
            {
                var sourceGdb = GdbWorkspaceHelper.OpenBaselineGdb(variantPath);
                var outputGdb = GdbWorkspaceHelper.OpenBaselineGdb(outputDirectory.FullName);
                var terrainRaster =  sourceGdb.PathName + @"\" + DataProtocol.Elevationmodel.TerrainFeatureDatasetname + @"\"+ DataProtocol.Elevationmodel.TerrainElevationmodelName;
                var outputRaster = outputGdb.PathName + @"\elevation_raster_complete";
                baselineLogger.Info(EnumLogType.Detail, @"Convert total terrain to PROJECTED raster: " + outputRaster);
                baselineLogger.Info(EnumLogType.Function, @"Convert total terrain to PROJECTED raster: " + outputRaster);
                geoProcessor.TerrainToRaster(terrainRaster, outputRaster);

                // now in the output variant the new raster should be there and now for this raster we have to delete all terrain elements, except for Weirs and TerrainJumps
                baselineLogger.Info(EnumLogType.Detail, @"Deleting terrain and corresponding featureclasses before projecting (except: " + DataProtocol.WeirsRoutes.DatasetName + " and " + DataProtocol.TerrainJumpsRoutes.DatasetName + ")");
                baselineLogger.Info(EnumLogType.Function, @"Deleting terrain and corresponding featureclasses before projecting (except: " + DataProtocol.WeirsRoutes.DatasetName + " and " + DataProtocol.TerrainJumpsRoutes.DatasetName + ")");
                FeatureClassHelper.DeleteTerrainExceptBaselineSea(outputGdb, DataProtocol.Elevationmodel.TerrainFeatureDatasetname, DataProtocol.Elevationmodel.TerrainElevationmodelName);
            }

            progressUpdate?.Invoke(step++);

            // now start actual clip or erase operations
            messageUpdate?.Invoke($@"Actual {operation} operation started");
            baselineLogger.Info(EnumLogType.Function, $@"Actual {operation} operation started with featureclass: {FeatureClassHelper.FeatClsName(clippingFc)}");
            Extract(clippingFc, variantPath, outputDirectory.FullName, operation, variantType, sourceContainsTerrain, message2Update, geoProcessor, baselineLogger, specialLandToSeaClip);

            progressUpdate?.Invoke(step++);

            // A terrain is built only for a land variant of type Variant; measures, sea variants
            // and land-to-sea clips do not get one.
            if(variantType == VariantType.Variant && !sourceContainsTerrain && !specialLandToSeaClip)
            {
                // final step build terrain model in the case of variant
                messageUpdate?.Invoke("Final step: build terrain in the case of variant...");
                var terrainName = outputDirectory.FullName + @"\" + DataProtocol.Files.BaselineGdb + @"\" + DataProtocol.Elevationmodel.TerrainFeatureDatasetname + @"\" + DataProtocol.Elevationmodel.TerrainElevationmodelName;

                baselineLogger.Info(EnumLogType.Function, "Final step: build terrain in the case of variant...");
                geoProcessor.TerrainBuild(terrainName);
                baselineLogger.Info(EnumLogType.Function, "End of build terrain");
            }

            baselineLogger.Debug(EnumLogType.Function, $"End memory: {SystemHelper.GetMemoryProcessMb()} MB");
            baselineLogger.Info(EnumLogType.Function, $@"Actual {operation} operation finished");
        }

        /// <summary>
        /// Common function for Clip and Erase actions
        /// </summary>
        /// <param name="clippingFc">The clipping polygon featureclass</param>
        /// <param name="inputDir">Path to input gdb</param>
        /// <param name="outputDir">Path to output gdb</param>
        /// <param name="operation">Spatial operation for extracting</param>
        /// <param name="variantType">Measure or Variant</param>
        /// <param name="isSeaVariant">If set inputDir contains raster</param>
        /// <param name="messageUpdate">Function to be notified whenever the UI Text needs to be returned</param>
        /// <param name="geoProcessor">GeoProcessor object</param>
        /// <param name="baselineLogger">Function to be notified of the progress</param>
        /// <param name="specialLandToSeaClip">Specific variant to clip a land only variant to the sea part only</param>
        private static void Extract(IFeatureClass clippingFc, string inputDir, string outputDir, GeoProcessor.SpatialOperation operation, VariantType variantType, bool isSeaVariant, MessageHandler messageUpdate, 
            GeoProcessor geoProcessor, BaselineLogger baselineLogger, bool specialLandToSeaClip)
        {
            // This flag is passed on as the terrain-present argument and holds under the same
            // condition as the terrain build afterwards.
            var checkRecordsAfterClip = variantType == VariantType.Variant && !isSeaVariant && !specialLandToSeaClip;

            var inputWorkspace = GdbWorkspaceHelper.OpenBaselineGdb(inputDir);
            var outputWorkspace = GdbWorkspaceHelper.OpenBaselineGdb(outputDir);

            var inputFeatureWorkspace = (IFeatureWorkspace) inputWorkspace;
            // Only feature classes inside feature datasets are processed; standalone classes at
            // the workspace root are not visited.
            var enumDatasetName = inputWorkspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            var inputDatasetName = enumDatasetName.Next();
            while (inputDatasetName != null)
            {
                var inFeatureDataset = inputFeatureWorkspace.OpenFeatureDataset(inputDatasetName.Name);
                var isElevation = inputDatasetName.Name.Equals(@"elevation", StringComparison.OrdinalIgnoreCase);

                // line clip on every fc
                var enumDataset = inFeatureDataset.Subsets;
                baselineLogger.Debug(EnumLogType.Function, $"Now will {operation} lines on featuredataset: {inputDatasetName.Name}");
                var dataset = enumDataset.Next();
                while (dataset != null)
                {
                    if (dataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        var inputFeatureClass = (IFeatureClass) dataset;
                        var inputFeatClsName = dataset.Name;
                        if (inputFeatureClass.ShapeType == esriGeometryType.esriGeometryPolyline)
                        {
                            ClipGivenDataset(clippingFc, operation, messageUpdate, geoProcessor, baselineLogger,
                                inputFeatureClass, inputFeatClsName, outputWorkspace, checkRecordsAfterClip, isElevation, inputWorkspace);
                        }
                    }
                    dataset = enumDataset.Next();
                }

                // polygon clip on every fc
                baselineLogger.Debug(EnumLogType.Function, $"Now will {operation} polygons on featuredataset: {inputDatasetName.Name}");
                enumDataset.Reset();
                dataset = enumDataset.Next();
                while (dataset != null)
                {
                    if (dataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        var inputFeatureClass = (IFeatureClass) dataset;
                        var inputFeatClsName = dataset.Name;
                        if (inputFeatureClass.ShapeType == esriGeometryType.esriGeometryPolygon)
                        {
                            // additional attention if we are dealing with the MeasureBoundary featureClass, repair geometry before Processing
                            // and generalize it before the clip is performed
                            if (inputFeatClsName.Equals(DataProtocol.MeasureBoundary.DatasetName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // to repair the input geometry before Clip or Erase
                                // https://support.esri.com/en/technical-article/000005523
                                baselineLogger.Debug(EnumLogType.Function, $@"Call repair geometry before processing: {inputFeatClsName}");
                                geoProcessor.RepairGeometry(inputFeatureClass);

                                baselineLogger.Debug(EnumLogType.Function, $@"Call Generalize on: {inputFeatClsName}");
                                geoProcessor.Generalize(inputWorkspace.PathName + "\\" + inputDatasetName.Name + "\\" + inputFeatClsName);
                            }

                            ClipGivenDataset(clippingFc, operation, messageUpdate, geoProcessor, baselineLogger,
                                inputFeatureClass, inputFeatClsName, outputWorkspace, checkRecordsAfterClip, isElevation, inputWorkspace);
                        }
                    }
                    dataset = enumDataset.Next();
                }

                // point clip on every fc
                baselineLogger.Debug(EnumLogType.Function, $"Now will {operation} points on featuredataset: {inputDatasetName.Name}");
                enumDataset.Reset();
                dataset = enumDataset.Next();
                while (dataset != null)
                {
                    if (dataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        var inputFeatureClass = (IFeatureClass) dataset;
                        var inputFeatClsName = dataset.Name;
                        if (inputFeatureClass.ShapeType == esriGeometryType.esriGeometryPoint)
                        {
                            ClipGivenDataset(clippingFc, operation, messageUpdate, geoProcessor, baselineLogger,
                                inputFeatureClass, inputFeatClsName, outputWorkspace, checkRecordsAfterClip, isElevation, inputWorkspace);
                        }
                    }
                    dataset = enumDataset.Next();
                }

                inputDatasetName = enumDatasetName.Next();
            }

            // landpart-only: sea part of variant with landgrid raster
            if (isSeaVariant)
            {
                // For Erase the raster is clipped with an inverse polygon, built from the clip
                // polygons and the extent of all feature datasets, because the raster tool only
                // keeps what is inside.
                IFeatureClass clipFc = clippingFc;
                if (operation == GeoProcessor.SpatialOperation.Erase)
                {
                    // temp clip featclass needs to be created -> this is only for the raster erase function
                    messageUpdate?.Invoke("Creating temporary INVERSE clip polygon for raster");
                    baselineLogger.Debug(EnumLogType.Function, $"Creating temporary INVERSE clip polygon for raster");
                    var envelope = geoProcessor.GetEnvelopeOfAllFeatureDatasets(inputWorkspace);
                    clipFc = geoProcessor.CreateEraseFeatureClass(clippingFc, envelope);
                }

                var rasterName = @"elevation_raster";
                messageUpdate?.Invoke($@"{operation} on {rasterName}");

                // delete the output raster if already existing
                if (GdbWorkspaceHelper.WorkspaceContainsRasterElevation(outputWorkspace, rasterName))
                {
                    var enumDs = outputWorkspace.get_Datasets(esriDatasetType.esriDTRasterDataset);
                    var destDataset = enumDs.Next();
                    while (destDataset != null)
                    {
                        if (destDataset.Name == rasterName)
                        {
                            destDataset.Delete();
                            baselineLogger.Debug(EnumLogType.Function, @"elevation_raster deleted in output variant");
                            break;
                        }
                        destDataset = enumDs.Next();
                    }
                }

                baselineLogger.Debug(EnumLogType.Function, $@"Now will clip {rasterName}");
                geoProcessor.ClipRaster(clipFc, inputWorkspace.PathName + "\\" + rasterName, outputWorkspace.PathName + "\\" + rasterName);
                baselineLogger.Debug(EnumLogType.Function, $@"{operation} on {rasterName} successful");
            }

            // Apply only to measure layer
            if (variantType == VariantType.Measure)
            {
                // delete empty featclasses
                GdbWorkspaceHelper.RemoveEmptyFeatureClasses(outputWorkspace);
            }
        }

        /// <summary>
        /// Checks if both classes are either point or polyline or polygon featureclass and if so performs Clip operation, after this the outputfcs matching the inputdataset
        /// are replaced with the newly created clip featureclasses
        /// </summary>
        /// <param name="inputFeatureClass">One of the input featureclasses which has to figure in the clip procedure (polyline, point, polygon)</param>
        /// <param name="inputFeatureClassName">Name of the input featureclass without full path</param>
        /// <param name="outputWorkspace">Workspace in which is saved the output featureclass of the Clip</param>
        /// <param name="inputWorkspace">Workspace in which is saved the inputfeatureclass present</param>
        /// <param name="clippingFc">The featureclass to Clip with</param>
        /// <param name="terrainPresent">There is terrain present within this database</param>
        /// <param name="partOfTerrain">The clip action with certain featureclasses (Terrain, Stones) will have to be performed within an editsession</param>
        /// <param name="operation">Spatial operation for extracting</param>
        /// <param name="messageUpdate">Function to be notified whenever the UI Text needs to be returned</param>
        /// <param name="geoProcessor">GeoProcessor object</param>
        /// <param name="baselineLogger">Function to be notified of the progress</param>
        private static void ClipGivenDataset(IFeatureClass clippingFc, GeoProcessor.SpatialOperation operation, MessageHandler messageUpdate, GeoProcessor geoProcessor, 
            BaselineLogger baselineLogger, IFeatureClass inputFeatureClass, string inputFeatureClassName, IWorkspace outputWorkspace, bool terrainPresent, bool partOfTerrain, IWorkspace inputWorkspace)
        {
            // open the input featureclass from the output workspace matching the input featureclass name
            var matchingFeatureClass = FeatureClassHelper.OpenFeatureClass(outputWorkspace, inputFeatureClassName);

            if (inputFeatureClass.ShapeType != esriGeometryType.esriGeometryPolygon
                && inputFeatureClass.ShapeType != esriGeometryType.esriGeometryPolyline
                && inputFeatureClass.ShapeType != esriGeometryType.esriGeometryPoint) return;

            // send update i.r.o. the UI thread
            messageUpdate?.Invoke($@"{operation} on {inputFeatureClassName}");

            // before starting skip empty input feat classes
            if (inputFeatureClass.FeatureCount(null) == 0)
            {
                baselineLogger.Info(EnumLogType.Function, $@"Featureclass to {operation} '{inputFeatureClassName}' is empty, it will be skipped");
                return;
            }

            // before starting skip not present input feat classes
            if (matchingFeatureClass == null)
            {
                baselineLogger.Info(EnumLogType.Function, $@"Featureclass to {operation} '{inputFeatureClassName}' is not present in output geodatabase '{outputWorkspace.PathName}'");
                return;
            }

            // work out full path for temporary output featureclass
            var origFeatClsName = ((IDataset)matchingFeatureClass).Name;

            var origFeatClsPath = matchingFeatureClass.FeatureDataset != null ?
                outputWorkspace.PathName + "\\" + matchingFeatureClass.FeatureDataset.Name :
                outputWorkspace.PathName;

            var interMediateOutputFCClipName = string.Empty;

            var startMem = SystemHelper.GetMemoryProcessMb();
            baselineLogger.Info(EnumLogType.Function, $"Start {operation} with inFeatureClass: {inputFeatureClassName}");

            // Temporary results sit next to the target class, e.g. "out.gdb\\roads_Clip" and
            // "out.gdb\\roads_single"; names repeat per call, so each is deleted before the next
            // class is processed.
            interMediateOutputFCClipName = $@"{origFeatClsPath}\{origFeatClsName}_{operation}";

            switch (operation)
            {
                case GeoProcessor.SpatialOperation.Clip:
                    geoProcessor.Clip(inputFeatureClass, clippingFc, interMediateOutputFCClipName);
                    break;
                case GeoProcessor.SpatialOperation.Erase:
                    geoProcessor.Erase(inputFeatureClass, clippingFc, interMediateOutputFCClipName);
                    break;
            }

            var endMem = SystemHelper.GetMemoryProcessMb();
            baselineLogger.Debug(EnumLogType.Function, $"{operation} to temporary featureclass: {Path.GetFileName(interMediateOutputFCClipName)} successful. DMem: {endMem - startMem:#0} MB, Mem: {endMem:#0} MB");

            string singlepartOutFC;
            // do not execute the multi to single part conversion in case of a point featureclass
            if (inputFeatureClass.ShapeType != esriGeometryType.esriGeometryPoint)
            {
                // in order to avoid multipart outputfeatureclasses there is action needed here
                string mutlipartToSinglepartFCName = "single";
                singlepartOutFC = origFeatClsPath + @"\" + origFeatClsName + @"_" + mutlipartToSinglepartFCName;

                baselineLogger.Debug(EnumLogType.Function, "Start MultipartToSinglepart");
                var multiToSingleMem = SystemHelper.GetMemoryProcessMb();
                geoProcessor.MultiToSingle(interMediateOutputFCClipName, singlepartOutFC);
                var multiToSingleMemEnd = SystemHelper.GetMemoryProcessMb();
                baselineLogger.Debug(EnumLogType.Function, $"MultipartToSinglepart Ready. Output: {Path.GetFileName(singlepartOutFC)}. DMem: {multiToSingleMemEnd - multiToSingleMem:#0} MB, Mem: {multiToSingleMemEnd:#0} MB");

                geoProcessor.Delete(interMediateOutputFCClipName);
            }
            else
            {
                baselineLogger.Debug(EnumLogType.Function, "Point featureclass. No MultipartToSinglepart will be performed.");
                singlepartOutFC = interMediateOutputFCClipName;
            }

            // Copy remaining records in the temporary featureclass to the output featureclass.
            var copiedRecords = 0;

            var memStartCopy = SystemHelper.GetMemoryProcessMb();
            baselineLogger.Debug(EnumLogType.Function, "Start copying records from single part fc " + Path.GetFileName(singlepartOutFC) + " to output featureclass: " + origFeatClsPath + "\\" + origFeatClsName);

            // featureclass is part of Terrain and thus has to be edited within an edit session
            if(partOfTerrain)
            {
                baselineLogger.Debug(EnumLogType.Function, "Featureclass is PART OF TERRAIN, will copy records within edit session");
                copiedRecords = FeatureClassHelper.CopyRecordsToFeatureClassArcObjectsWithEditSession(singlepartOutFC, origFeatClsPath + "\\" + origFeatClsName);
            }
            else
                copiedRecords = FeatureClassHelper.CopyRecordsToFeatureClassArcObjects(singlepartOutFC, origFeatClsPath + "\\" + origFeatClsName);

            var memEndCopy = SystemHelper.GetMemoryProcessMb();

            baselineLogger.Debug(EnumLogType.Function, $"Copying records to output featureclass Ready, {copiedRecords} records copied. DMem: {memEndCopy - memStartCopy:#0} MB, Mem: {memEndCopy:#0} MB");

            // remove the temporary output fc
            geoProcessor.Delete(singlepartOutFC);

            // next step: copying over of the eventdata for the clipped route featureclasses
            var matchingFeatureClassName = ((IDataset)matchingFeatureClass).Name;
            // A route class "x_routes" takes its events from the table "x_events" in the input,
            // copying only events that match routes still present after the clip.
            if (matchingFeatureClassName.ToLower().EndsWith(@"_routes"))
            {
                var eventName = matchingFeatureClassName.ToLower().Replace(@"_routes", @"_events");
                baselineLogger.Debug(EnumLogType.Function, $@"Start {operation} with route events: {eventName}");
                startMem = SystemHelper.GetMemoryProcessMb();
                geoProcessor.CopyMatchingEventRecords(outputWorkspace, matchingFeatureClassName, inputWorkspace, eventName, eventName);
                endMem = SystemHelper.GetMemoryProcessMb();
                baselineLogger.Debug(EnumLogType.Function, $"{operation} on events successful. DMem: {endMem - startMem:#0} MB, Mem: {endMem:#0} MB");
            }

            // Forcing collection releases COM references from the geoprocessing calls between
            // classes, keeping locks and memory from building up over many classes.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
