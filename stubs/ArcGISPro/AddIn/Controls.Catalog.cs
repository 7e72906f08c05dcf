// Stand-in for ArcGIS Pro's ArcGIS.Desktop.Catalog.OpenItemDialog (browse dialog): the members FileSelect calls.
// No one can browse here, so the dialog closes at once without a choice.
using ArcGIS.Desktop.Core;

namespace ArcGIS.Desktop.Catalog
{
    public class OpenItemDialog
    {
        public string Title { get; set; } = string.Empty;

        public string Filter { get; set; } = string.Empty;

        public bool MultiSelect { get; set; }

        public IEnumerable<Item> Items { get; private set; } = Array.Empty<Item>();

        public bool? ShowDialog()
        {
            return false;
        }
    }
}
