// Stand-in for ArcObjects ESRI.ArcGIS.Framework, the members the ArcMap extension and its commands call on the
// application: its window, extension look-up by name, the status bar and the current tool.
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
    public partial interface IApplication
    {
        int hWnd { get; }
        IExtension FindExtensionByName(string extensionName);
        IStatusBar StatusBar { get; }
        ICommandItem CurrentTool { get; set; }
    }

    public partial interface IStatusBar
    {
        void set_Message(int pane, string message);
    }

    /// <summary>A command placed on a toolbar or menu; the current tool is one.</summary>
    public partial interface ICommandItem
    {
        string Name { get; }
    }
}
