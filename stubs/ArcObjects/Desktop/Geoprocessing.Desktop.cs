// Stand-in for ArcObjects ESRI.ArcGIS.Geoprocessing's tool command helper, which opens a toolbox tool in its tool
// dialog. The product's own toolboxes are blank placeholders here: the host shows the tool's name, its toolbox and
// the parameters it was given.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.Geoprocessing
{
    public partial interface IGPToolCommandHelper2
    {
        void SetToolByName(string toolboxPath, string toolName);
        bool InvokeModal(int hWnd, IList<object> parameters, bool showUI);
    }

    public partial class GPToolCommandHelperClass : IGPToolCommandHelper2
    {
        private string _toolboxPath;
        private string _toolName;

        public void SetToolByName(string toolboxPath, string toolName)
        {
            if (string.IsNullOrEmpty(toolName))
                throw new ArgumentException("No tool name given");
            _toolboxPath = toolboxPath;
            _toolName = toolName;
        }

        /// <summary>Shows the tool dialog; false when cancelled or when no host is there to show it.</summary>
        public bool InvokeModal(int hWnd, IList<object> parameters, bool showUI)
        {
            if (_toolName == null)
                throw new InvalidOperationException("SetToolByName was not called");
            return DesktopDialogs.Host != null
                && DesktopDialogs.Host.ShowToolDialog(hWnd, _toolboxPath, _toolName, parameters ?? new List<object>());
        }
    }
}
