/*
 * View model for a dock pane that collects the inputs for merging a land variant and a sea variant
 * into one output. The UI fills the bound properties. GetLogAsync then creates a log inside
 * OutputDirectory, so that folder has to be set before the log is requested. RunAsync works on the
 * ArcGIS Pro worker thread: it resolves the clip feature class, passes every setting to
 * MergeFunction and returns that function's success flag.
 */
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using Baseline.Controls.Common.Interfaces;
using Baseline.Controls.Common.ViewModels;
using Baseline.Controls.Controls.Items;
using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Functions;
using Baseline.Logic.Helpers;
using log4net;
using System;
using System.Threading.Tasks;

namespace Baseline.AddIn.Panels.ToolsDockpanes
{
    internal class PaneMergeLandSeaViewModel : BaselineToolViewModel, IRunFunction
    {
        /// <summary>
        /// Show looks the pane up by this ID and silently does nothing when no pane is registered
        /// under it.
        /// </summary>
        private const string _dockPaneID = "Baseline_AddIn_Panels_PaneMergeLandSea";

        private string _landVariant = "";
        private string _seaVariant = "";
        /// <summary>
        /// The default matches the exact text RunAsync compares against, so the merge starts out
        /// land-to-sea; any other text, even with different casing, passes false as the direction
        /// flag.
        /// </summary>
        private string _landToSea = "Land To Sea";
        private string _netCdfFeatureclass = "";
        /// <summary>
        /// When this holds a FeatureLayer, its feature class is used and NetCdfFeatureclass is
        /// ignored.
        /// </summary>
        private BaselineComboItem _selectedNetCdfItem = null;
        private string _outputDirectory = "";
        private string _outputName = "";
        /// <summary>
        /// Starts as true and is forwarded unchanged to MergeFunction.
        /// </summary>
        private bool _skipProtocol = true;


        public PaneMergeLandSeaViewModel()
        {
            Heading = "Merge land and sea variant";
            HelpId = "H4_4_3";
        }

        internal static void Show()
        {
            var pane = FrameworkApplication.DockPaneManager.Find(_dockPaneID);
            if (pane == null)
            {
                return;
            }

            pane.Activate();
        }

        public string LandVariant
        {
            get
            {
                return _landVariant;
            }
            set
            {
                SetProperty(ref _landVariant, value);
            }
        }

        public string SeaVariant
        {
            get
            {
                return _seaVariant;
            }
            set
            {
                SetProperty(ref _seaVariant, value);
            }
        }

        public string LandToSea
        {
            get
            {
                return _landToSea;
            }
            set
            {
                SetProperty(ref _landToSea, value);
            }
        }

        public string NetCdfFeatureclass
        {
            get
            {
                return _netCdfFeatureclass;
            }
            set
            {
                SetProperty(ref _netCdfFeatureclass, value);
            }
        }

        public BaselineComboItem SelectedNetCdfItem
        {
            get
            {
                return _selectedNetCdfItem;
            }
            set
            {
                SetProperty(ref _selectedNetCdfItem, value);
            }
        }

        public string OutputDirectory
        {
            get
            {
                return _outputDirectory;
            }
            set
            {
                SetProperty(ref _outputDirectory, value);
            }
        }

        public string OutputName
        {
            get
            {
                return _outputName;
            }
            set
            {
                SetProperty(ref _outputName, value);
            }
        }

        public bool SkipProtocol
        {
            get
            {
                return _skipProtocol;
            }
            set
            {
                SetProperty(ref _skipProtocol, value);
            }
        }

        /// <summary>
        /// Prefers the feature class behind the selected layer and falls back to opening the typed
        /// path. GetFeatureClass must run on the worker thread, which is why this is only called
        /// inside QueuedTask.Run.
        /// </summary>
        private FeatureClass? GetClipFeatureClass()
        {
            if (SelectedNetCdfItem?.Item is FeatureLayer featureLayer)
            {
                return featureLayer.GetFeatureClass();
            }
            else
            {
                return FeatureClassHelper.OpenFromPath(NetCdfFeatureclass);
            }
        }

        public Task<ILog> GetLogAsync()
        {
            // Each run gets its own log named "FunctionMerge" in the chosen output directory,
            // rather than the shared LogLogic.Instance.
            var log = LogLogic.Create(OutputDirectory, "FunctionMerge", true);
            return Task.FromResult(log);
        }

        public Task<bool> RunAsync(ILog log)
        {
            // The lambda is async, so QueuedTask.Run completes only after the awaited merge has
            // finished and its result has been read.
            return QueuedTask.Run(async () =>
            {
                // The feature class is disposed when the lambda ends, which is after Run has
                // completed, so MergeFunction may use it throughout its run but not after it.
                using var netcFeatureClass = GetClipFeatureClass();
                var result = await new MergeFunction(log, LandVariant, SeaVariant, LandToSea == "Land To Sea", netcFeatureClass, OutputDirectory, OutputName, SkipProtocol).Run();
                return result.Succesful;
            });
        }
    }
}
