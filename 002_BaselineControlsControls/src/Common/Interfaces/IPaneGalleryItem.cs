namespace Baseline.Controls.Common.Interfaces
{
    /// <summary>
    /// A gallery item that opens a dock pane when it is clicked.
    /// </summary>
    public interface IPaneGalleryItem
    {
        void ShowPane();
    }
}
