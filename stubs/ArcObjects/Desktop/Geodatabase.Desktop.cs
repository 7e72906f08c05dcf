// Stand-in for ArcObjects ESRI.ArcGIS.Geodatabase, the member the feature-class picker's drop handler calls.
namespace ESRI.ArcGIS.Geodatabase
{
    public partial interface IDatasetName
    {
        IWorkspaceName WorkspaceName { get; }
    }

    public abstract partial class StoreDataset
    {
        public IWorkspaceName WorkspaceName { get { return Ws; } }
    }
}
