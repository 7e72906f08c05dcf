// Stand-in for the windows that ArcGIS Desktop itself shows (catalog browser, coordinate-system picker, tool
// dialog of a toolbox tool). This assembly has no Windows Forms; the host program (stubs/ArcMap) supplies them.
using System.Collections.Generic;

namespace ESRI.ArcGIS.Framework
{
    public partial interface IDesktopDialogs
    {
        /// <summary>Lets the user pick a dataset file of the store; the chosen path, or null when cancelled.</summary>
        string BrowseDataset(int hWnd, string title, string startingLocation, string filterDescription);

        /// <summary>Lets the user pick a coordinate system by its code; the code, or null when cancelled.</summary>
        int? ChooseCoordinateSystem(int hWnd, int initialCode);

        /// <summary>Shows the tool dialog of a toolbox tool with the parameters it was given; true when run (OK).</summary>
        bool ShowToolDialog(int hWnd, string toolboxPath, string toolName, IList<object> parameters);
    }

    public static partial class DesktopDialogs
    {
        /// <summary>Set by the host at start; without a host every dialog is cancelled.</summary>
        public static IDesktopDialogs Host { get; set; }
    }
}
