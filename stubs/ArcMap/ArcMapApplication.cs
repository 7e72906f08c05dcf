// Stand-in for the ArcMap application object (IApplication, IMxApplication) that ArcMap hands to extensions and
// commands: its main window, document, extension look-up, status bar and current tool.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;

namespace ArcMap
{
    public class ArcMapApplication : IApplication, IMxApplication, IStatusBar
    {
        private readonly MainWindow _window;
        private readonly List<IExtension> _extensions = new List<IExtension>();
        private readonly ComRegistry _registry;

        public ArcMapApplication(MainWindow window, ComRegistry registry)
        {
            _window = window;
            _registry = registry;
            Document = new MxDocumentClass();
        }

        public object Document { get; private set; }

        public int hWnd { get { return _window.Handle.ToInt32(); } }

        public IStatusBar StatusBar { get { return this; } }

        public ICommandItem CurrentTool
        {
            get { return _window.CurrentTool; }
            set { _window.CurrentTool = value as CommandItem; }
        }

        public IList<IExtension> Extensions { get { return _extensions.AsReadOnly(); } }

        internal void AddExtension(IExtension extension)
        {
            _extensions.Add(extension);
        }

        /// <summary>
        /// A loaded extension by its CLSID; as in ArcMap the UID may also hold the ProgID. Extensions
        /// that are not loaded (3D Analyst, Spatial Analyst) answer as unavailable on this machine.
        /// </summary>
        public IExtension FindExtensionByCLSID(UID extensionCLSID)
        {
            string value = Convert.ToString(extensionCLSID.Value);
            Type type = _registry.Resolve(value);
            if (type != null)
            {
                foreach (IExtension extension in _extensions)
                    if (extension.GetType() == type)
                        return extension;
            }
            return new ExtensionManagerClass().FindExtension(extensionCLSID);
        }

        /// <summary>A loaded extension by its IExtension.Name, or null.</summary>
        public IExtension FindExtensionByName(string extensionName)
        {
            foreach (IExtension extension in _extensions)
                if (extension.Name == extensionName)
                    return extension;
            return null;
        }

        public void set_Message(int pane, string message)
        {
            _window.ShowStatus(message);
        }
    }
}
