using System.IO;
using ArcGIS.Core.Data;
using Baseline.Logic.Constants;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Processing;
using Baseline.Logic.Properties;
using log4net;
using ArcGIS.Core.Geometry;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;

namespace Baseline.Logic.Logic
{
    /// <summary>
    /// Converts a variant between land and sea by creating a new variant from a template and
    /// copying the projected geodatabase into it.
    /// </summary>
    public static class TransformLogic
    {
        /// <summary>
        /// Transform a Sea variant to a Land variant. Elevationmodel need s to be created, and projection need to be set to measurement, 
        /// </summary>
        /// <param name="log">logger that needs to log messages</param>
        /// <param name="variant">the variant that needs to be converted</param>
        /// <param name="outputPath">is the output path where the land variant will be created</param>
        /// <param name="projection">is the projection to which the sea variant needs to be converted</param>
        /// <returns>a variant is being made</returns>
        public static Variant SeaToLand(ILog log, Variant variant, string outputPath, string projection)
        {
            log.Info(string.Format(Messages.FunctionBegin, $"Transforming {variant.Path} to sea variant"));
            // A variant that is already land is returned as it is, and no new variant is created.
            if (variant.Surface == SurfaceType.Land)
            {
                log.Info($"Variant {variant.Name} is already a land variant");
                return variant; // exit function if input variant (land variant) is the same as sea variant
            }

            // Create new land variant
            Variant landVariant = DirectoryLogic.CreateVariantFromTemplate(log, outputPath, SurfaceType.Land, true);
            if(landVariant == null)
            {
                return null;
            }

            log.Info("Converting raster in to points");
            //convert raster to points
            #region convert raster to points
            string inputRaster = Path.Join(variant.GdbPath, "elevation_raster");
            string outputPoints = Path.Join(variant.GdbPath, "elevation", DataProtocol.ChannelPoints.DatasetName);
            GeoProcessor.RasterToPoints(log, inputRaster, outputPoints);
            #endregion

            log.Info("Deleting elevation_raster from input variant");
            #region remove raster from input variant
            // The raster is deleted from the input variant itself, so the source sea variant is
            // changed even if later steps fail.
            GeoTools.Delete(log, Path.Join(variant.GdbPath, "elevation_raster"));
            #endregion

            using Geodatabase gdb = variant.GetGdb();
            if (gdb == null)
            {
                log.Error("Failed to transform land variant to sea variant, input geodatabase was not found");
                return null;
            }

            // Copies the contents of the gdb to a new gdb, while renaming the spatialreferences according to project settings. 
            if(!ProjectLogic.CopyAndProjectGeodatabase(log, gdb, landVariant.GdbPath, SpatialReferenceBuilder.CreateSpatialReference(projection), string.Empty, out _))
            {
                // A partial projection failure is only logged, and the land variant is still
                // returned.
                log.Error("Not all datasets were projected correctly");
            }

            return landVariant;
        }

        /// <summary>
        /// makes a copy of the general working directory and makes adjustments necessary to make a sea variant.
        /// </summary>
        /// <param name="log">Logger</param>
        /// <param name="variant">Variant that needs to be converted</param>
        /// <param name="outputPath">The directory of the sea variant</param>
        /// <returns>a hopefully working sea variant</returns>
        public static Variant LandToSea(ILog log, Variant variant, string outputPath)
        {
            log.Info(string.Format(Messages.FunctionBegin, $"Transforming {variant.Path} to sea variant"));
            if (variant.Surface == SurfaceType.Sea)
            {
                log.Info($"Variant {variant.Name} is already a sea variant");
                return variant; // exit function if input variant (land variant) is the same as sea variant
            }

            // Create new sea variant
            Variant seaVariant = DirectoryLogic.CreateVariantFromTemplate(log, outputPath, SurfaceType.Sea, true);
            if (seaVariant == null)
            {
                log.Message("Failed to create output sea variant");
                return null;
            }

            // The terrain is rasterized into the input variant first, because a sea variant
            // carries elevation as a raster instead of a terrain.
            string terrainFeatureClass = Path.Join(variant.GdbPath,
                DataProtocol.Elevationmodel.TerrainFeatureDatasetname,
                DataProtocol.Elevationmodel.TerrainElevationmodelName);
            string terrainRasterName = Path.Join(variant.GdbPath, "elevation_raster");
            log.Info(terrainFeatureClass);
            log.Info(terrainRasterName);
            GeoTools.TerrainToRaster(log, terrainFeatureClass, terrainRasterName, true);
            // The terrain pyramid is disconnected before the copy, presumably so the terrain
            // dataset can be handled in the new geodatabase.
            GeoProcessor.DisconnectPyramidTerrain(log, terrainFeatureClass);

            using (var gdb = variant.GetGdb())
            {
                if (gdb == null)
                {
                    log.Error("Failed to transform land variant to sea variant, input geodatabase was not found");
                    return null;
                }

                // The well-known id 4326 is geographic WGS 84, and every dataset in a sea variant
                // is projected to it.
                const int projection = 4326;

                if (!ProjectLogic.CopyAndProjectGeodatabase(log, gdb, seaVariant.GdbPath,
                    SpatialReferenceBuilder.CreateSpatialReference(projection), string.Empty, out _))
                {
                    log.Error("Not all datasets were projected correctly");
                }

                // The terrain copied from the land variant is deleted from the sea geodatabase, so
                // that only the raster remains there.
                GeoProcessor.DeleteTerrain
                    (log, seaVariant.GdbPath, DataProtocol.Elevationmodel.TerrainFeatureDatasetname, DataProtocol.Elevationmodel.TerrainElevationmodelName, ProcessingTerms.BaselineSeaTerrainSets);
            }

            return seaVariant;
        }
    }
}
