// Stand-in for ArcGIS.Desktop.Core (ArcGIS Pro SDK): the current project (no pending edits) and the
// item factory.
namespace ArcGIS.Desktop.Core
{
    public class Project
    {
        public static Project Current { get; } = new();
        /// <summary>
        /// Always false in this stub, unlike ArcGIS Pro, where it reports whether the project has
        /// unsaved edits.
        /// </summary>
        public bool HasEdits => false;
        public Task<bool> SaveEditsAsync() => Task.FromResult(true);
        public Task<bool> DiscardEditsAsync() => Task.FromResult(true);
    }

    public class Item
    {
        internal Item(string path, string type) { Path = path; Type = type; }
        public string Path { get; }
        public string Name => System.IO.Path.GetFileNameWithoutExtension(Path);
        public string Type { get; }
    }

    public class ItemFactory
    {
        public static ItemFactory Instance { get; } = new();

        public Item Create(string path) => new(path, System.IO.Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".shp" => "Shapefile",
            ".gdb" => "File Geodatabase",
            ".lyrx" => "Layer",
            _ => "File"
        });
    }
}

namespace ArcGIS.Desktop.Catalog
{
    public class CatalogView { }
}
