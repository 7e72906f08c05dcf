/*
 * Runs ArcGIS Pro geoprocessing tools and routes their messages into a log4net log. RunAsync
 * checks that the configured toolbox file exists, joins the tool name onto its path and hands off
 * to ExecuteToolAsync. ExecuteToolAsync runs the tool through Geoprocessing.ExecuteToolAsync and
 * passes each validation or progress message to LogMessage and, when asked, to a list returned
 * with the result. Failures are logged rather than thrown, so callers get a PythonProcessResult
 * whose inner result may be null.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Logic.Constants;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Baseline.Logic.PythonManager
{
    public static class PythonManager
    {
        /// <summary>
        /// Environment settings given by position: the 62 leading arguments stay null and only the
        /// final one is set to true. Pass it as the environment argument of RunAsync or
        /// ExecuteToolAsync.
        /// </summary>
        public static readonly IReadOnlyList<KeyValuePair<string, string>> OverrideOutput =
            Geoprocessing.MakeEnvironmentArray(
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, true);

        public static async Task<PythonProcessResult?> RunAsync(ILog log, string tool, IEnumerable<string> parameters, IReadOnlyList<KeyValuePair<string, string>>? environment = null)
        {
            // The timer started here is stopped on both return paths below.
            var debug = new DebugInfo(log, $"Executing {tool}");
            var toolboxPath = LocalSettings.Instance.ToolboxPath;

            // Test to see if the toolbox exists.
            if (!File.Exists(toolboxPath))
            {
                log.Message($"Could not execute python tool, failed to find toolbox at {toolboxPath}", MessageType.Error);
                debug.Stop();
                // A missing toolbox yields a result wrapping null, not a null return value.
                return new PythonProcessResult(null);
            }

            // Path.Join puts the tool name under the toolbox path, so "tools.pyt" and "Clip" give
            // "tools.pyt\Clip" on Windows. Messages are always collected on this path.
            var result = await ExecuteToolAsync(log, Path.Join(toolboxPath, tool), parameters, true, environment);
            debug.Stop();
            return result;
        }

        public static async Task<PythonProcessResult?> ExecuteToolAsync(ILog log, string toolPath, IEnumerable<string> parameters, bool storeMessages, IReadOnlyList<KeyValuePair<string, string>>? environment = null, GPExecuteToolFlags? flags = null)
        {
            IGPResult? result = null;
            // Stays null when storeMessages is false, and the ?. calls below then skip collecting.
            var messages = storeMessages ? new List<IGPMessage>() : null;
            var startMessage = string.Format(Properties.Messages.GeoprocessorToolStart, toolPath, string.Join(", ", parameters));
            log.Info(startMessage);
            
            try
            {
                result = await Geoprocessing.ExecuteToolAsync(toolPath, parameters, environment, null,
                    (eventName, eventObject) =>
                    {
                        // OnValidate reports a batch of messages, while OnMessage reports one at a
                        // time. Any other event name is ignored.
                        if (eventName == "OnValidate")
                        {
                            if (eventObject is IEnumerable<IGPMessage> enumerable)
                            {
                                foreach (var e in enumerable)
                                {
                                    LogMessage(log, e);
                                    messages?.Add(e);
                                }
                            }
                        }

                        if (eventName == "OnMessage")
                        {
                            if (eventObject is IGPMessage message)
                            {
                                LogMessage(log, message);
                                messages?.Add(message);
                            }
                        }
                    }
                    , flags ?? ProcessingTerms.DefaultFlags);
            }
            catch (Exception e)
            {
                // Any exception leaves result null, but the messages gathered before it are still
                // returned.
                log.Error($"Failed to execute {toolPath} with parameters {string.Join(",", parameters)}");
                log.Error(e);
            }
            return new PythonProcessResult(result, messages);
        }

        /// <summary>
        /// Skips null messages and empty text. Message types not listed below are not logged.
        /// </summary>
        private static void LogMessage(ILog log, IGPMessage? message)
        {
            if (message == null || string.IsNullOrEmpty(message.Text)) return;

            switch (message.Type)
            {
                case GPMessageType.Informative:
                case GPMessageType.ProcessDefinition:
                case GPMessageType.ProcessStart:
                case GPMessageType.ProcessStop:
                    log.Info(message.Text);
                    break;
                case GPMessageType.Warning:
                    log.Warn(message.Text);
                    break;
                case GPMessageType.Error:
                case GPMessageType.GDBError:
                case GPMessageType.Abort:
                    log.Error(message.Text);
                    break;
            }
        }
    }
}
