using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Controls.Common.Interfaces;
using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Functions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic;
using Baseline.Logic.PythonTools;
using Baseline.Logic.Util;
using log4net;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Baseline.Controls.Common.ViewModels
{
    /// <summary>
    /// Base of the panes that run one Python tool of the catalogue. The pane's heading and help id
    /// are the tool's; a run executes the tool with the parameters of GetParameters, between
    /// Preprocess and Postprocess.
    /// </summary>
    public class PythonToolViewModel : BaselineToolViewModel, IRunFunction
    {
        private PythonTool pythonTool = new();
        private string mainInputPath = string.Empty;
        private BaselineComboItem? mainInputItem;
        private bool refreshActiveVariant;
        private bool shouldMarkAsEdited = true;

        protected PythonToolViewModel()
        {
        }

        public PythonTool PythonTool
        {
            get => pythonTool;
            set
            {
                SetProperty(ref pythonTool, value);
                Heading = value.Name;
                HelpId = value.HelpId;
            }
        }

        /// <summary>
        /// The typed or browsed input: a variant folder, a feature class path or a layer name.
        /// </summary>
        public string MainInputPath { get => mainInputPath; set => SetProperty(ref mainInputPath, value); }

        /// <summary>
        /// The input picked from the list of map layers, if any.
        /// </summary>
        public BaselineComboItem? MainInputItem { get => mainInputItem; set => SetProperty(ref mainInputItem, value); }

        /// <summary>
        /// When set, the active variant is loaded again after a successful run, so that the map
        /// shows what the tool changed.
        /// </summary>
        public bool RefreshActiveVariant { get => refreshActiveVariant; set => SetProperty(ref refreshActiveVariant, value); }

        /// <summary>
        /// When set (the default), a successful run stamps the variant's status as edited.
        /// </summary>
        public bool ShouldMarkAsEdited { get => shouldMarkAsEdited; set => SetProperty(ref shouldMarkAsEdited, value); }

        /// <summary>
        /// The selected layer when one is picked, otherwise the typed path.
        /// </summary>
        public object GetInputLayerOrPath()
        {
            return MainInputItem?.GetItemAsLayer() ?? MainInputPath;
        }

        /// <summary>
        /// The tool's positional parameters; each pane gives its own.
        /// </summary>
        public virtual IReadOnlyList<string> GetParameters()
        {
            return new List<string>();
        }

        /// <summary>
        /// The log of a run: by default a log named after the tool in the input variant's Logs
        /// folder, or the global log when there is none.
        /// </summary>
        public virtual Task<ILog> GetLogPathAsync()
        {
            return Task.FromResult(LogLogic.CreateInVariant(MainInputPath, PythonTool.Tool));
        }

        public virtual void Preprocess(ILog log)
        {
        }

        public virtual void Postprocess(ILog log, PythonProcessResult result)
        {
        }

        public Task<ILog> GetLogAsync()
        {
            return GetLogPathAsync();
        }

        public async Task<bool> RunAsync(ILog log)
        {
            // Preprocessing works on geodatabases, which the SDK requires on its worker thread.
            await QueuedTask.Run(() => Preprocess(log));

            var result = await new PythonFunction(log, PythonTool.Name, PythonTool.Tool, GetParameters()).Run();
            if (!result.Succesful)
            {
                return false;
            }

            Postprocess(log, (PythonProcessResult)result.Data);

            if (ShouldMarkAsEdited)
            {
                // A folder input is the variant itself; a layer or feature class input belongs to
                // the active variant.
                var variantPath = Directory.Exists(MainInputPath) ? MainInputPath : ProjectItems.ActiveItem;
                if (!string.IsNullOrEmpty(variantPath))
                {
                    MetainfoHelper.RefreshVariantStatus(variantPath);
                }
            }

            if (RefreshActiveVariant && !string.IsNullOrEmpty(ProjectItems.ActiveItem))
            {
                var variant = await VariantLogic.SetActiveVariantAsync(ProjectItems.ActiveItem, true, true);
                if (variant == null)
                {
                    log.Message("Failed to refresh the active variant, some layers might be missing", MessageType.Warning);
                }
            }

            return true;
        }
    }
}
