// Stand-in for ArcGIS.Desktop.Framework.Controls.ProWindow (ArcGIS Pro SDK): Pro's WPF window class, the base
// of the add-in's windows.
namespace ArcGIS.Desktop.Framework.Controls
{
    public partial class ProWindow : System.Windows.Window
    {
    }
}
