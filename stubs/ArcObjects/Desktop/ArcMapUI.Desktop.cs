// Stand-in for ArcObjects ESRI.ArcGIS.ArcMapUI: the ArcMap application type that commands test their hook against.
namespace ESRI.ArcGIS.ArcMapUI
{
    public partial interface IMxApplication
    {
    }
}
