// Stand-in for ArcGIS.Core.Licensing (ArcGIS Pro SDK): the licence level and extension check-outs the add-in's
// module reads. It answers as a machine without licences: ArcGIS Pro at its lowest level, no extension checked
// out. The levels carry the numbers the module compares them with.
namespace ArcGIS.Core.Licensing
{
    public enum LicenseLevels { Basic = 100, Standard = 200, Advanced = 300 }

    public enum LicenseCodes { ThreeDAnalyst, SpatialAnalyst }

    public static class LicenseInformation
    {
        public static LicenseLevels Level => LicenseLevels.Basic;

        public static bool IsCheckedOut(LicenseCodes code) => false;
    }
}
