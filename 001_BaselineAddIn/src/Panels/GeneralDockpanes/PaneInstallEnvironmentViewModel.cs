/*
 * Drives the installation dock pane. On construction it checks the running ArcGIS Pro version and
 * then, asynchronously, the state of the arcgispro-py3-baseline Python environment, and publishes
 * each result as a bound status string. The Python check sets InstallAction to Install, Update or
 * Activate. RunAsync later reads that same field to choose between activating the environment and
 * installing it, and it re-runs the check after a successful install. The action shown and the
 * action run therefore share one state: whatever the most recent check left.
 */
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework;
using Baseline.Controls.Common.Interfaces;
using Baseline.Logic;
using Baseline.Logic.PythonTools;
using Baseline.Logic.Util;
using log4net;
using System;
using System.Threading.Tasks;

namespace Baseline.AddIn.Panels.GeneralDockpanes
{
    public class PaneInstallEnvironmentViewModel : DockPane, IRunFunction
    {
        #region Private Fields

        /// <summary>
        /// These three constants are both shown to the user through InstallAction and compared
        /// against it in RunAsync, so changing a value changes the label and the branch together.
        /// </summary>
        private const string _installAction = "Install";
        private const string _updateAction = "Update";
        private const string _activateAction = "Activate";
        /// <summary>
        /// Must match the registered dock pane id; Show looks the pane up by it and silently does
        /// nothing when no pane is found.
        /// </summary>
        private const string _dockPaneID = "Baseline_AddIn_Panels_GeneralDockpanes_PaneInstallEnvironment";
        private string _heading = "Installation";
        private string pythonEnvStatus = "-";
        private string arcgisVersionStatus = "-";
        private string installDescription = Strings.InstallDescription();
        /// <summary>
        /// Starts as Install, so RunAsync takes the install branch if it runs before the
        /// asynchronous check has finished.
        /// </summary>
        private string installAction = _installAction;

        #endregion Private Fields

        #region Internal Methods

        /// <summary>
        /// Show the DockPane.
        /// </summary>
        internal static void Show()
        {
            DockPane pane = FrameworkApplication.DockPaneManager.Find(_dockPaneID);
            if (pane == null)
                return;

            pane.Activate();
        }

        #endregion Internal Methods

        #region LifCycle

        public PaneInstallEnvironmentViewModel()
        {
            var arcgisProVersion = CheckProVersion();
            // The check starts without being awaited, so the constructor returns before the Python
            // status is known; the properties update later through change notification.
            _ = CheckPythonEnvrionment(arcgisProVersion!);
        }

        public Version? CheckProVersion()
        {
            // supported only chooses the message. The version is returned either way, so the
            // caller gets it even when it is outdated.
            var supported = SystemLogic.HasArcGISProVersion();
            var version = SystemLogic.GetArcGisProVersion();

            if (supported)
            {
                ArcGisVersionStatus = $"Compatible version: {SystemLogic.GetArcGisProVersion()}";
            }
            else
            {
                ArcGisVersionStatus = $"Outdated ArcGIS Pro version: {version}. Update your ArcGIS Pro to use Baseline";
            }

            return version;
        }

        public async Task CheckPythonEnvrionment(Version arcgisProVersion)
        {
            // Reset to Install first, so a stale Activate is not shown while the environment
            // lookup is awaited.
            InstallAction = _installAction;

            var version = await PythonEnvironment.GetVersion(LogLogic.Instance);

            // A null version means no environment was found; the action stays Install.
            if (version == null)
            {
                PythonEnvStatus = "Python environment (arcgispro-py3-baseline) could not be found, install the environment";
                InstallAction = _installAction;

                return;
            }

            // Only major and minor are compared. An environment at 3.1.2 with Pro 3.1.5 passes,
            // while 3.0 against 3.1 leads to Update. If arcgisProVersion is null, the first
            // comparison is int against null, which is true, so Update is chosen.
            if (version.Major != arcgisProVersion?.Major || version.Minor != arcgisProVersion.Minor)
            {
                PythonEnvStatus = "Python environment (arcgispro-py3-baseline) is outdated. Update the environment";
                InstallAction = _updateAction;

                return;
            }

            // Runs only once the version matches; a matching environment without the tools also
            // gets Update, not Install.
            if (!await PythonEnvironment.HasBaselineTools(LogLogic.Instance))
            {
                PythonEnvStatus = "Baseline tools were not found in the python envrionment (arcgispro-py3-baseline). Update the environment";
                InstallAction = _updateAction;

                return;
            }

            PythonEnvStatus = "Python envrionment (arcgispro-py3-baseline) is installed with Baseline Tools";
            InstallAction = _activateAction;
        }

        #endregion LifCycle

        #region Properties

        public string Heading
        {
            get { return _heading; }
            set
            {
                SetProperty(ref _heading, value, nameof(Heading));
            }
        }

        /// <summary>
        /// SetProperty raises change notification, so values assigned by the background check reach
        /// the bound view.
        /// </summary>
        public string PythonEnvStatus
        {
            get { return pythonEnvStatus; }
            set { SetProperty(ref pythonEnvStatus, value, nameof(PythonEnvStatus)); }
        }

        public string ArcGisVersionStatus
        {
            get { return arcgisVersionStatus; }
            set { SetProperty(ref arcgisVersionStatus, value, nameof(ArcGisVersionStatus)); }
        }

        public string InstallDescription
        {
            get { return installDescription; }
            set { SetProperty(ref installDescription, value, nameof(InstallDescription)); }
        }

        public string InstallAction
        {
            get { return installAction; }
            set { SetProperty(ref installAction, value, nameof(InstallAction)); }
        }

        #endregion Properties

        #region IRunFunction

        public Task<ILog> GetLogAsync()
        {
            // Returns the shared log instance as an already completed task.
            return Task.FromResult(LogLogic.Instance);
        }

        public async Task<bool> RunAsync(ILog log)
        {
            // Reads the field set by the last check; Update and Install both fall through to the
            // install branch.
            if (installAction == _activateAction)
            {
                if (await PythonEnvironment.Activate(log))
                {
                    return true;
                }
            }
            else
            {
                if (await PythonEnvironment.InstallEnvironment(log))
                {
                    // The refresh is started but not awaited, so RunAsync returns true while the
                    // status and action may still be changing.
                    CheckPythonEnvrionment(SystemLogic.GetArcGisProVersion()!);

                    return true;
                }
            }

            // Reached when activation or installation reports failure; the status is not
            // re-checked in that case.
            return false;
        }

        #endregion IRunFunction
    }
}
