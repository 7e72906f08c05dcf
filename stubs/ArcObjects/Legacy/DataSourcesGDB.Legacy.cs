// Stand-in for ArcObjects ESRI.ArcGIS.DataSourcesGDB.InMemoryWorkspaceFactoryClass: the host's memory workspace
// ("IN_MEMORY"), kept as the folder in_memory.gdb in the temp folder, where the host tools put "IN_MEMORY\name" outputs.
using System.IO;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public partial class InMemoryWorkspaceFactoryClass : IWorkspaceFactory
    {
        private static string MemoryPath
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), "in_memory.gdb");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            return new WorkspaceNameClass { PathName = Store.Norm(MemoryPath) };
        }

        public bool IsWorkspace(string fileName) { return true; }

        public IWorkspace OpenFromFile(string fileName, int hWnd) { return new Workspace(MemoryPath); }
    }
}
