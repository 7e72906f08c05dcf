// Stand-in for ArcObjects ESRI.ArcGIS.esriSystem, the members the ArcMap extension and its dialogs call:
// the Extensions dialog's texts of an extension, and enumerations of names.
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public partial interface IExtensionConfig
    {
        string Description { get; }
        string ProductName { get; }
    }

    public partial interface IEnumName
    {
        void Reset();
        IName Next();
    }

    public partial class EnumNameClass : IEnumName
    {
        private readonly List<IName> _names = new List<IName>();
        private int _position;

        public void Add(IName name) { _names.Add(name); }
        public void Reset() { _position = 0; }
        public IName Next() { return _position < _names.Count ? _names[_position++] : null; }
    }
}

namespace ESRI.ArcGIS.Framework
{
    public partial class UnavailableExtension
    {
        public string Description { get { return _name; } }
        public string ProductName { get { return _name; } }
    }
}
