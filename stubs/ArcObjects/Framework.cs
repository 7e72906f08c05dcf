// Stand-in for ArcObjects namespace ESRI.ArcGIS.Framework: only the types and members the project's code calls.
// Licences: every extension looked up answers as unavailable on this machine.
using System;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
    public partial interface IApplication
    {
        object Document { get; }
        IExtension FindExtensionByCLSID(UID extensionCLSID);
    }

    public partial interface IExtensionManager
    {
        IExtension FindExtension(object nameOrID);
    }

    public partial class ExtensionManagerClass : IExtensionManager
    {
        /// <summary>No extension is licensed here: the answer is an extension in the Unavailable state.</summary>
        public IExtension FindExtension(object nameOrID)
        {
            return new UnavailableExtension(Convert.ToString(nameOrID is IUID ? ((IUID)nameOrID).Value : nameOrID));
        }
    }

    /// <summary>An extension that this machine has no licence for; its state cannot be changed.</summary>
    public partial class UnavailableExtension : IExtension, IExtensionConfig
    {
        private readonly string _name;
        public UnavailableExtension(string name) { _name = name; }
        public string Name { get { return _name; } }
        public void Startup(ref object initializationData) { }
        public void Shutdown() { }
        public esriExtensionState State
        {
            get { return esriExtensionState.esriESUnavailable; }
            set { }
        }
    }
}
