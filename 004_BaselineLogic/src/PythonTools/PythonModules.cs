/*
 * Holds the tool lists read from PythonTools.json, one list per module category, each keyed by its
 * JSON property name. A category that is missing from the file or set to null leaves its list
 * null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Baseline.Logic.PythonTools
{
    public class PythonModules
    {
        [JsonProperty("Input", NullValueHandling = NullValueHandling.Ignore)]
        public List<PythonTool>? Input { get; set; }

        [JsonProperty("Advanced", NullValueHandling = NullValueHandling.Ignore)]
        public List<PythonTool>? Advanced { get; set; }

        [JsonProperty("Bas2FM", NullValueHandling = NullValueHandling.Ignore)]
        public List<PythonTool>? Bas2FM { get; set; }

        [JsonProperty("Validation", NullValueHandling = NullValueHandling.Ignore)]
        public List<PythonTool>? Validation { get; set; }

        [JsonProperty("Swan", NullValueHandling = NullValueHandling.Ignore)]
        public List<PythonTool>? Swan { get; set; }

        [JsonProperty("Converter", NullValueHandling = NullValueHandling.Ignore)]
        public List<PythonTool>? Converter { get; set; }
    }
}
