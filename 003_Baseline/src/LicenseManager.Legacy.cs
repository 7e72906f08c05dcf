namespace Baseline
{
    /// <summary>The version check under the name the older functions and dialogs call it.</summary>
    public partial class LicenseManager
    {
        public static bool CheckArcGISVersion(string requestedVersion)
        {
            return CheckArcGisVersion(requestedVersion);
        }

        public static bool CheckArcGISVersion(string requestedVersion, object unused)
        {
            return CheckArcGisVersion(requestedVersion);
        }
    }
}
