/*
 * Describes one entry of a tool list in PythonTools.json. Fields the JSON omits or sets to null
 * keep their defaults, and PythonTools.Get returns an all-default instance when no tool is found.
 */
using Newtonsoft.Json;

namespace Baseline.Logic.PythonTools
{
    public class PythonTool
    {
        [JsonProperty("Name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; } = "Invalid Tool";

        [JsonProperty("Tool", NullValueHandling = NullValueHandling.Ignore)]
        public string Tool { get; set; } = "";

        [JsonProperty("Dockpane", NullValueHandling = NullValueHandling.Ignore)]
        public string Dockpane { get; set; } = "";

        [JsonProperty("HelpId", NullValueHandling = NullValueHandling.Ignore)]
        public string HelpId { get; set; } = "";
    }
}
