namespace Baseline.Controls.Constants
{
    /// <summary>
    /// Browse filter ids for FileSelect.Filter.
    /// </summary>
    public static class BrowseFilters
    {
        public const string All = "esri_browseDialogFilters_all";

        public const string Folders = "esri_browseDialogFilters_folders";
    }
}
