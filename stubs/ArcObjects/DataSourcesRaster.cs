// Stand-in for ArcObjects namespace ESRI.ArcGIS.DataSourcesRaster: only the types and members the project's code calls.
// Raster and mosaic datasets are marker files of the file-backed store (GeodatabaseStore.cs).
using System;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public partial interface IRasterDataset { }
    public partial interface IRasterDataset3 : IRasterDataset { }
    public partial interface IMosaicDataset { }

    public partial interface IRasterWorkspaceEx
    {
        IRasterDataset OpenRasterDataset(string name);
    }
}
