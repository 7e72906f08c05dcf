// Stand-in for ArcObjects namespace ESRI.ArcGIS.DataSourcesFile: only the types and members the project's code calls.
using System;
namespace ESRI.ArcGIS.DataSourcesFile
{
    public partial class ShapefileWorkspaceFactoryClass { }
}
