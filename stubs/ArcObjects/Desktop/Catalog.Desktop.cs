// Stand-in for ArcObjects ESRI.ArcGIS.Catalog: the catalog browse dialog (GxDialog) and its feature-class filters,
// over the file-backed geodatabase store of this stand-in. The window itself comes from the host.
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Catalog
{
    public partial interface IGxObject
    {
        string FullName { get; }
        string Name { get; }
    }

    public partial interface IGxDataset
    {
        IDataset Dataset { get; }
    }

    public partial interface IEnumGxObject
    {
        void Reset();
        IGxObject Next();
    }

    public partial interface IGxObjectFilter
    {
        string Name { get; }
        string Description { get; }
        bool CanChooseObject(IGxObject gxObject);
    }

    public partial interface IGxDialog
    {
        string Title { get; set; }
        bool AllowMultiSelect { get; set; }
        IGxObjectFilter ObjectFilter { get; set; }
        object StartingLocation { get; set; }
        bool DoModalOpen(int parentWindow, out IEnumGxObject selection);
    }

    /// <summary>A feature class of the store, opened from its file.</summary>
    public partial class GxDatasetClass : IGxObject, IGxDataset
    {
        public GxDatasetClass(string fullName, IDataset dataset)
        {
            FullName = fullName;
            Dataset = dataset;
        }

        public string FullName { get; private set; }
        public string Name { get { return Dataset.Name; } }
        public IDataset Dataset { get; private set; }

        /// <summary>Opens ".../x.gdb/[dataset/]name.fc" through the workspace folder that holds it.</summary>
        public static GxDatasetClass Open(string path)
        {
            string norm = Store.Norm(path);
            string name = Path.GetFileNameWithoutExtension(norm);
            string folder = Path.GetDirectoryName(norm);
            string workspacePath = folder;
            for (string dir = folder; !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir))
            {
                if (dir.EndsWith(".gdb", System.StringComparison.OrdinalIgnoreCase))
                {
                    workspacePath = dir;
                    break;
                }
            }
            var workspace = (IFeatureWorkspace)new ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass().OpenFromFile(workspacePath, 0);
            IFeatureClass featureClass = workspace.OpenFeatureClass(name);
            return new GxDatasetClass(norm.Substring(0, norm.Length - Path.GetExtension(norm).Length), (IDataset)featureClass);
        }
    }

    public partial class EnumGxObjectClass : IEnumGxObject
    {
        private readonly List<IGxObject> _objects = new List<IGxObject>();
        private int _position;

        public void Add(IGxObject gxObject) { _objects.Add(gxObject); }
        public void Reset() { _position = 0; }
        public IGxObject Next() { return _position < _objects.Count ? _objects[_position++] : null; }
    }

    public partial class GxFilterFeatureClassesClass : IGxObjectFilter
    {
        public virtual string Name { get { return "Feature classes"; } }
        public virtual string Description { get { return "Feature classes"; } }

        public virtual bool CanChooseObject(IGxObject gxObject)
        {
            var gxDataset = gxObject as IGxDataset;
            return gxDataset != null && gxDataset.Dataset is IFeatureClass;
        }
    }

    public partial class GxFilterPolygonFeatureClassesClass : GxFilterFeatureClassesClass
    {
        public override string Name { get { return "Polygon feature classes"; } }
        public override string Description { get { return "Polygon feature classes"; } }

        public override bool CanChooseObject(IGxObject gxObject)
        {
            return base.CanChooseObject(gxObject)
                && ((IFeatureClass)((IGxDataset)gxObject).Dataset).ShapeType == esriGeometryType.esriGeometryPolygon;
        }
    }

    /// <summary>The catalog browse dialog: the host shows the window, the filter decides what may be chosen.</summary>
    public partial class GxDialogClass : IGxDialog
    {
        public string Title { get; set; }
        public bool AllowMultiSelect { get; set; }
        public IGxObjectFilter ObjectFilter { get; set; }
        public object StartingLocation { get; set; }

        /// <summary>
        /// AllowMultiSelect is ignored in this stub, so at most one object comes back, whereas
        /// ArcGIS lets the dialog return several when it is set. Without a host, the dialog counts
        /// as cancelled.
        /// </summary>
        public bool DoModalOpen(int parentWindow, out IEnumGxObject selection)
        {
            selection = null;
            if (DesktopDialogs.Host == null)
                return false;

            string path = DesktopDialogs.Host.BrowseDataset(parentWindow, Title,
                StartingLocation == null ? null : StartingLocation.ToString(),
                ObjectFilter == null ? null : ObjectFilter.Description);
            if (path == null)
                return false;

            GxDatasetClass chosen = GxDatasetClass.Open(path);
            // If the filter rejects the picked dataset, the whole call returns false in this stub,
            // whereas ArcGIS applies the filter while the user browses.
            if (ObjectFilter != null && !ObjectFilter.CanChooseObject(chosen))
                return false;

            var list = new EnumGxObjectClass();
            list.Add(chosen);
            selection = list;
            return true;
        }
    }
}
