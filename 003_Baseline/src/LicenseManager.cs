using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using Microsoft.Win32;
using System;

namespace Baseline
{
    /// <summary>
    /// License Manager to manage ESRI licenses
    /// </summary>
    public partial class LicenseManager
    {
        public static bool Check3DAnalystExtensionRegistry()
        {
            // The value is read from the current user's hive, so the result can differ between
            // users on the same machine.
            RegistryKey softwareKey = Registry.CurrentUser;
            if (softwareKey == null)
            { return false; }

            // The key path names version 10.8 only; on any other install the key is missing and
            // this returns false.
            RegistryKey analystKey = softwareKey.OpenSubKey(@"Software\ESRI\Desktop10.8\ArcMap\Extensions");
            if (analystKey == null)
                return false;

            object analystReg = analystKey.GetValue("{94305472-592E-11D4-80EE-00C04FA0ADF8}"); //extension guid
            analystKey.Close();
            if (analystReg == null)
                return false;
            else
            {
                // The stored value is cast to int, so a non-DWORD value throws. Any value other
                // than 4 counts as available.
                return !((int) analystReg == 4);
            }
        }

        public static bool Check3DAnalystExtensionAvailable(IApplication application)
        {
            IExtensionConfig extensionConfig = GetExtensionConfig3DAnalyst(application);

            // Any state except Unavailable counts, so an extension that is licensed but switched
            // off still returns true.
            return extensionConfig != null && (extensionConfig.State != esriExtensionState.esriESUnavailable);
        }

        /// <summary>
        /// Checks if License to Use 3D analyst is available. 
        /// </summary>
        public static bool Check3DAnalystLicense
        {
            get
            {
                IExtensionConfig extensionConfig = GetExtensionConfig3DAnalyst();

                // Only the Enabled state counts here, unlike Check3DAnalystExtensionAvailable,
                // which also accepts a disabled extension.
                return (extensionConfig != null) && (extensionConfig.State == esriExtensionState.esriESEnabled);
            }
        }

        /// <summary>
        /// Checks if License to Use Spatial analyst is available. 
        /// </summary>
        public static bool CheckSpatialAnalystLicense
        {
            get
            {
                IExtensionConfig extensionConfig = GetExtensionConfigSpatialAnalyst();

                return (extensionConfig != null) && (extensionConfig.State == esriExtensionState.esriESEnabled);
            }
        }

        private static IExtensionConfig GetExtensionConfig3DAnalyst(IApplication application)
        {
            UID uid = new UIDClass();
            uid.Value = "{94305472-592E-11D4-80EE-00C04FA0ADF8}";

            IExtension extension = application.FindExtensionByCLSID(uid); //3D extension
            object varHook = null;
            // The extension is started with a null hook before its state is read. If the
            // application cannot find the extension, extension is null and this call throws rather
            // than returning null.
            extension.Startup(ref varHook);

            return (IExtensionConfig)extension;
        }

        private static IExtensionConfig GetExtensionConfig3DAnalyst()
        {
            IExtensionManager extensionManager = new ExtensionManagerClass();            
            IUID uid = new UIDClass();
            uid.Value = "{94305472-592E-11D4-80EE-00C04FA0ADF8}";

            // The cast throws if the found extension does not implement IExtensionConfig; a
            // missing extension yields null, which callers check for.
            return (IExtensionConfig)extensionManager.FindExtension(uid);
        }
        private static IExtensionConfig GetExtensionConfigSpatialAnalyst()
        {
            IExtensionManager extensionManager = new ExtensionManagerClass();
            IUID uid = new UIDClass();
            uid.Value = "{3C5059FE-9F15-401A-94ED-EED914D73E3E}";

            return (IExtensionConfig)extensionManager.FindExtension(uid);
        }

        /// <summary>
        /// Get the license type being used by product. Returns empty string if
        /// initialization has been finished with an error or not started.
        /// </summary>
        /// <returns>ArcView|ArcEditor|ArcInfo</returns>
        public static string GetLicenseLevel()
        {
            IAoInitialize aoInit = new AoInitializeClass();
            string license = string.Empty;

            // Any product code other than Basic, Standard or Advanced, such as Engine or Server,
            // leaves the result as an empty string.
            if (aoInit.InitializedProduct() == esriLicenseProductCode.esriLicenseProductCodeBasic)
                license = "ArcView";
            else if (aoInit.InitializedProduct() == esriLicenseProductCode.esriLicenseProductCodeStandard)
                license = "ArcEditor";
            else if (aoInit.InitializedProduct() == esriLicenseProductCode.esriLicenseProductCodeAdvanced)
                license = "ArcInfo";

            return license;
        }

        /// <summary>
        /// Gets ArcGis version. Currently it can return the following types of product codes, which can
        /// be used to check license level:
        /// esriLicenseProductCodeBasic = ArcView, 
        /// esriLicenseProductCodeStandard = ArcEditor, 
        /// esriLicenseProductCodeAdvanced = ArcInfo, 
        /// esriLicenseProductCodeEngine = ArcGIS Engine
        /// esriLicenseProductCodeServer = DBMS Server
        /// </summary>
        /// <param name="requestedLicenseLevel">Possible parameters: ArcView | ArcEditor | ArcInfo</param>
        /// <param name="strictCheck">If true, license levels must match exactly to return true. 
        /// If strictCheck is false by contrast, the requested license level (2nd param) can go
        /// from ArcView ultimately to ArcInfo. (e.g. ArcEditor indidcates that an ArcEditor
        /// or higher license, such as ArcInfo, is present</param>
        /// <returns></returns>
        public static bool CheckLicenseLevel(string requestedLicenseLevel, bool strictCheck)
        {
            IAoInitialize aoInit = new AoInitializeClass();
            string license = string.Empty;

            if (aoInit.InitializedProduct() == esriLicenseProductCode.esriLicenseProductCodeBasic)
                license = "ArcView";
            else if (aoInit.InitializedProduct() == esriLicenseProductCode.esriLicenseProductCodeStandard)
                license = "ArcEditor";
            else if (aoInit.InitializedProduct() == esriLicenseProductCode.esriLicenseProductCodeAdvanced)
                license = "ArcInfo";

            // A strict check ignores case but not surrounding whitespace, whereas the non-strict
            // path trims the requested level.
            if (strictCheck)
                return license.Equals(requestedLicenseLevel, StringComparison.OrdinalIgnoreCase);

            // When the check is not strict the levels form a ladder, ArcView < ArcEditor <
            // ArcInfo. For example, a request for "arceditor" passes under an ArcInfo licence, and
            // a request for "arcview" passes under any recognised level.
            if (requestedLicenseLevel.Trim().ToLower().Equals("arcview"))
                return license != string.Empty;
            if (requestedLicenseLevel.Trim().ToLower().Equals("arceditor"))
                return license.Equals("arceditor", StringComparison.OrdinalIgnoreCase) ||
                       license.Equals("arcinfo", StringComparison.OrdinalIgnoreCase);
            // Any requested name that is not recognised falls through to here and needs ArcInfo.
            return license.Equals("arcinfo", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns ArcGis versionId with a few checks. Determins if Service Pack is installed, 
        /// or if dailies installed.
        /// </summary>
        /// <returns></returns>
        public static string ArcGisVersion()
        {
            string version = "Not able to retrieve ArcGIS version number";
            string hive = @"RealVersion";
            RegistryKey remoteKey = Registry.LocalMachine;
            RegistryKey arcGisKey = remoteKey.OpenSubKey(@"SOFTWARE\ESRI\Desktop10.8");
            if (arcGisKey == null)
                return version;

            // SPBuild takes priority. When it is absent, RealVersion and BuildNumber are joined
            // with a dot, and both must exist, or the fallback message is returned.
            object spBuild = arcGisKey.GetValue(@"SPBuild");
            if (spBuild != null)
            {
                version = spBuild.ToString();
            }
            else if (hive.Equals(string.Empty))
            {
                object regVersion = arcGisKey.GetValue(@"BuildNumber");
                if (regVersion != null)
                    version = regVersion.ToString();
            }
            else
            {
                object regVersion = arcGisKey.GetValue(hive);
                object regBuild = arcGisKey.GetValue(@"BuildNumber"); // get name of this key from regedit
                if (regVersion != null && regBuild != null)
                    version = regVersion + "." + regBuild;
            }
            return version;
        }

        /// <summary>
        /// Returns the actual version number of ArcGIS, such that it can be a more specifc number  
        /// </summary>
        /// <returns>e.g. 10.0.1.2700</returns>
        public static string GetArcGisVersion()
        {
            RegistryKey remoteKey = Registry.LocalMachine;
            string path = @"SOFTWARE\ESRI\Desktop10.8";
            RegistryKey arcGisKey = remoteKey.OpenSubKey(path);
            if (arcGisKey != null)
            {
                object regVersion = arcGisKey.GetValue(@"RealVersion");
                // If the key exists but has no RealVersion value, ToString throws on null.
                return regVersion.ToString();
            }
            return "No registry found for expected version: " + path;
        }
        
        /// <summary>
        /// Returns true/false depending on whether the requested ArcGIS version matches the version installed
        /// </summary>
        /// <param name="requestedVersion">e.g. 10.0</param>
        /// <returns>True or false is requested ArcGIS version matches ArcGIS version stored in registry</returns>
        public static bool CheckArcGisVersion(string requestedVersion)
        {
            RegistryKey remoteKey = Registry.LocalMachine;
            RegistryKey arcGisKey = remoteKey.OpenSubKey(@"SOFTWARE\ESRI\Desktop10.8");
            // This is a prefix match, so "10" matches any RealVersion that starts with "10". If
            // RealVersion is missing, this throws.
            return arcGisKey != null && arcGisKey.GetValue(@"RealVersion").ToString().Trim().StartsWith(requestedVersion.Trim());
        }


    }
}
