/*
 * Keeps the title and file filter for an input-path picker, and swaps them between a single-input
 * pair and a batch pair. The constructor starts with the single-input pair. OnBatchClick picks a
 * pair from its argument. IsBatch is a separate bound flag, and OnBatchClick does not change it.
 */
using Baseline.Controls.Common.ViewModels;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.PythonTools;

namespace Baseline.AddIn.Panels.PythonToolsDockpanes
{
    public class BatchPane : PythonToolViewModel
    {
        private string inputPathTitle;
        private string filter;
        private bool isBatch;

        private readonly string defaultTitle;
        private readonly string batchTitle;
        private readonly string defaultFilter;
        private readonly string batchFilter = "BaselineFilter";

        public string InputPathTitle { get => inputPathTitle; set => SetProperty(ref inputPathTitle, value); }
        public string Filter { get => filter; set => SetProperty(ref filter, value); }
        public bool IsBatch { get => isBatch; set => SetProperty(ref isBatch, value); }

        public BatchPane(string defaultTitle, string defaultFilter, string batchTitle)
        {
            // The backing fields are set directly, bypassing SetProperty, so no change
            // notification is raised during construction.
            inputPathTitle = defaultTitle;
            filter = defaultFilter;
            this.defaultTitle = defaultTitle;
            this.defaultFilter = defaultFilter;
            this.batchTitle = batchTitle;
        }

        public void OnBatchClick(bool batch)
        {
            if (batch)
            {
                InputPathTitle = batchTitle;
                Filter = batchFilter;
            }
            else
            {
                InputPathTitle = defaultTitle;
                Filter = defaultFilter;
            }
        }
    }
}
