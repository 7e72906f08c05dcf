/*
 * Runs the batch list stored in one variant. RunBatchAsync reads the list, runs the protocol
 * check, then runs each tool in list order and stops at the first failure. RunToolAsync gives each
 * tool its own log inside the variant and picks how to run it. "assimilate_measures" goes to the
 * assimilation logic. The initial water level tool first calls RemoveInitialWaterLevel on the
 * variant. Every other tool is passed to the Python manager, with '*' parameters expanded to the
 * variant path.
 */
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Logic.Data.Batch;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using Baseline.Logic.PythonManager;
using Baseline.Logic.Util;
using log4net;
using Newtonsoft.Json;

using System.Threading.Tasks;


namespace Baseline.Logic.Logic.BatchLogic
{
    public class Batch
    {
        /// <summary>
        /// Set once in the constructor. Its Path is used to read the batch list, create the logs
        /// and expand '*' parameters.
        /// </summary>
        public Variant BatchVariant { get; }

        /// <summary>
        /// Constructor that takes a <c>variant</c>
        /// </summary>
        /// <param name="variantPath"></param>
        public Batch(string variantPath)
        {
            BatchVariant = new Variant(variantPath);
        }

        /// <summary>
        /// Gets the batch list of the variant
        /// </summary>
        /// <returns></returns>
        public BatchList GetBatch()
        {
            // Each call goes through MetainfoHelper again, because the Batch does not keep the
            // list that was validated earlier.
            return MetainfoHelper.GetBatchList(BatchVariant.Path);
        }

        /// <summary>
        /// Runs the batchlist
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public async Task<bool> RunBatchAsync(ILog log)
        {
            var list = GetBatch();
            log.Message($"Executing Protocol check for batch variant", MessageType.Value);
            // The protocol is requested unless the list sets SkipProtocol. A failed result ends
            // the batch before any tool runs.
            var protocolRes = await ValidationLogic.ExecuteProtocolIfRequired(log, BatchVariant.Path, !list.SkipProtocol, true);
            if (!protocolRes.Success)
            {
                log.Message($"Protocol check failed for {BatchVariant.Path}, {protocolRes.Message}", MessageType.Warning);
                return false;
            }

            log.SetLast();

            // Run all batchTools
            foreach (BatchTool batchTool in list.Batch)
            {
                log.Message($"Running {batchTool.Tool}", MessageType.Value);
                // Tools run one after another in list order. The first failing tool makes the
                // whole batch return false, and the tools after it are skipped.
                if (!await RunToolAsync(log, batchTool))
                {
                    log.Message($"Failed to run tool {batchTool.Tool} for variant {BatchVariant.Path}, stopping batch for this variant", MessageType.Warning);
                    return false;
                }

                log.Message($"Successfully run {batchTool.Tool}", MessageType.Value);
            }

            return true;
        }

        private async Task<bool> RunToolAsync(ILog log, BatchTool tool)
        {
            // Each tool writes to its own log file in the variant, named by GetLogName and started
            // with the tool name and its parameters.
            var toolLogger = LogLogic.CreateInVariant(BatchVariant.Path, tool.GetLogName());
            toolLogger.Start("Batch:" + tool.Tool, tool.Parameters);
            toolLogger.SetLast();
            log.InfoFormat("Log logication: {0} for the tool {1} for variant {2}", toolLogger.GetPath(), tool.Tool, BatchVariant.Name);

            // Tool names are compared by exact, case-sensitive string equality.
            if (tool.Tool == "assimilate_measures")
            {
                var res = await Assimilation.AssimilationLogic.AssimulateVariant(toolLogger, BatchVariant, false);
                // Only the Succesful flag of the assimilation result decides success.
                return res.Succesful;
            }
            else if (tool.Tool == PythonTools.PythonTools.Instance.Get(Constants.Python.PythonModule.Advanced, "initialwaterlevel").Tool)
            {
                // Remove initial_water_level_terrain if exists
                GeoProcessor.RemoveInitialWaterLevel(toolLogger, BatchVariant.Path);

                // Follow up run same as default
                return await RunPythonToolAsync(toolLogger, tool);
            }
            else
            {
                // Default option the python task is run
                return await RunPythonToolAsync(toolLogger, tool);
            }
        }

        private async Task<bool> RunPythonToolAsync(ILog log, BatchTool tool)
        {
            // Convert all * referenced to the variant path
            for (int i = 0; i < tool.Parameters.Count; i++)
            {
                // The expanded value is written back into the tool's parameter list, so the
                // BatchTool holds full paths afterwards. For example, "*\data.gdb" with variant
                // path "C:\v" becomes "C:\v\data.gdb". The path is joined by plain concatenation
                // with no separator added.
                if (tool.Parameters[i].StartsWith('*'))
                {
                    tool.Parameters[i] = BatchVariant.Path + tool.Parameters[i][1..];
                }
            }

            var res = await PythonManager.PythonManager.RunAsync(log, tool.Tool, tool.Parameters);
            // A null result from the Python manager counts as a failure.
            return res != null && !res.IsFailed;
        }
    }
}
