// Stand-in for ArcObjects namespace ESRI.ArcGIS.Geoprocessing: only the types and members the project's code calls.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.Geoprocessing
{
    /// <summary>A system tool: its name and the toolbox it belongs to.</summary>
    public partial interface IGPProcess
    {
        string ToolName { get; }
        string Alias { get; }
    }

    public partial interface IGeoProcessorResult
    {
        object ReturnValue { get; }
        int MessageCount { get; }
        string GetMessage(int index);
    }

    public partial class GeoProcessorResultImpl : IGeoProcessorResult
    {
        internal readonly List<string> Messages = new List<string>();
        public object ReturnValue { get; set; }
        public int MessageCount { get { return Messages.Count; } }
        public string GetMessage(int index) { return Messages[index]; }
    }
}
