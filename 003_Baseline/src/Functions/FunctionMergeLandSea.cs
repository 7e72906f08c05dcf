/*
 * Merges a land variant and a sea variant into one variant. It clips both to a chosen polygon,
 * brings the clipped source variant into the destination's coordinate system, turns it into a
 * measure, and assimilates that measure into the clipped destination. Execute drives six logged
 * steps, and the dialog's bool decides the direction: which variant is the source, and whether
 * projection goes towards WGS84 or towards the projected system in Settings.Projection. The
 * private project helpers copy a variant folder, then replace each feature dataset in the copy
 * with a reprojected one. Intermediate folders and the clipping geodatabase sit beside the
 * variants and, except for the first clip, are reused on a rerun.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using DirectoryInfo = System.IO.DirectoryInfo;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Path = System.IO.Path;
using Directory = System.IO.Directory;
using SearchOption = System.IO.SearchOption;

namespace Baseline.Functions
{
    public class FunctionMergeLandSea : BaselineFunction
    {
        /// <summary>
        /// ProgressSteps is set to 6, matching the six STEP messages that Execute reports.
        /// </summary>
        public FunctionMergeLandSea() : base("Function Merge land and Sea", 3)
        {
            ProgressSteps = 6;
        }

        /// <summary>
        /// Expects uiResult to be a List&lt;object&gt; in fixed order: land variant path, sea
        /// variant path, a bool telling whether the sea variant is geographic, the clipping
        /// IFeatureClass, and the transformation method name. A wrong type or a shorter list fails
        /// at the casts below.
        /// </summary>
        public override void Execute(object uiResult)
        {
            if (uiResult == null)
            {
                return;//if user cancelled, do nothing
            }

            // The start time and memory reading are compared with the values taken at the end for
            // the final elapsed-minutes and memory log line.
            DateTime start = DateTime.Now;
            var gbMem = SystemHelper.GetMemoryProcessMb();
            Baseline.Log.Debug(EnumLogType.ArcToolbox,
                $"Merge Land and Sea 2020-08. Begin memory: {gbMem:#0.#} MB");

            var uiValues = (List<object>)uiResult;
            var landVariantPath = (string)uiValues[0];
            var seaVariantPath = (string)uiValues[1];
            var selectedSeaVariantIsGeographic = (bool)uiValues[2];
            var clippingFc = (IFeatureClass)uiValues[3];
            var transformMethod = (string)uiValues[4];

            // One trailing backslash is stripped so that Path.GetFileName and
            // Path.GetDirectoryName work on the folder itself. For "work\\sea\\", GetFileName
            // would give an empty string and GetDirectoryName would give "work\\sea" instead of
            // "work". Only one backslash is removed.
            if (landVariantPath.EndsWith("\\"))
            {
                landVariantPath = landVariantPath.Substring(0, landVariantPath.Length - 1);
            }
            if (seaVariantPath.EndsWith("\\"))
            {
                seaVariantPath = seaVariantPath.Substring(0, seaVariantPath.Length - 1);
            }

            // Only the sea path is checked for elevation_raster, so swapping the two inputs is
            // caught here when the folder given as sea lacks that raster.
            if (!GdbWorkspaceHelper.VariantContainsElevationRaster(seaVariantPath))
            {
                throw new BaselineException("Selected Sea variant " + seaVariantPath + " doesn't seem to be a sea variant. It doesn't contain elevation_raster");
            }

            // The source is the variant that is reprojected and merged in; the destination keeps
            // its coordinate system and receives the result. With a geographic sea variant, land
            // is the source and sea the destination; with a projected sea variant the roles swap.
            var srcVariantPath = selectedSeaVariantIsGeographic ? landVariantPath : seaVariantPath; //src = source
            var dstVariantPath = selectedSeaVariantIsGeographic ? seaVariantPath : landVariantPath; //dst = destination
            // Settings.Projection must parse as an integer factory code, since it is compared with
            // FactoryCode values and passed to the projection tool. A non-numeric or empty setting
            // stops the run before anything is written.
            if (!int.TryParse(Settings.Projection, out var projectionSetting))
            {
                throw new BaselineException("No projected coordinate system defined in settings. Select one and try again.");
            }

            //clip the schematisation area
            var clipDirPath = Path.GetDirectoryName(dstVariantPath);
            var fgdbClippingPolygonsName = "clipping.gdb";
            // The clipping geodatabase is placed in the destination's parent folder and is opened
            // if it already exists, so reruns find the projected polygon made earlier.
            var fgdbClippingPolygonspath = Path.Combine(clipDirPath, fgdbClippingPolygonsName);
            ProgressUpdate?.Invoke(Progress++);
            MessageUpdate?.Invoke("STEP 1. Will create FGDB for the projected clipping");
            Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 1. Will open (or create a new) FGDB for the projected clipping polygon: {fgdbClippingPolygonspath}");
            var clippingWS = GdbWorkspaceHelper.CreateAndOrOpenFileGdbWorkspace(fgdbClippingPolygonspath);
            var netCdfFeatureClassName = FeatureClassHelper.FeatClsName(clippingFc);
            // The projected copy takes the input polygon's feature class name plus _PROJ, so
            // "area" becomes "area_PROJ". Its existence in clipping.gdb, checked by name only, is
            // what lets a rerun skip the projection.
            var netCdfProjFeatureClassName = netCdfFeatureClassName + "_PROJ";
            var geoDataset = (IGeoDataset)clippingFc;
            var netCdfProjPath = clippingWS.PathName + "\\" + netCdfProjFeatureClassName;
            ProgressUpdate?.Invoke(Progress++);
            MessageUpdate?.Invoke("STEP 1. Projection netcdf polygon " + netCdfProjFeatureClassName);

            //project the clipping polygon
            if (selectedSeaVariantIsGeographic)
            {
                //check if it is in WGS84, we can only project if it is in WGS84
                if (geoDataset.SpatialReference.FactoryCode != 4326)
                {
                    // In the geographic case the polygon matches the sea destination, so it must
                    // have factory code 4326. The projected copy is built for clipping the land
                    // source.
                    var errUnsupportedProj = "chosen netCDF has to be in WGS84";
                    Baseline.Log.Error(EnumLogType.ArcToolbox, errUnsupportedProj);
                    throw new BaselineException(errUnsupportedProj);
                }
                //check for the land variant whether it contains only datasets with expected spatial reference (settings)
                //only check is gdb's contained in variant has same one as measure, as gdb's can be in different projections
                CheckSpatialReferenceVariantAgainstGiven(srcVariantPath, projectionSetting);
                // An existing _PROJ class is reused as is, even if it came from another polygon
                // with the same name or another transform method.
                if (FeatureClassHelper.ExistsFeatureClass(clippingWS, netCdfProjFeatureClassName ?? ""))
                {
                    Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 1. Projected netcdf polygon {netCdfProjPath} already exists, won't create again.");
                }
                else
                {
                    Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 1. Will now project netcdf polygon");
                    // Projects the polygon from WGS84 into the settings coordinate system, writing
                    // it into clipping.gdb under the _PROJ name.
                    Baseline.GeoProcessor.ProjectDatasetToGiven(FeatureClassHelper.GetPathName(clippingFc), netCdfProjPath, projectionSetting, transformMethod);
                    Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 1. Projected netcdf polygon created: {netCdfProjPath}");
                }
            }
            else
            {
                //in case of the land variant, make sure the polygon is in the projected reference id (settings)
                if (geoDataset.SpatialReference.FactoryCode != projectionSetting)
                {
                    // Here the polygon matches the projected land destination and must already be
                    // in the settings system. Unlike the geographic branch, the source's feature
                    // datasets are not checked against the setting.
                    var errUnsupportedProj = $"chosen netCDF has to be in the spatial reference specified in settings: {projectionSetting}";
                    Baseline.Log.Error(EnumLogType.ArcToolbox, errUnsupportedProj);
                    throw new BaselineException(errUnsupportedProj);
                }

                if (FeatureClassHelper.ExistsFeatureClass(clippingWS, netCdfProjFeatureClassName ?? ""))
                {
                    Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 1. Projected netcdf polygon {netCdfProjPath} already exists, won't create again.");
                }
                else
                {
                    Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 1. Will now project netcdf polygon");
                    // In this branch the _PROJ copy is geographic. The suffix is the same in both
                    // directions, so the name alone does not tell which system the copy holds.
                    Baseline.GeoProcessor.ProjectDatasetToGeographic(FeatureClassHelper.GetPathName(clippingFc), netCdfProjPath, transformMethod);
                    Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 1. Projected netcdf polygon created: {netCdfProjPath}");
                }
            }


            //clip the destination variant to the polygon
            string clippedSeaVariantName = selectedSeaVariantIsGeographic ? Path.GetFileName(dstVariantPath) + "_CLIPPED_ls" : Path.GetFileName(dstVariantPath) + "_CLIPPED_sl";
            // The clipped destination sits beside the destination folder, and the suffix records
            // the direction. For example, sea becomes sea_CLIPPED_ls when the sea variant is
            // geographic, and land becomes land_CLIPPED_sl otherwise.
            string clippedSeaVariantPath = Path.Combine(Path.GetDirectoryName(dstVariantPath), clippedSeaVariantName);
            ProgressUpdate?.Invoke(Progress++);
            MessageUpdate?.Invoke("STEP 2. Creating First clipped variant " + clippedSeaVariantName);
            // Unlike the later steps, this result is always deleted and rebuilt, so step 6 writes
            // its measure list into a freshly clipped variant on every run.
            if (Directory.Exists(clippedSeaVariantPath))
            {
                Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 2. First clipped variant {clippedSeaVariantName} already exists. It will be deleted and created again");
                Directory.Delete(clippedSeaVariantPath, true);
            }
            Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 2. Now will perform FIRST clip on: {Path.GetFileName(dstVariantPath)} with polygon: {netCdfFeatureClassName}");
            // The destination is clipped with the original polygon, because step 1 checked that
            // this polygon is already in the destination's coordinate system.
            FunctionClip.PerformClipToNewMeasure(dstVariantPath, clippedSeaVariantName, clippingFc, Baseline.Log,
                Settings, Baseline.GeoProcessor, ProgressUpdate);
            Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 2. First Clip finished. Result variant: {clippedSeaVariantPath}");

            //clip the source variant to the projected polygon
            string clippedLandVariantName = selectedSeaVariantIsGeographic ? Path.GetFileName(srcVariantPath) + "_CLIPPED_ls" : Path.GetFileName(srcVariantPath) + "_CLIPPED_sl";
            string clippedLandVariantPath = Path.Combine(Path.GetDirectoryName(srcVariantPath), clippedLandVariantName);
            ProgressUpdate?.Invoke(Progress++);
            MessageUpdate?.Invoke("STEP 3. Creating Second clipped variant " + clippedLandVariantName);
            // Opens the _PROJ polygon made or found in step 1. It is in the source's coordinate
            // system and serves as the clip boundary for the source here and, in the geographic
            // case, for the raster in step 4.
            var clippedSeaProjFc = FeatureClassHelper.OpenFeatureClass(clippingWS, netCdfProjFeatureClassName ?? "");
            // A clipped source left by an earlier run is kept unchanged, so a changed polygon or
            // input only reaches this step once that folder is removed.
            if (!Directory.Exists(clippedLandVariantPath))
            {
                if (selectedSeaVariantIsGeographic)
                {
                    Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 3. Now will perform SECOND (special) clip on: {Path.GetFileName(srcVariantPath)} with polygon: {netCdfProjFeatureClassName}. Will also convert terrain to raster and delete terrain.");
                    // The trailing true selects the clip mode that the log message describes, with
                    // terrain converted to raster and then deleted. The two optional arguments
                    // before it stay null.
                    FunctionClip.PerformClipToNewMeasure(srcVariantPath, clippedLandVariantName, clippedSeaProjFc, Baseline.Log, Settings, Baseline.GeoProcessor, ProgressUpdate, null, null, true);
                }
                else
                {
                    Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 3. Now will perform SECOND clip on: {Path.GetFileName(srcVariantPath)} with polygon: {netCdfProjFeatureClassName}");
                    FunctionClip.PerformClipToNewMeasure(srcVariantPath, clippedLandVariantName, clippedSeaProjFc, Baseline.Log, Settings, Baseline.GeoProcessor, ProgressUpdate);
                }
                Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 3. Second Clip finished. Result variant: {clippedLandVariantPath}");
            }
            else
            {
                Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 3. Second clipped variant {clippedLandVariantName} already exists. Won't clip again.");
            }


            ProgressUpdate?.Invoke(Progress++);

            //PROJECT to opposite direction and convert terrain (points) to raster
            MessageUpdate?.Invoke("STEP 4. Terrain/Raster conversion & Projection");
            var projClippedLandVariantName = clippedLandVariantName + "_PROJ";
            // The projected source is the clipped name plus _PROJ, such as land_CLIPPED_ls_PROJ,
            // placed beside the source folder. Its presence is what skips this step on a rerun.
            string projClippedLandVariantPath = Path.Combine(Path.GetDirectoryName(srcVariantPath), projClippedLandVariantName);
            if (!Directory.Exists(projClippedLandVariantPath))
            {
                if (selectedSeaVariantIsGeographic)
                {
                    //project the clipped land variant to WGS84. IMPORTANT: Convert terrain (points) to raster beforehand
                    Baseline.Log.Info(EnumLogType.ArcToolbox,
                        $"STEP 4. Now will perform PROJECT to WGS84 on: {Path.GetFileName(clippedLandVariantName)}.");
                    // The projected polygon is passed so the helper can clip the full raster
                    // before reprojecting it. clippedSeaVariantPath is passed as the output
                    // variant argument.
                    ProjectLandVariantToGeogSeaVariant(clippedLandVariantPath, projClippedLandVariantName, transformMethod, clippedSeaProjFc, clippedSeaVariantPath);
                }
                else
                {
                    //project the land variant onto to original projected sea variant
                    Baseline.Log.Info(EnumLogType.ArcToolbox,
                        $"STEP 4. Now will perform PROJECT to {projectionSetting} on: {Path.GetFileName(clippedLandVariantName)}");
                    //IMPORTANT: convert terrain to raster beforehand!
                    ProjectSeaVariantToProjLandVariant(clippedLandVariantPath, projClippedLandVariantName, projectionSetting, transformMethod);
                }
                // The variant at projClippedLandVariantPath is the input that step 5 converts into
                // a measure.
                Baseline.Log.Info(EnumLogType.ArcToolbox,
                    $"STEP 4. PROJECT finished. Result variant: {projClippedLandVariantPath}");
            }
            else
            {
                Baseline.Log.Info(EnumLogType.ArcToolbox,
                    $"STEP 4. Second clipped variant PROJECTED {projClippedLandVariantName} already exists. Won't project again.");
            }



            string tempMeasureName = Path.GetFileName(srcVariantPath) + "_MEASURE";
            // The temporary measure is named after the original source and placed beside it, so
            // land becomes land_MEASURE regardless of the clip and projection suffixes.
            string tempMeasurePath = Path.Combine(Path.GetDirectoryName(srcVariantPath), tempMeasureName);
            ProgressUpdate?.Invoke(Progress++);
            MessageUpdate?.Invoke("STEP 5. variant2measure " + tempMeasureName);
            if (!Directory.Exists(tempMeasurePath))
            {
                //create new measure (empty)
                Baseline.Log.Info(EnumLogType.ArcToolbox,
                    $"STEP 5. Now will create new empty measure: {tempMeasureName}. Sea? {selectedSeaVariantIsGeographic}");
                // The measure is first created empty, using the geographic flag of the sea
                // selection. The variant-to-measure tool then fills it from the projected source,
                // writing into the same folder path that this call creates.
                FunctionAddVariantOrMeasure.CreateNewVariantOrMeasure(Path.GetDirectoryName(srcVariantPath), tempMeasureName,
                    VariantType.Measure,
                    selectedSeaVariantIsGeographic, Baseline.Log, Settings);
                Baseline.Log.Debug(EnumLogType.ArcToolbox, "STEP 5. Empty measure created.");

                //create new measure based on the new variant
                Baseline.Log.Debug(EnumLogType.ArcToolbox, "STEP 5. Now will fill the empty measure based on: " + projClippedLandVariantName);
                GeoProcessor.ExecuteVariantToMeasureTool(projClippedLandVariantPath, tempMeasurePath);
                Baseline.Log.Info(EnumLogType.ArcToolbox, "STEP 5. Variant2Measure finished. New measure: " + tempMeasurePath);
            }
            else
            {
                Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 5. Variant converted to measure: {tempMeasureName} already exists. Won't create again.");
            }
            //co-opt the FunctionAssimilateMeasures

            ProgressUpdate?.Invoke(Progress++);
            MessageUpdate?.Invoke("STEP 6. Integrating new measure: " + tempMeasureName + " into clipped variant");

            Baseline.Log.Debug(EnumLogType.ArcToolbox, "STEP 6. Now will write a new measure_list on new VARIANT: " + clippedSeaVariantName + ".");
            var namesOfMeasuresToIntegrate = new List<string> { tempMeasurePath };
            // Replaces the clipped destination's measure list with a single entry, the full path
            // of the temporary measure, together with the given comment string. Any list already
            // in that folder is replaced.
            VariantDataHelper.WriteAndReplaceMeasureList(clippedSeaVariantPath, namesOfMeasuresToIntegrate, "# created from FunctionMergeLandSea");

            Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 6. Now will integrate new measure: {tempMeasureName} into clipped variant: {clippedSeaVariantName}");
            // Both branches pass the same object array: the clipped destination path and a true
            // flag. The second constructor argument ends up equal to
            // selectedSeaVariantIsGeographic either way.
            FunctionAssimilateMeasures assimilate = selectedSeaVariantIsGeographic
                ? new FunctionAssimilateMeasures(new object[] { clippedSeaVariantPath, true }, true)
                : new FunctionAssimilateMeasures(new object[] { clippedSeaVariantPath, true }, false);

            // Validate runs before Execute. An exception from either leaves the clipped, projected
            // and measure folders in place, and a rerun reuses all of them except the first clip.
            assimilate.Validate();
            assimilate.Execute();

            Baseline.Log.Info(EnumLogType.ArcToolbox, $"STEP 6. Assimilate ready, final variant: {clippedSeaVariantPath}");
            ProgressUpdate?.Invoke(Progress++);

            var gbMemEnd = SystemHelper.GetMemoryProcessMb();
            Baseline.Log.Info(EnumLogType.ArcToolbox,
                $"Function Merge Land and Sea successfully finished. Elapsed: {(DateTime.Now - start).TotalMinutes:#0.#} min, Mem: {gbMemEnd:#0} MB");
            // Reached only when every step succeeds; any exception thrown above skips this call
            // and the final log line.
            Baseline.Log.FinishFunctionLogger();
        }

        /// <summary>
        /// Builds a copy of the clipped source under projVariantName whose feature datasets are
        /// projected to spatialReferenceId. The source elevation_raster is first turned into points
        /// inside the source geodatabase, so the projection loop carries those points into the
        /// copy. The raster is then removed from the copy.
        /// </summary>
        private void ProjectSeaVariantToProjLandVariant(string variantprojPath, string projVariantName, int spatialReferenceId, string transformMethod)
        {
            //create directory for new variant
            string projNewVariantPath;
            // newVariantDi is the new folder that receives the copy and whose geodatabase becomes
            // the target workspace.
            var newVariantDi = VariantDataHelper.CreateNewVariantDirectory(variantprojPath, projVariantName, out projNewVariantPath);

            //copy contents
            Baseline.Log.Debug(EnumLogType.ArcToolbox, $"Copying {variantprojPath} variant to: {newVariantDi.FullName}");
            // The full copy gives the target a complete variant folder and geodatabase. Its
            // feature datasets are replaced below, while other content stays as copied.
            IOHelper.CopyDirectory(variantprojPath, newVariantDi.FullName, true);
            var sourceWs = GdbWorkspaceHelper.OpenBaselineGdb(variantprojPath);
            var targetWs = GdbWorkspaceHelper.OpenBaselineGdb(newVariantDi.FullName);

            var sourceFeatureWorkSpace = (IFeatureWorkspace)sourceWs;
            var targetFeatureWorkSpace = (IFeatureWorkspace)targetWs;

            var rasterPath = sourceWs.PathName + "\\elevation_raster";
            // Both paths point into the source geodatabase, so the points land in the source's
            // elevation dataset, not in the copy.
            var terrainPath = sourceWs.PathName + "\\elevation\\" + DataProtocol.ChannelPoints.DatasetName;
            Baseline.Log.Debug(EnumLogType.ArcToolbox, "Raster to (GEOG) points: " + terrainPath);
            // This must run before the dataset loop, because the loop projects the source's
            // elevation dataset, including these new points, into the target.
            Baseline.GeoProcessor.RasterToPoints(rasterPath, terrainPath);

            Baseline.Log.Debug(EnumLogType.ArcToolbox, "Adding required fields ELEVATION, CHARACTERISTICS and calculate Elevation from grid_code");
            Baseline.GeoProcessor.AddFieldToFeatureClass(terrainPath, "ELEVATION", "DOUBLE", 50);
            Baseline.GeoProcessor.AddFieldToFeatureClass(terrainPath, "CHARACTERISTICS", "TEXT", 100);
            // Fills ELEVATION with each point's grid_code, the cell value that the
            // raster-to-points conversion writes. CHARACTERISTICS is added but not filled here.
            Baseline.GeoProcessor.CalculateField(terrainPath, "ELEVATION", "[grid_code]");

            // Each source feature dataset is handled in enumeration order. If there are none, the
            // copy is left as copied apart from the raster deletion.
            var datasets = sourceWs.DatasetNames[esriDatasetType.esriDTFeatureDataset];
            {
                var dataset = datasets.Next();
                while (dataset != null)
                {
                    //drop the 'other' gdb's (raster etc.) from the targetWs
                    ((IDataset)targetFeatureWorkSpace.OpenFeatureDataset(dataset.Name)).Delete();

                    //project the gdb's (datasets) to spatial reference
                    Baseline.Log.Debug(EnumLogType.ArcToolbox, "Now will project featuredataset: " + dataset.Name);
                    // The copied dataset with the same name was deleted just before this call, so
                    // the projected output can take that name in the target geodatabase.
                    Baseline.GeoProcessor.ProjectDatasetToGiven(sourceWs.PathName + "\\" + dataset.Name,
                        targetWs.PathName + "\\" + dataset.Name, spatialReferenceId, transformMethod);

                    dataset = datasets.Next();
                }

                Baseline.Log.Debug(EnumLogType.ArcToolbox, "Deleting elevation_raster from projected variant");
                // Removes the copied elevation_raster from the target, leaving the projected
                // elevation points as the target's elevation data.
                FeatureClassHelper.DeleteRasterDataset(targetWs, "elevation_raster");
            }
        }

        /// <summary>
        /// Builds a geographic copy of the clipped, projected land source. The full-extent
        /// elevation_raster_complete is clipped with the projected polygon, the clipped raster is
        /// reprojected into the copy, and each feature dataset in the copy is replaced by a
        /// geographic projection of the source one.
        /// </summary>
        private void ProjectLandVariantToGeogSeaVariant(string variantprojPath, string geogVariantName, string transformMethod, IFeatureClass clippingFc, string outputVariantPath)
        {
            //create directory for new variant
            string geogNewVariantPath;
            var newVariantDi = VariantDataHelper.CreateNewVariantDirectory(variantprojPath, geogVariantName, out geogNewVariantPath);

            //copy contents
            Baseline.Log.Debug(EnumLogType.ArcToolbox, $"Copying {variantprojPath} variant to: {newVariantDi.FullName}");
            IOHelper.CopyDirectory(variantprojPath, newVariantDi.FullName, true);
            var sourceWs = GdbWorkspaceHelper.OpenBaselineGdb(variantprojPath);
            var targetWs = GdbWorkspaceHelper.OpenBaselineGdb(newVariantDi.FullName);
            var targetFeatureWorkSpace = (IFeatureWorkspace)targetWs;

            var unprojElevationGridPath = sourceWs.PathName + "\\elevation_raster_complete";
            // Both rasters live in the source geodatabase: the clip writes the source's
            // elevation_raster from elevation_raster_complete before anything is projected.
            var projClippedRasterPath = sourceWs.PathName + "\\elevation_raster";
            Baseline.Log.Info(EnumLogType.ArcToolbox, "Clip (projected) total raster to (projected) raster: " + projClippedRasterPath);
            // clippingFc is the _PROJ polygon from step 1, which is in the same projected system
            // as this raster.
            Baseline.GeoProcessor.ClipRaster(clippingFc, unprojElevationGridPath, projClippedRasterPath);

            var geogClippedRasterPath = targetWs.PathName + "\\elevation_raster";
            Baseline.Log.Info(EnumLogType.ArcToolbox, "Project clipped raster to (geog) raster: " + geogClippedRasterPath);
            // Only the clipped raster is projected, into the target's elevation_raster, so the
            // geographic raster covers the polygon area rather than the complete grid.
            Baseline.GeoProcessor.ProjectRaster(projClippedRasterPath, geogClippedRasterPath, transformMethod);

            // Uses the same delete-then-project loop as the projected helper, but each dataset
            // goes to the geographic system and there is no raster-to-points step.
            var datasets = sourceWs.DatasetNames[esriDatasetType.esriDTFeatureDataset];
            var dataset = datasets.Next();
            while (dataset != null)
            {
                //drop the 'other' gdb's (raster etc.) from the targetWs
                ((IDataset)targetFeatureWorkSpace.OpenFeatureDataset(dataset.Name)).Delete();

                //project the gdb's (datasets) to GEOGRAPHIC
                Baseline.Log.Debug(EnumLogType.ArcToolbox, "Now will project featuredataset: " + dataset.Name);
                Baseline.GeoProcessor.ProjectDatasetToGeographic(sourceWs.PathName + "\\" + dataset.Name,
                    targetWs.PathName + "\\" + dataset.Name, transformMethod);

                dataset = datasets.Next();
            }
        }

        /// <summary>
        /// Throws on the first feature dataset whose factory code differs from spatialReferenceId,
        /// logging its name and code. A variant with no feature datasets passes.
        /// </summary>
        private void CheckSpatialReferenceVariantAgainstGiven(string variantprojPath, int spatialReferenceId)
        {
            //open all gdb's and check if they are in the same coordinate system, raster don't have spatial reference in FGDB
            var sourceWs = GdbWorkspaceHelper.OpenBaselineGdb(variantprojPath);
            var sourceFeatureWorkSpace = (IFeatureWorkspace)sourceWs;

            var datasets = sourceWs.DatasetNames[esriDatasetType.esriDTFeatureDataset];
            var dataset = datasets.Next();
            while (dataset != null)
            {
                // Each feature dataset is opened only to read its spatial reference; nothing is
                // changed.
                var geodataset = (IGeoDataset)sourceFeatureWorkSpace.OpenFeatureDataset(dataset.Name);
                if (geodataset.SpatialReference.FactoryCode != spatialReferenceId)
                {
                    var err = $"Current featuredataset: {dataset.Name} spatial reference id: {geodataset.SpatialReference.FactoryCode} differs from the one in settings: {spatialReferenceId}. Please correct this an try again";
                    Baseline.Log.Error(EnumLogType.ArcToolbox, err);
                    throw new BaselineException(err);

                }
                dataset = datasets.Next();
            }
        }

        /// <summary>
        /// Opens or creates netCdf.gdb beside outputVariantPath and makes sure it holds an
        /// enclosing polygon for the netCDF file, running the netCDF-to-polygon tool when it is
        /// missing. Both output names come from the file name: depth.nc gives depth_polygon and
        /// depth_polygon_PROJ, but only the first is looked up or created here.
        /// </summary>
        private IWorkspace ConvertNetCdfToPolygon(string outputVariantPath, string netCdfPath,
            out string netCdfFeatureClassName, out string projNetCdfFeatureClassName)
        {
            var fgdbNetCdfPolyName = "netCdf.gdb";
            var fgdbNetCdfPolypath = Path.Combine(Path.GetDirectoryName(outputVariantPath), fgdbNetCdfPolyName);

            //create gdb for polygons
            Baseline.Log.Debug(EnumLogType.ArcToolbox, "STEP 1. Will open (or create a new) FGDB for the netcdf polygons: " + fgdbNetCdfPolypath);
            var ws = GdbWorkspaceHelper.CreateAndOrOpenFileGdbWorkspace(fgdbNetCdfPolypath);
            //create polygon of netcdf
            netCdfFeatureClassName = Path.GetFileNameWithoutExtension(netCdfPath) + "_polygon";
            projNetCdfFeatureClassName = netCdfFeatureClassName + "_PROJ";

            // Advances the shared progress counter and sends a message, in the same way as the
            // steps in Execute.
            ProgressUpdate?.Invoke(Progress++);
            MessageUpdate?.Invoke("STEP 1. Creation Enclosing polygon from netcdf " + netCdfFeatureClassName);
            if (FeatureClassHelper.ExistsFeatureClass(ws, netCdfFeatureClassName))
            {
                Baseline.Log.Info(EnumLogType.ArcToolbox,
                    $"STEP 1. Enclosing polygon {netCdfFeatureClassName} already exists at: {ws.PathName}, won't create again.");
            }
            else
            {
                Baseline.Log.Debug(EnumLogType.ArcToolbox,
                    "STEP 1. Enclosing polygon will be calculated from " + Path.GetFileName(netCdfPath) + " to: " +
                    ws.PathName + "\\" + netCdfFeatureClassName);

                // A false return from the tool is logged and turned into a BaselineException. An
                // existing polygon skips the tool entirely.
                if (GeoProcessor.ExecuteNetCdf2PolygonTool(netCdfPath, ws.PathName))
                {
                    Baseline.Log.Info(EnumLogType.ArcToolbox, "STEP 1. Enclosing polygon created succesfully: " + netCdfFeatureClassName);
                }
                else
                {
                    var err =
                        "Errors while executing 'netCDF to polygon' tool, check logfile and ArcToolbox History";

                    Baseline.Log.Error(EnumLogType.ArcToolbox, err);
                    throw new BaselineException(err);
                }
            }

            return ws;
        }
    }
}
