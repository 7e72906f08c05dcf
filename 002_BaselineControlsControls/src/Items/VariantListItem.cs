namespace Baseline.Controls.Controls.Items
{
    /// <summary>
    /// One variant in a VariantList: its folder, shown by its path.
    /// </summary>
    public class VariantListItem
    {
        public string Path { get; }

        public VariantListItem(string path)
        {
            Path = path;
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
