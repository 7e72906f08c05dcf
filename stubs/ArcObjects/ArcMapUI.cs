// Stand-in for ArcObjects namespace ESRI.ArcGIS.ArcMapUI: only the types and members the project's code calls.
using System;
using ESRI.ArcGIS.Carto;

namespace ESRI.ArcGIS.ArcMapUI
{
    public partial interface IContentsView
    {
        void Refresh(object item);
    }

    public partial interface IMxDocument
    {
        IMap FocusMap { get; }
        IActiveView ActiveView { get; }
        IContentsView get_ContentsView(int index);
    }

    /// <summary>The ArcMap document: one focus map, which is also the active view.</summary>
    public partial class MxDocumentClass : IMxDocument, IContentsView
    {
        private readonly MapClass _map = new MapClass();
        public IMap FocusMap { get { return _map; } }
        public IActiveView ActiveView { get { return _map; } }
        public IContentsView get_ContentsView(int index) { return this; }
        public void Refresh(object item) { }
    }
}
