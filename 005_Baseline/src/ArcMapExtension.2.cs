using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ESRI.ArcGIS;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using log4net;
using log4net.Config;
using Microsoft.Win32;
using BaselineResources = Baseline.Localization.Baseline_UI;

namespace Baseline
{
    [ComVisible(true),
     ProgId("Baseline.ArcMapExtension"),
     Guid("7bc65770-1506-4fa1-a1f2-22e61de26aec"),
     ClassInterface(ClassInterfaceType.None)]
    public sealed class ArcMapExtension : IExtension, IExtensionConfig
    {
        private IApplication application;
        private BaselineSystem baseline;
        private esriExtensionState enableState;
        private string errorMessageExtNotAvailable = BaselineResources.Extension_ActivationError;
        private bool isInitialized;

        /// <summary>
        ///     Required method for ArcMap Add-in. DO NOT EDIT.
        ///     Registers the Baseline Extension with ArcGIS.
        /// </summary>
        [ComRegisterFunction, ComVisible(false)]
        private static void RegisterFunction(Type registerType)
        {
            ArcGISCategoryRegistration(registerType);
        }

        /// <summary>
        ///     Required method for ArcMap Add-in. DO NOT EDIT.
        ///     Unregisters the Baseline Extension with ArcGIS.
        /// </summary>
        [ComUnregisterFunction, ComVisible(false)]
        private static void UnregisterFunction(Type registerType)
        {
            ArcGISCategoryUnregistration(registerType);
        }

        #region IMxExtensions

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            MxExtension.Register(string.Format(CultureInfo.InvariantCulture, @"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            MxExtension.Unregister(string.Format(CultureInfo.InvariantCulture, @"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        #endregion

        public ArcMapExtension()
        {
            isInitialized = false;
        }

        private IExtension GetExtension()
        {
            return application == null ? null : application.FindExtensionByName("Baseline.ArcMapExtension");
        }

        /// <summary>
        ///     Initializes the UI, loads project grid file, and loads Baseline extension.
        /// </summary>
        private bool Initialize()
        {
            isInitialized = false;
            try
            {
                if (application == null) return false;

                // Check initialization conditions
                if (isInitialized) return true;

                // Set application window handle to system message box owner
                BaselineMessageBox.Owner = new ApplicationWindow(application.hWnd);

                Settings settings = baseline.Settings;

                baseline.Log = new BaselineLogger(MethodInfo.GetCurrentMethod().DeclaringType, settings);
                baseline.MapHelper = new MapHelper(application);
                baseline.GeoProcessor = new GeoProcessor(baseline.MapHelper);

                GeoDatabaseHelper.InitVariantDataStructure();
                GeoDatabaseHelper.InitWaquaDelft3dSwanSchematization();
                GeoDatabaseHelper.InitSobekSchematization();

                //Log4Net configurations
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Baseline\Baseline." + Environment.UserName + ".log";
                GlobalContext.Properties["LogName"] = path;
                GlobalContext.Properties["LogUser"] = Environment.UserName;
                GlobalContext.Properties["BaselineAssemblyVersion"] = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                GlobalContext.Properties["ArcGISVersion"] = LicenseManager.ArcGisVersion();

                // BEGIN: log4net meuk
                FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location + ".config");
                XmlConfigurator.ConfigureAndWatch(fi);
                // END: log4net meuk
            }
            catch (BaselineException be)
            {
                MessageBox.Show(be.Message);
                return false;
            }

            isInitialized = true;
            return true;
        }

        #region IExtension

        string IExtension.Name => "BaselineArcMapExtension";

        void IExtension.Shutdown()
        {
            application = null;
        }

        void IExtension.Startup(ref object initializationData)
        {
            application = initializationData as IApplication;

            if (application == null) return;

            // Call Baseline singleton  
            baseline = BaselineSystem.GetInstance();
            baseline.Extension = GetExtension();
        }

        #endregion

        #region IExtensionConfig

        string IExtensionConfig.Description => Regex.Unescape(BaselineResources.Extension_Description);

        string IExtensionConfig.ProductName => BaselineResources.Extension_Name;

        esriExtensionState IExtensionConfig.State
        {
            get { return enableState; }
            set
            {
                if (enableState != default(esriExtensionState) && value == enableState) return;

                switch (value)
                {
                    case esriExtensionState.esriESEnabled:
                        // Get Baseline singleton 
                        BaselineSystem baselineSingleton = BaselineSystem.GetInstance();

                        // We should never continue if the state is still unavailable. The addin or user should have fixed this.
                        if (enableState == esriExtensionState.esriESUnavailable)
                        {
                            baselineSingleton.Log.Error(EnumLogType.Debug, BaselineResources.ErrorCannotEnableExtension);
                            throw new COMException(BaselineResources.ErrorCannotEnableExtension);
                        }

                        if (Initialize())
                        {
                            esriExtensionState checkedState = StateCheck(true);
                            if (checkedState != esriExtensionState.esriESEnabled)
                            {
                                baselineSingleton.Log.Warn(EnumLogType.Debug, errorMessageExtNotAvailable);
                                throw new COMException(errorMessageExtNotAvailable);
                            }
                            enableState = checkedState;
                        }
                        else
                        {
                            enableState = esriExtensionState.esriESDisabled;
                        }

                        if (enableState == esriExtensionState.esriESEnabled)
                        {
                            if (!LicenseManager.Check3DAnalystExtensionRegistry())
                            {
                                baselineSingleton.Log.Warn(EnumLogType.Debug, BaselineResources.Warning3DAnalystExtensionUnavailable);
                                BaselineMessageBox.ShowWarning(BaselineResources.Warning3DAnalystExtensionUnavailable);
                            }

                            // We open the registry subkey that is required for proper performance of Baseline
                            const string keyName = @"Software\ESRI\Desktop10.4\ArcMap\DynSeg";
                            const string keyValueName = "UseOptimization";
                            const string keyValue = "0";
                            string registryValueCU = "1";

                            var currentUser = Registry.CurrentUser;
                            var registryKeyCU = currentUser?.OpenSubKey(keyName);
                            if (registryKeyCU != null)
                            {
                                if (registryKeyCU.GetValue(keyValueName) != null)
                                {
                                    registryValueCU = Convert.ToString(registryKeyCU.GetValue(keyValueName));
                                }
                                registryKeyCU.Close();
                            }

                            if (registryValueCU != keyValue)
                            {
                                BaselineMessageBox.ShowWarning("Registry value for " +
                                    @"HKEY_CURRENT_USER\" + keyName + "\\" + keyValueName + " " +
                                    "is not set or not equal to '0'. " +
                                    "Baseline will not function properly. " +
                                    "To fix: install the registry file located in [Baseline install folder]\\Template\\no_caching_ArcGIS10X.reg. For the installed version" +
                                    "See further instructions in Baseline 5 Help document.");
                            }
                        }

                        break;

                    case default(esriExtensionState):
                    case esriExtensionState.esriESDisabled:
                        esriExtensionState newState = StateCheck(false);
                        if (newState != esriExtensionState.esriESUnavailable &&
                            newState != enableState)
                        {
                            enableState = newState;
                            baseline.StateCompareExtension = newState;
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        private esriExtensionState StateCheck(bool requestEnable)
        {
            if (requestEnable)
            {
                // realtime ArcGIS check (startup must check too)
                if (!LicenseManager.CheckArcGISVersion("10.4") ||
                    !LicenseManager.CheckLicenseLevel("ArcEditor"))
                    return esriExtensionState.esriESUnavailable;

                return esriExtensionState.esriESEnabled;
            }
            return esriExtensionState.esriESDisabled;
        }

        #endregion
    }
}
