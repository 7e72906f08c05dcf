/*
 * Re-projects the template geodatabases used for new variants, measures and the other input
 * modules into a chosen projected spatial reference, and stores that choice in the settings. When
 * the choice equals the default template reference, the default templates are copied instead of
 * projected. Otherwise ProjectGeodatabase rebuilds each template: it deletes the old output, and
 * CopyAndProjectGeodatabase copies the default geodatabase and then projects its feature datasets
 * and rasters in place. A terrain model is recreated when the source contains one.
 */
using System.IO;
using System.Linq;
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.Raster;
using ArcGIS.Core.Geometry;
using Baseline.Logic.Constants;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;
using log4net;
using ArcGIS.Desktop.Internal.Framework.Controls;

namespace Baseline.Logic.Logic;

public static class ProjectLogic
{
    public static bool Project(ILog log, SpatialReference spatialReference)
    {
        log.SetLast();

        var debug = new DebugInfo(log, $"Projecting templates to {spatialReference.Name} ({spatialReference.Wkid})");

        log.Message($"Projecting templates to {spatialReference.Name} ({spatialReference.Wkid})", MessageType.Info);

        // Geographic references are refused, and the settings are left unchanged.
        if (spatialReference.IsProjected == false)
        {
            log.Message("Chosen spatialreference is not projected, there is no need to reproject since only WGS 1984 is allowed for sea variants/measures");

            debug.Stop();
            return false;
        }

        // A mismatch with the open variant only produces a warning and does not stop the
        // projection.
        if (!string.IsNullOrEmpty(ProjectItems.ActiveItem))
        {
            using var gdb = GeodatabaseHelper.OpenBaselineGdb(ProjectItems.ActiveItem);
            if (gdb != null)
            {
                if (gdb.CompareSpatialReference(spatialReference.Wkid) == false)
                {
                    log.Message($"Spatial reference of active variant is different then the chosen spatial reference!", MessageType.Warning);
                }
            }
        }

        //Update settings
        LocalSettings.Instance.Projection = spatialReference.Wkid;
        log.Info($"Projection setting updated to: {spatialReference.Wkid}");

        //Check what is being projected
        if (spatialReference.Wkid == ProcessingTerms.DefaultTemplateReference.Wkid) //It is much faster to copy the default templates when if the new reference system is RD
        {
            log.Message($"Chosen spatial reference (RD New) is the default template reference, only a copy is required", MessageType.Info);

            if (IOHelper.CopyDirectory(LogLogic.Instance, LocalSettings.DefaultTemplatesPath, LocalSettings.TemplatesPath) == false)
            {
                log.Message("Failed to copy the default templates, check the installation folder");

                debug.Stop();
                return false;
            }

            log.Message("Successfully copied templates with the RD New (28992) projection", MessageType.Success);

            debug.Stop();
            return true;
        }

        // The five template pairs are joined with &&, so they are done in order and the first
        // failure skips the rest. Templates already rebuilt at that point stay in the new
        // reference.
        if (ProjectGeodatabase(log, GeodatabaseHelper.GetPathToBaselineDatabase(LocalSettings.Instance.GetDefaultTemplate(VariantType.Variant, SurfaceType.Land)),
                GeodatabaseHelper.GetPathToBaselineDatabase(LocalSettings.Instance.GetTemplate(VariantType.Variant, SurfaceType.Land)), spatialReference) &&
            ProjectGeodatabase(log, GeodatabaseHelper.GetPathToBaselineDatabase(LocalSettings.Instance.GetDefaultTemplate(VariantType.Measure, SurfaceType.Land)),
                GeodatabaseHelper.GetPathToBaselineDatabase(LocalSettings.Instance.GetTemplate(VariantType.Measure, SurfaceType.Land)), spatialReference) &&
            ProjectGeodatabase(log, LocalSettings.Instance.GetDefaultBaswaqGeodatabase(SurfaceType.Land, LocalSettings.Instance.BaswaqWaquaTemplateGdb),
                LocalSettings.Instance.GetBaswaqGeodatabasePath(SurfaceType.Land, BaswaqType.Waqua), spatialReference) &&
            ProjectGeodatabase(log, LocalSettings.Instance.GetDefaultBaswaqGeodatabase(SurfaceType.Land, LocalSettings.Instance.BaswaqRgfTemplateGdb),
                LocalSettings.Instance.GetBaswaqGeodatabasePath(SurfaceType.Land, BaswaqType.Rgf), spatialReference) &&
            ProjectGeodatabase(log, LocalSettings.Instance.DefaultInputModuleGdbPath, LocalSettings.Instance.InputModuleGdbPath, spatialReference))
        {
            log.Message($"Successfully projected the templates to {spatialReference.Name} ({spatialReference.Wkid})", MessageType.Success);

            debug.Stop();
            return true;
        }

        log.Message($"Failed to project the templates to {spatialReference.Name} ({spatialReference.Wkid}), project to RD New (28992) to reset the templates", MessageType.Warning);

        debug.Stop();
        return false;
    }

    /// <summary>
    /// Rebuilds one template at outputPath from inputPath. A failed delete of the old output is
    /// only logged. When the input geodatabase cannot be opened, nothing is copied and the method
    /// still returns true. A terrain model in the source is recreated as a default terrain in the
    /// output feature dataset, because a copied terrain would keep the old reference.
    /// </summary>
    public static bool ProjectGeodatabase(ILog log, string inputPath, string outputPath, SpatialReference spatialReference)
    {
        if (GeoTools.Delete(log, outputPath).IsFailed)
        {
            log.Warn("Failed to delete " + outputPath);
        }

        using var inputGeodatabase = GeodatabaseHelper.OpenDatabase(inputPath);
        if (inputGeodatabase != null)
        {
            if (CopyAndProjectGeodatabase(log, inputGeodatabase, outputPath, spatialReference, "", out var warning) == false)
            {
                log.Error($"Could not project template {inputPath}, {warning}");
                return false;
            }

            if (inputGeodatabase.ContainsInDataset(DataProtocol.Elevationmodel.TerrainFeatureDatasetname, DataProtocol.Elevationmodel.TerrainElevationmodelName))
            {
                log.Info("Geodatabase contains elevation model, creating new elevation model that matches with the spatial reference");

                var elevationFeatureDatasetPath = Path.Join(outputPath, DataProtocol.Elevationmodel.TerrainFeatureDatasetname);
                if (GeoProcessor.CreateDefaultTerrain(log, elevationFeatureDatasetPath) == false)
                {
                    log.Error($"Failed to create the elevation model terrain ({elevationFeatureDatasetPath}), templates are not complete");
                    return false;
                }

                log.Info("Created new elevation model");
            }
        }
        
        return true;
    }

    /// <summary>
    /// Copies the whole geodatabase, then projects each feature dataset and raster from the input
    /// over its copy in the output. Returns true exactly when the copy succeeded, so failures of
    /// single datasets or rasters are only logged and do not change the result. warning is empty on
    /// success and holds the reason otherwise.
    /// </summary>
    public static bool CopyAndProjectGeodatabase(ILog log, Geodatabase inputGeodatabase, string outputGeodatabasePath, SpatialReference spatialReference, string transformMethod, out string warning)
    {
        warning = string.Empty;

        var inputPath = inputGeodatabase.GetPath().LocalPath;
        if (GeoTools.Copy(log, inputPath, outputGeodatabasePath, false).IsFailed == false)
        {
            //Project featuredatasets
            foreach (var featureDatasetName in inputGeodatabase.GetFeatureDatasetNames())
            {
                var datasetPath = Path.Join(inputGeodatabase.GetPath().LocalPath, featureDatasetName);
                var projectedPath = Path.Join(outputGeodatabasePath, featureDatasetName);

                bool success;

                // A feature dataset without any datasets only gets its projection defined, because
                // projecting an empty dataset raises errors.
                if (inputGeodatabase.GetDatasetsInFeatureDataset(featureDatasetName).Any() == false) //Prevents errors with empty featurdatasets, (just defines the projection)
                {
                    log.Info("Dataset is empty, using define projection instead of project");
                    success = GeoTools.DefineProjection(log, projectedPath, spatialReference).IsFailed == false;
                }
                else if (GeoTools.ProjectOverride(log, datasetPath, projectedPath, spatialReference, transformMethod).IsFailed)
                {
                    log.Error("Projection failed, trying to define the projection");
                    success = GeoTools.DefineProjection(log, projectedPath, spatialReference).IsFailed == false;
                }
                else
                {
                    success = true;
                }

                if (success == false)
                {
                    log.Error($"Failed to project dataset {datasetPath} to {spatialReference.Name}");
                }
                else
                {
                    log.Info($"Projected dataset {datasetPath} to {spatialReference.Name}");
                }
            }

            //Project all the raster datasets
            foreach (var rasterDatasetDefinition in inputGeodatabase.GetDefinitions<RasterDatasetDefinition>())
            {
                using var rasterDataset = inputGeodatabase.OpenDataset<RasterDataset>(rasterDatasetDefinition.GetName());

                // The result of each raster projection is not checked, and the transform method is
                // passed on unchanged (empty when called from ProjectGeodatabase).
                GeoTools.ProjectRaster(log, rasterDataset.GetPath().LocalPath, Path.Join(outputGeodatabasePath, rasterDatasetDefinition.GetName()), spatialReference, transformMethod, null);
            }
        }
        else
        {
            warning = "Failed to copy geodatabase, could not project";
        }

        return warning == string.Empty;
    }
}
