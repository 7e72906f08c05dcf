/*
 * Maps a layer definition to the data connections it reads: one connection for feature, terrain,
 * raster and mosaic layers, an empty list for group layers, and NotImplementedException for any
 * other layer type.
 */
using ArcGIS.Core.CIM;

namespace Baseline.Logic.Extensions;
public static class CimDefinitionExtensions
{
    public static List<CIMDataConnection> GetConnection(this CIMDefinition cimDefinition)
    {
        if (cimDefinition is CIMFeatureLayer cIMFeature)
            return [cIMFeature.FeatureTable.DataConnection];

        if (cimDefinition is CIMTerrainLayer cimTerrain)
            return [cimTerrain.DataConnection];

        if (cimDefinition is CIMRasterLayer cimRaster)
            return [cimRaster.DataConnection];

        if (cimDefinition is CIMMosaicLayer cimMosaic)
            return [cimMosaic.MosaicDatasetConnection];

        if (cimDefinition is CIMGroupLayer { } )
            return [];

        // Unsupported layer types surface as an exception rather than an empty list, so callers
        // can tell them apart from group layers.
        throw new NotImplementedException($"Can't find a connection type for layer {cimDefinition.GetType()}");
    }
}
