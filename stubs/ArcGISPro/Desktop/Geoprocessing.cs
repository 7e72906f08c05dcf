// Stand-in for ArcGIS.Desktop.Core.Geoprocessing (ArcGIS Pro SDK). ExecuteToolAsync runs the system
// tools in SystemTools on the file-backed store; a tool of a toolbox file (.atbx, .tbx, .pyt) is not
// run: its result returns the tool and the parameters it was given. The machine has no licences, so
// 3D Analyst and Spatial Analyst tools fail with a licensing error.
using System.Globalization;
using ArcGIS.Core.Geometry;

namespace ArcGIS.Desktop.Core.Geoprocessing
{
    public enum GPMessageType { Informative, ProcessDefinition, ProcessStart, ProcessStop, Warning, Error, GDBError, Abort, EmptyMessage }

    [Flags]
    public enum GPExecuteToolFlags { None = 0, AddOutputsToMap = 1, RefreshProjectItems = 2, AddToHistory = 4, Default = AddOutputsToMap | RefreshProjectItems | AddToHistory }

    public enum GPMessageBoxStyle { Default, Error }

    public delegate void GPToolExecuteEventHandler(string eventName, object o);

    public interface IGPMessage
    {
        GPMessageType Type { get; }
        int ErrorCode { get; }
        string Text { get; }
    }

    public interface IGPResult
    {
        bool IsFailed { get; }
        int ErrorCode { get; }
        string ReturnValue { get; }
        IEnumerable<IGPMessage> Messages { get; }
        IReadOnlyList<string> Values { get; }
    }

    public class GPMessage : IGPMessage
    {
        public GPMessage(GPMessageType type, string text, int errorCode = 0) { Type = type; Text = text; ErrorCode = errorCode; }
        public GPMessageType Type { get; }
        public int ErrorCode { get; }
        public string Text { get; }
        public override string ToString() => Text;
    }

    public class GPResult : IGPResult
    {
        public bool IsFailed { get; init; }
        public int ErrorCode { get; init; }
        public string ReturnValue { get; init; } = "";
        public IEnumerable<IGPMessage> Messages { get; init; } = new List<IGPMessage>();
        public IReadOnlyList<string> Values { get; init; } = new List<string>();
    }

    public static partial class Geoprocessing
    {
        /// <summary>Every tool run, in order: the tool name and the values it was given.</summary>
        public static List<(string Tool, IReadOnlyList<string> Values)> History { get; } = new();

        /// <summary>
        /// The cancellation token and flags are ignored here, and the task is already complete on
        /// return, whereas ArcGIS Pro honours cancellation, acts on flags such as AddOutputsToMap
        /// and runs the tool in the background.
        /// </summary>
        public static Task<IGPResult> ExecuteToolAsync(string toolPath, IEnumerable<string> values,
            IEnumerable<KeyValuePair<string, string>>? environments = null, CancellationToken? cancellationToken = null,
            GPToolExecuteEventHandler? callback = null, GPExecuteToolFlags flags = GPExecuteToolFlags.Default)
        {
            var list = values.ToList();
            lock (History) History.Add((toolPath, list));
            IGPResult result;
            var toolbox = ToolboxOf(toolPath);
            if (toolbox != null)
            {
                var tool = toolPath[(toolbox.Length + 1)..];
                var text = $"{tool} ({toolbox}) was given: {string.Join("; ", list)}";
                var messages = new List<IGPMessage> { new GPMessage(GPMessageType.Informative, text) };
                result = new GPResult { ReturnValue = tool, Values = list, Messages = messages };
            }
            else
            {
                var env = environments?.ToDictionary(e => e.Key, e => e.Value, StringComparer.OrdinalIgnoreCase) ?? new Dictionary<string, string>();
                result = SystemTools.Run(toolPath, list, env);
            }
            // Only OnMessage events reach the callback here; ArcGIS Pro also reports progress and
            // the end of the run through it.
            foreach (var message in result.Messages)
                callback?.Invoke("OnMessage", message);
            return Task.FromResult(result);
        }

        private static string? ToolboxOf(string toolPath)
        {
            foreach (var extension in new[] { ".atbx", ".tbx", ".pyt" })
            {
                var index = toolPath.IndexOf(extension + "\\", StringComparison.OrdinalIgnoreCase);
                if (index < 0) index = toolPath.IndexOf(extension + "/", StringComparison.OrdinalIgnoreCase);
                if (index >= 0) return toolPath[..(index + extension.Length)];
            }
            return null;
        }

        /// <summary>Turns tool arguments into their text values (lists joined with ';').</summary>
        public static IReadOnlyList<string> MakeValueArray(params object?[] args) => args.Select(Text).ToList();

        private static string Text(object? value) => value switch
        {
            null => "",
            string s => s,
            bool b => b ? "true" : "false",
            SpatialReference sr => sr.Wkid.ToString(CultureInfo.InvariantCulture),
            Geometry g => g.ToString(),
            Uri u => u.LocalPath,
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            System.Collections.IEnumerable e => string.Join(";", e.Cast<object?>().Select(Text)),
            _ => value.ToString() ?? ""
        };

        /// <summary>Environment settings for a tool run; only those set are returned.</summary>
        public static IReadOnlyList<KeyValuePair<string, string>> MakeEnvironmentArray(
            object? workspace = null, object? extent = null, object? outputCoordinateSystem = null, object? scratchWorkspace = null,
            object? e5 = null, object? e6 = null, object? e7 = null, object? e8 = null, object? e9 = null, object? e10 = null,
            object? e11 = null, object? e12 = null, object? e13 = null, object? e14 = null, object? e15 = null, object? e16 = null,
            object? e17 = null, object? e18 = null, object? e19 = null, object? e20 = null, object? e21 = null, object? e22 = null,
            object? e23 = null, object? e24 = null, object? e25 = null, object? e26 = null, object? e27 = null, object? e28 = null,
            object? e29 = null, object? e30 = null, object? e31 = null, object? e32 = null, object? e33 = null, object? e34 = null,
            object? e35 = null, object? e36 = null, object? e37 = null, object? e38 = null, object? e39 = null, object? e40 = null,
            object? e41 = null, object? e42 = null, object? e43 = null, object? e44 = null, object? e45 = null, object? e46 = null,
            object? e47 = null, object? e48 = null, object? e49 = null, object? e50 = null, object? e51 = null, object? e52 = null,
            object? e53 = null, object? e54 = null, object? e55 = null, object? e56 = null, object? e57 = null, object? e58 = null,
            object? e59 = null, object? e60 = null, object? e61 = null, object? e62 = null, object? overwriteoutput = null)
        {
            // Only workspace, extent, outputCoordinateSystem, scratchWorkspace and overwriteoutput
            // are kept, and the numbered parameters e5 to e62 are dropped, unlike ArcGIS Pro,
            // which turns each environment it is given into a setting.
            var result = new List<KeyValuePair<string, string>>();
            void Add(string key, object? value) { if (value != null) result.Add(new(key, Text(value))); }
            Add("workspace", workspace);
            Add("extent", extent);
            Add("outputCoordinateSystem", outputCoordinateSystem);
            Add("scratchWorkspace", scratchWorkspace);
            Add("overwriteoutput", overwriteoutput);
            return result;
        }

        /// <summary>No window here: the messages go to standard error.</summary>
        public static void ShowMessageBox(IEnumerable<IGPMessage> messages, string title, GPMessageBoxStyle style = GPMessageBoxStyle.Default, string? helpTopic = null)
        {
            Console.Error.WriteLine(title + ": " + string.Join(Environment.NewLine, messages.Select(m => m.Text)));
        }
    }
}
