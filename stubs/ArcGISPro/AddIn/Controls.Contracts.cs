// Stand-in for ArcGIS.Desktop.Framework.Contracts (ArcGIS Pro SDK): the base classes of the add-in's dock panes,
// buttons and gallery items, with the members Baseline.Controls calls; and the dock-pane manager that finds a
// pane by its DAML id. Partial, so that others add the members their callers use.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGIS.Desktop.Framework.Contracts
{
    public partial class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>Sets the field and tells of the change; false when the value was already set.</summary>
        protected virtual bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>A dock pane's view model; the framework makes one per DAML id.</summary>
    public partial class DockPane : PropertyChangedBase
    {
        public bool IsVisible { get; private set; }

        public void Activate(bool focus = false) => IsVisible = true;

        public void Hide() => IsVisible = false;
    }

    public partial class Button : PropertyChangedBase
    {
        protected internal virtual void OnClick() { }
    }

    public partial class GalleryItem : PropertyChangedBase
    {
        public string Text { get; }
        public object? Icon { get; }
        public string? Tooltip { get; }
        public string? Group { get; }

        public GalleryItem(string text, object? icon, string? tooltip = null, string? group = null)
        {
            Text = text;
            Icon = icon;
            Tooltip = tooltip;
            Group = group;
        }
    }
}

namespace ArcGIS.Desktop.Framework
{
    /// <summary>
    /// Finds the dock pane made for a DAML id; null for an id that names no pane. As the framework does, the pane's
    /// view model is made on first use from the dockPane element of the add-in's Config.daml (beside the program),
    /// its className taken in the DAML's defaultNamespace and defaultAssembly, and kept for later look-ups.
    /// </summary>
    public partial class DockPaneManager
    {
        private readonly Dictionary<string, DockPane> _panes = new();

        public DockPane? Find(string id)
        {
            lock (_panes)
            {
                if (!_panes.TryGetValue(id ?? "", out var pane) && (pane = Create(id ?? "")) != null)
                    _panes[id!] = pane;
                return pane;
            }
        }

        private static DockPane? Create(string id)
        {
            var daml = Path.Combine(AppContext.BaseDirectory, "Config.daml");
            if (id.Length == 0 || !File.Exists(daml))
                return null;
            var root = System.Xml.Linq.XDocument.Load(daml).Root!;
            var element = root.Descendants(root.Name.Namespace + "dockPane").FirstOrDefault(e => (string?)e.Attribute("id") == id);
            if (element == null)
                return null;
            var assembly = System.Reflection.Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, (string)root.Attribute("defaultAssembly")!));
            var type = assembly.GetType((string)root.Attribute("defaultNamespace")! + "." + (string)element.Attribute("className")!, true)!;
            return (DockPane)Activator.CreateInstance(type, true)!;
        }
    }

    public static partial class FrameworkApplication
    {
        public static DockPaneManager DockPaneManager { get; } = new();
    }
}
