using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;

namespace Baseline
{
    /// <summary>
    /// The members the ArcMap commands call: opening a tool of the Baseline toolboxes of the install
    /// folder in its tool dialog, owned by the ArcMap window, and the scratch feature class of the
    /// coordinates tool.
    /// </summary>
    public partial class GeoProcessor
    {
        public const string BaselineToolsToolbox = "BaselineTools.tbx";
        public const string BaselineConvertorToolbox = "Baseline 6.pyt";

        public static string ScriptsDir
        {
            get { return Path.Combine(SystemHelper.AssemblyDir, "Scripts"); }
        }

        /// <summary>Opens a tool of BaselineTools.tbx; true when the user ran it.</summary>
        public static bool ExecuteBaselineToolsTool(string toolName, int hWnd)
        {
            return OpenTool(Path.Combine(ScriptsDir, BaselineToolsToolbox), toolName, hWnd, null);
        }

        /// <summary>Opens a tool of the Baseline 6 Python toolbox (the 5-to-6 converter).</summary>
        public static bool ExecuteBaselineConvertorTool(string toolName, int hWnd)
        {
            return OpenTool(Path.Combine(ScriptsDir, BaselineConvertorToolbox), toolName, hWnd, null);
        }

        /// <summary>Opens a bas2fm tool of BaselineTools.tbx with its input directory filled in.</summary>
        public static bool OpenBas2FmTool(string toolName, int hWnd, string inputDirectory)
        {
            return OpenTool(Path.Combine(ScriptsDir, BaselineToolsToolbox), toolName, hWnd, new List<object> { inputDirectory });
        }

        private static bool OpenTool(string toolboxPath, string toolName, int hWnd, IList<object> parameters)
        {
            IGPToolCommandHelper2 helper = new GPToolCommandHelperClass();
            helper.SetToolByName(toolboxPath, toolName);
            return helper.InvokeModal(hWnd, parameters, true);
        }

        /// <summary>
        /// Creates a feature class in the workspace folder as FeatureClassHelper makes one (with its
        /// object id and shape fields); the last flag is not read.
        /// </summary>
        public IFeatureClass CreateFeatureClass(string workspacePath, string name, ISpatialReference spatialReference, esriGeometryType geometryType, bool flag)
        {
            IWorkspace workspace = new ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass().OpenFromFile(workspacePath, 0);
            return FeatureClassHelper.CreateFeatureClass(workspace, spatialReference, name, geometryType);
        }
    }
}
