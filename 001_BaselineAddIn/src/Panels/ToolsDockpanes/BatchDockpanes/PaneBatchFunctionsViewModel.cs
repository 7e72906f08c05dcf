/*
 * Keeps the list of variant paths to batch and runs them. AddVariant expands a path into its
 * variants, and DeleteSelectedVariant removes one by index. Both build a new list and assign it
 * through SelectedVariants, so HasVariants and the view refresh. CustomizeSelectedVariant opens
 * the configuration pane for one variant and loads that variant's saved batch list into it.
 * RunAsync hands a snapshot of the paths to BatchLogic on the ArcGIS Pro worker thread.
 * SaveVariantList writes the paths out through MetainfoHelper.
 */
using Baseline.Controls.Controls.Items;
using Baseline.EventAggregator;
using Baseline.EventAggregator.Events.BatchEvents;
using Baseline.Logic;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.Data.Batch;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic.BatchLogic;
using Baseline.Logic.PythonTools;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Dialogs;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using Baseline.Logic.Extensions;
using Baseline.Controls.Common.ViewModels;
using Baseline.Controls.Common.Interfaces;

namespace Baseline.AddIn.Panels.ToolsDockpanes.BatchDockpanes
{
    /// <summary>
    /// Batch dockpane viewmodel
    /// </summary>
    internal class PaneBatchFunctionsViewModel : BaselineToolViewModel, IRunFunction
    {
        #region Fields

        /// <summary>
        /// Show looks the pane up by this string, so it must match the ID the dock pane is
        /// registered under.
        /// </summary>
        private const string _dockPaneID = "Baseline_AddIn_Panels_PaneBatchFunctions";

        /// <summary>
        /// This list is replaced, never changed in place, so every change goes through the
        /// SelectedVariants setter.
        /// </summary>
        private List<VariantListItem> selectedVariants = new List<VariantListItem>();
        public bool hasVariants;
        /// <summary>
        /// A value of -1 means no row is selected.
        /// </summary>
        private int selectedIndex = -1;

        #endregion

        #region public Properties

        /// <summary>
        /// Selected variants to batch
        /// </summary>
        public List<VariantListItem> SelectedVariants { get =>  selectedVariants; set 
            {
                // HasVariants is recalculated before the list is stored. For example, assigning an
                // empty list sets it to false.
                HasVariants = value.Count > 0;
                SetProperty(ref selectedVariants, value);
            }
        }

        /// <summary>
        /// Are there variants selected to batch
        /// </summary>
        public bool HasVariants { get => hasVariants; set => SetProperty(ref hasVariants, value); }

        /// <summary>
        /// Selected variant index
        /// </summary>
        public int SelectedIndex { get => selectedIndex; set => SetProperty(ref selectedIndex, value); }

        #endregion

        #region Constructor

        /// <summary>
        /// .ctor
        /// </summary>
        public PaneBatchFunctionsViewModel()
        {
            // Registers this instance with the shared event aggregator.
            EventAggregator.EventAggregator.Instance.SubsribeEvent(this);

            Heading = "Batch";
            HelpId = "H4_4_4";
        }

        #endregion

        #region Internal Methods
        internal static void Show()
        {
            // If no pane with this ID is found, the method returns without doing anything.
            var pane = FrameworkApplication.DockPaneManager.Find(_dockPaneID);
            if (pane == null)
                return;

            pane.Activate();
        }
        #endregion

        #region Private Methods

        #endregion

        #region IRunFunction Interface implementation
        //Implemented for reuse of the IFunctionLog on the main form
        public Task<ILog> GetLogAsync()
        {
            // The shared LogLogic instance is returned as the log, wrapped in an already-completed
            // task.
            return Task.FromResult((ILog)LogLogic.Instance);
        }

        public Task<bool> RunAsync(ILog log)
        {
            // QueuedTask.Run runs the work on ArcGIS Pro's worker thread. The bool from the inner
            // async lambda becomes the result of the returned task.
            return QueuedTask.Run(async () =>
            {
                log.Start("Batch", SelectedVariants.Select(item => item.Path));
                try
                {
                    // ToList takes a snapshot of the paths, so the batch works on a fixed list.
                    return await BatchLogic.RunBatchesAsync(SelectedVariants.Select(item => item.Path).ToList());
                }
                catch(Exception ex)
                {
                    // Any exception is written to the log and turned into a false result instead
                    // of being rethrown to the caller.
                    log.Message("Failed to run batch, see the log for more information");
                    log.Error(ex);
                    return false;
                }
            });
        }
        #endregion

        #region View logic (Dokpanes should perhaps not be in the view?)

        /// <summary>
        /// Add a variant to the batch list
        /// </summary>
        /// <param name="variantPath"></param>
        public void AddVariant(string variantPath)
        {
            // A new list is built instead of adding to the current one, so the setter receives a
            // different instance and raises the change.
            var list = new List<VariantListItem>();
            list.AddRange(SelectedVariants);

            // One path can expand to several variants, and all of them are appended.
            var variants = MetainfoHelper.GetVariantsToBatch(variantPath);

            list.AddRange(variants.Select(item => new VariantListItem(item)).ToList());

            SelectedVariants = list;
            //Select last (Just added)
            SelectedIndex = SelectedVariants.Count - 1;
        }

        /// <summary>
        /// Delete a variant by index from the batch list
        /// </summary>
        public void DeleteSelectedVariant(int index)
        {
            var list = new List<VariantListItem>();
            list.AddRange(SelectedVariants);

            // An index out of range, including -1 for no selection, leaves the list unchanged and
            // raises no notification.
            if (index >= 0  && index < list.Count)
            {
                list.RemoveAt(index);
                SelectedVariants = list;
            }
        }

        /// <summary>
        /// Customize a variant with extraneous parameters
        /// </summary>
        public void CustomizeSelectedVariant(int index)
        {
            // The same range check is used as for deletion, so with no selection nothing happens.
            if (index >= 0 && index < selectedVariants.Count)
            {
                // If the configuration pane cannot be found, nothing is changed or shown.
                var pane = PaneFunctionSelectionViewModel.Get();
                if (pane != null)
                {
                    //Set selected variant
                    pane.VariantPath = selectedVariants[index].Path;

                    //Read which selections are checked
                    var batchList = MetainfoHelper.GetBatchList(selectedVariants[index].Path);
                    // With no saved batch list, the checkboxes and fields keep their earlier
                    // values, but the pane is still activated.
                    if (batchList != null)
                    {
                        // Tools are matched by their exact tool name, using the same names that
                        // PaneFunctionSelectionViewModel writes in OnSaveBatch.
                        var assimulate = batchList.Batch.Find(x => x.Tool == "assimilate_measures");
                        var water = batchList.Batch.Find(x => x.Tool == PythonTools.Instance.Get(PythonModule.Baseline, "initialwaterlevel").Tool);
                        var netCdf = batchList.Batch.Find(x => x.Tool == PythonTools.Instance.Get(PythonModule.Nhi, "bas2fm2").Tool);
                        var dflow = batchList.Batch.Find(x => x.Tool == PythonTools.Instance.Get(PythonModule.Nhi, "bas2fm").Tool);

                        pane.AssimulateChecked = assimulate != null;
                        pane.WaterLevelChecked = water != null;
                        pane.NetCdfChecked = netCdf != null;
                        pane.DFlowChecked = dflow != null;

                        // Parameters are pushed only when a saved entry with parameters exists.
                        // Otherwise the pane's fields keep whatever they last held.
                        if (dflow?.Parameters != null) pane.SetDFlowParameters(dflow.Parameters);
                        if (netCdf?.Parameters != null) pane.SetNetCdfParameters(netCdf.Parameters);

                    }

                    //Activate pane
                    pane.Activate();
                }
            }
        }

        public void SaveVariantList()
        {
            // MetainfoHelper returns the saved file path, or null on failure, and that result
            // chooses the message shown.
            var savedPath = MetainfoHelper.SaveVariantList(SelectedVariants.Select(item => item.Path).ToList());

            if (savedPath != null)
            {
                MessageBox.Show("Saved list of variants at " + savedPath);
            }
            else
            {
                MessageBox.Show("Failed to save variant list, see the log for more information");
            }

        }
        #endregion
    }
}
