// Stand-in for ArcObjects namespace ESRI.ArcGIS.GeoDatabaseExtensions: only the types and members the project's code calls.
using System;

namespace ESRI.ArcGIS.GeoDatabaseExtensions
{
    public partial interface ITerrain
    {
        string Name { get; }
        int DataSourceCount { get; }
        ITerrainDataSource get_DataSource(int index);
        bool IsDirty { get; }
        bool IsValid { get; }
    }

    public partial interface ITerrainDataSource
    {
        int FeatureClassID { get; }
        string SourceName { get; }
    }
}
