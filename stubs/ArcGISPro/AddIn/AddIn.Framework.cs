// Stand-in for the ArcGIS Pro SDK framework parts that the add-in (Baseline.AddIn) calls and the libraries do
// not: the module, the settings page and the ribbon gallery base classes, and the framework's module and tool
// look-ups. Nothing is registered from DAML here, so no module or Pro command is found and no tool is current.
namespace ArcGIS.Desktop.Framework.Contracts
{
    public partial class Module : PropertyChangedBase
    {
        protected internal virtual bool Initialize() => true;

        protected internal virtual bool CanUnload() => true;
    }

    /// <summary>A property page's view model; Data is what the sheet passes in.</summary>
    public partial class Page : PropertyChangedBase
    {
        public object? Data { get; set; }

        protected internal virtual Task InitializeAsync() => Task.CompletedTask;

        protected internal virtual Task CommitAsync() => Task.CompletedTask;
    }

    public partial class Gallery : PropertyChangedBase
    {
        private readonly List<GalleryItem> _items = new();

        public IReadOnlyList<GalleryItem> ItemCollection => _items;

        public void Add(GalleryItem item) => _items.Add(item);

        protected internal virtual void OnClick(GalleryItem item) { }
    }
}

namespace ArcGIS.Desktop.Framework
{
    public static partial class FrameworkApplication
    {
        public static Contracts.Module? FindModule(string id) => null;

        public static string CurrentTool { get; private set; } = string.Empty;

        public static Task SetCurrentToolAsync(string id)
        {
            CurrentTool = id ?? string.Empty;
            return Task.CompletedTask;
        }

        public static object? GetPlugInWrapper(string id, bool create = false) => null;
    }
}
