/*
 * Plugs Baseline into ArcMap as a COM-registered desktop extension and, when the user turns it on,
 * wires the shared BaselineSystem singleton to the running application. ArcMap is expected to call
 * Startup first, which stores the IApplication, and only then set State. Enabling runs Initialize,
 * which fills the singleton with the extension handle, dialog owner, map helper and geoprocessor,
 * then StateCheck decides between Enabled and Unavailable. Once enabled, two non-blocking warnings
 * check the 3D Analyst registration and a per-user DynSeg registry value. Disabling only reports
 * the new state to the singleton.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Runtime.InteropServices.ComTypes;
using Baseline.Localization;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.esriSystem;

namespace Baseline
{
    [ComVisible(true)]
    [Guid("7bc65770-1506-4fa1-a1f2-22e61de26aec")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.ArcMapExtension")]
    public sealed class ArcMapExtension : IExtension, IExtensionConfig
    {
        #region fields

        /// <summary>
        /// Set by Startup and cleared by Shutdown; Initialize refuses to run while it is null.
        /// </summary>
        private IApplication _application;
        /// <summary>
        /// Shared singleton instance; this class only populates it and never owns its lifetime.
        /// </summary>
        private BaselineSystem _baseline;
        /// <summary>
        /// Starts at the enum's zero value, which the State setter treats as "never set" rather
        /// than as a real state.
        /// </summary>
        private esriExtensionState _enableState;
        private bool _isInitialized;

        #endregion fields

        #region Registration

        /// <summary>
        /// Called by COM registration (for example regasm) so ArcMap lists this class among its
        /// extensions.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            ArcGisCategoryRegistration(registerType);
        }
        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            ArcGisCategoryUnregistration(registerType);
        }

        private static void ArcGisCategoryRegistration(Type registerType)
        {
            // The tripled braces emit literal braces, giving a key such as
            // HKEY_CLASSES_ROOT\CLSID\{7bc65770-1506-4fa1-a1f2-22e61de26aec}.
            string regKey = string.Format(CultureInfo.InvariantCulture, "HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxExtension.Register(regKey);
        }
        private static void ArcGisCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format(CultureInfo.InvariantCulture, "HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxExtension.Unregister(regKey);
        }

        #endregion Registration
        #region Member Variables

        /// <summary>
        /// Resource text reused both as the log entry and as the COMException message when enabling
        /// is refused.
        /// </summary>
        private string errorMessageExtNotAvailable = Baseline_UI.Extension_ActivationError;

        #endregion Member Variables

        public ArcMapExtension()
        {
            _isInitialized = false;
        }

        /// <summary>
        /// Looks the extension up by the same string that IExtension.Name returns, so the two must
        /// stay identical.
        /// </summary>
        private IExtension GetExtension()
        {
            return _application == null ? null : _application.FindExtensionByName("BaselineArcMapExtension");
        }

        /// <summary>
        /// Returns true only after every wiring step completes; failures are swallowed here,
        /// logged, shown to the user, and turned into a false result.
        /// </summary>
        private bool Initialize()
        {
            _isInitialized = false;
            _baseline = BaselineSystem.GetInstance();

            try
            {
                // Happens when Startup received something other than an IApplication, or after
                // Shutdown.
                if (_application == null) { return false; }
                if (_isInitialized) { return true; }

                // get the extension interface
                _baseline.Extension = GetExtension();

                // set the owner for future BaselineMessageBox
                BaselineMessageBox.Owner = new ApplicationWindow(_application.hWnd);
                // set the map on the baseline object
                _baseline.MapHelper = new MapHelper(_application);

                // set the ArcGIS toolbox path on the GeoProcessor
                _baseline.GeoProcessor = new GeoProcessor(_baseline.MapHelper);

                // Logging the version and license level here gives context for a later StateCheck
                // refusal.
                _baseline.Log.Info(EnumLogType.Core, "ArcGIS Version installed: " + LicenseManager.GetArcGisVersion());
                _baseline.Log.Info(EnumLogType.Core, "License level: " + LicenseManager.GetLicenseLevel());

                _baseline.Log.Info(EnumLogType.Core, "Extension initialized");
            }
            catch (Exception ex)
            {
                // The full exception including stack trace goes to the log, while the user only
                // sees the message text.
                _baseline.Log.Error(EnumLogType.Core, "ERROR DURING EXTENSION INITIALIZATION: " + ex);

                MessageBox.Show("ERROR DURING INITIALIZATION: " + ex.Message);

                return false;
            }

            // Reached only when no step threw.
            _isInitialized = true;

            return true;
        }

        #region IExtension interface
        string IExtension.Name
        {
            get { return "BaselineArcMapExtension"; }
        }

        void IExtension.Shutdown()
        {
            _application = null;
        }

        /// <summary>
        /// The "as" cast leaves _application null for any other payload, which later makes
        /// Initialize return false.
        /// </summary>
        void IExtension.Startup(ref object initializationData)
        {
            _application = initializationData as IApplication;
            _baseline = BaselineSystem.GetInstance();
        }

        #endregion IExtension interface

        #region IExtensionConfig interface

        string IExtensionConfig.Description
        {
            // Turns escape sequences stored in the resource text, such as \n, into real characters
            // for the extension dialog.
            get { return Regex.Unescape(Baseline_UI.Extension_Description); }
        }

        string IExtensionConfig.ProductName
        {
            get { return Baseline_UI.Extension_Name; }
        }

        esriExtensionState IExtensionConfig.State
        {
            get { return _enableState; }

            set
            {
                // Repeating the current state is ignored, except while still at the zero value, so
                // the first assignment always runs.
                if (_enableState != default(esriExtensionState) && value == _enableState)
                {
                    return;
                }

                switch (value)
                {
                    case esriExtensionState.esriESEnabled:
                        // Gets the Baseline instance
                        BaselineSystem instance = BaselineSystem.GetInstance();

                        // Once the environment was found unsuitable, enabling is refused with a
                        // COMException.
                        if (_enableState == esriExtensionState.esriESUnavailable)
                        {
                            // previously the extension was set to unavailable, a valid license wasn't found
                            instance.Log.Error(EnumLogType.Core, Baseline_UI.ErrorCannotEnableExtension);
                            throw new COMException(Baseline_UI.ErrorCannotEnableExtension);
                        }

                        esriExtensionState newState;
                        // A failed Initialize leaves the extension Disabled without throwing; an
                        // Initialize that succeeds but fails the version or license check throws
                        // instead.
                        if (Initialize())
                        {
                            // check to see if the extension environment is valid
                            // and set the enabled status
                            newState = StateCheck(true);
                            if (newState != esriExtensionState.esriESEnabled)
                            {
                                instance.Log.Warn(EnumLogType.Core, errorMessageExtNotAvailable);
                                throw new COMException(errorMessageExtNotAvailable);
                            }
                        }

                        else
                        {
                            newState = esriExtensionState.esriESDisabled;
                        }

                        // Assigned before the warnings below, so the extension counts as enabled
                        // even if they fire.
                        _enableState = newState;

                        if (_enableState == esriExtensionState.esriESEnabled)
                        {
                            // Check for the 3D Analyst Extension using the registry.
                            // We can't just list the extension because the COM registry won't be updated
                            // Unless the user disables then re-enables the Baseline extension.
                            if (LicenseManager.Check3DAnalystExtensionRegistry() == false)
                            {
                                instance.Log.Warn(EnumLogType.Core, Baseline_UI.Warning3DAnalystExtensionUnavailable);
                                BaselineMessageBox.ShowWarning(Baseline_UI.Warning3DAnalystExtensionUnavailable);
                            }

                            // The UseOptimization value under this per-user key is read; a missing
                            // key or value keeps the default "1".
                            string num = "Software\\ESRI\\Desktop10.5\\ArcMap\\DynSeg";
                            string value3 = "1";

                            RegistryKey Key;
                            Key = Registry.CurrentUser;
                            if (Key != null)
                            {
                                RegistryKey subkey = Key.OpenSubKey(num);
                                if (subkey != null)
                                {
                                    if (subkey.GetValue("UseOptimization") != null)
                                    {
                                        value3 = Convert.ToString(subkey.GetValue("UseOptimization"));
                                    }
                                    subkey.Close();
                                }
                            }

                            // A DWORD of 0 converts to "0" and passes silently; any other value,
                            // or none at all, shows the warning. Either way the extension stays
                            // enabled.
                            if (value3 != "0")
                            {
                                BaselineMessageBox.ShowWarning("Registry value for " +
                                                      @"HKEY_CURRENT_USER\" + num + @"\UseOptimization " +
                                                      "is not set or not equal to '0'. " +
                                                      "Baseline will not function properly. " +
                                                      "To fix: install the registry file located in " +
                                                      @"[Baseline install folder]\Template\no_caching_ArcGIS10X.reg. For the installed version" +
                                                      "See further instructions in Baseline 6 Help document.");
                                return;
                            }
                        }
                        
                        break;

                    case esriExtensionState.esriESDisabled:
                    // Also handles the enum's zero value, so a first assignment of that value is
                    // treated like a disable request.
                    case default(esriExtensionState):

                        // If the Baseline extension can be activated, then notify the instance of the new state
                        esriExtensionState state = StateCheck(false);
                        // The singleton is told about the new state only when it actually changes,
                        // for example Enabled to Disabled.
                        if (state != esriExtensionState.esriESUnavailable)
                            if (state != _enableState)
                            {
                                _enableState = state;
                                BaselineSystem.GetInstance().StateCompareExtension = state;
                            }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Checks ArcGIS version and license level
        /// </summary>
        /// <param name="requestEnable"></param>
        private esriExtensionState StateCheck(bool requestEnable)
        {
            // determine if the extension can be enabled ... it can only be enabled with ArcGIS version
            // 10.8 and the ArcEditor license level
            if (requestEnable)
            {
                // Enabling needs both ArcGIS 10.8 and the ArcEditor license level. Failing either
                // check gives Unavailable.
                if (LicenseManager.CheckArcGisVersion("10.8") == false)
                {
                    return esriExtensionState.esriESUnavailable;
                }

                if (LicenseManager.CheckLicenseLevel("ArcEditor", false) == false)
                {
                    return esriExtensionState.esriESUnavailable;
                }

                return esriExtensionState.esriESEnabled;
            }

            // Any request that is not an enable maps to Disabled without checking the version or
            // license.
            return esriExtensionState.esriESDisabled;
        }

        #endregion IExtensionConfig interface
    }
}
