/*
 * Manages the conda environment "arcgispro-py3-baseline" in which the Baseline Python tools run.
 * It clones ArcGIS Pro's arcgispro-py3 environment, installs the newest baseline_tools wheel found
 * in the installation folder and switches Pro to the clone with proswap. Each step runs a shell
 * command through CommandHelper.RunCommand and is judged by its exit code, with zero meaning
 * success. InstallEnvironment sets the order: clone only when the environment's arcgispro version
 * is missing or differs in major or minor from the installed Pro, then install the wheel, then
 * activate.
 */
using Baseline.Logic.Constants.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Baseline.Logic.Constants.Python;
using Baseline.Logic.Helpers;
using Baseline.Logic.Util;
using log4net;

namespace Baseline.Logic.PythonTools
{
    public static class PythonEnvironment
    {
        private static string EnvName => "arcgispro-py3-baseline";
        // Pro's install folder is read from the registry, which only Windows has; elsewhere the programs are
        // found on the PATH.
        private static string? ScriptsPath => OperatingSystem.IsWindows() ? SystemLogic.GetArcGISPythonPath() : null;
        /// <summary>
        /// Path.Join skips a null ScriptsPath, leaving just "conda.exe".
        /// </summary>
        private static string Conda => System.IO.Path.Join(ScriptsPath, "conda.exe");
        private static string Python => ScriptsPath ?? "";
        private const string CMD = "cmd.exe";

        /// <summary>
        /// Attempts to find a build baseline wheel.
        /// </summary>
        /// <returns>The first built wheel.</returns>
        public static string? FindWheelPath(ILog? log = null)
        {
            // Returns null when the installation folder is missing or holds no file matching the
            // wheel pattern.
            var dir = LocalSettings.Instance.InstallationPath;
            if (!System.IO.Directory.Exists(dir)) return null;

            var files = System.IO.Directory.GetFiles(dir, "baseline_tools-*-py3-none-any.whl").ToList();   
            // Longest name first, so "1.10" ranks above "1.9". Names of equal length keep no
            // defined order.
            files.Sort((a,b) => b.Length.CompareTo(a.Length));  // sort from longest to shortest.  This will be the more recent file.
            if (files.Count > 0) {
                return files[0];
            }
            return null;
        }

        public static async Task<bool> Activate(ILog? log = null)
        {
            // Both commands run in one cmd.exe session joined by &&, so proswap runs only if
            // activating arcgispro-py3 succeeded. This call logs to LogLogic.Instance, not to log.
            var result = await CommandHelper.RunCommand(CMD, "/C activate arcgispro-py3 && proswap " + EnvName, Python, LogLogic.Instance);
            if (result.Code == 0)
            {
                log?.Info("Activated python environment: arcgispro-py3");
                return true;
            }
            log?.Info("Failed to activate python environment: arcgispro-py3");
            return false;
        }

        public static async Task<bool> HasEnvironment(ILog? log = null)
        {
            // Succeeds when activating the base arcgispro-py3 environment returns exit code 0.
            var result = await CommandHelper.RunCommand(CMD, "/C activate arcgispro-py3", Python, LogLogic.Instance);
            return result.Code == 0;
        }

        /// <summary>
        /// Gets the ArcGIS Pro version installed in the environment.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns>The version, or null when it could not be determined.</returns>
        public static async Task<Version?> GetVersion(ILog? log = null)
        {
            var result = await CommandHelper.RunCommand(CMD, $"/C activate {EnvName} && conda list arcgispro", Python, log);
            
            if (result.Code != 0)
            {
                return null;
            }

            // Find theline with ArcGIS Pro
            var version = result.Output.Find(line => line.StartsWith("arcgispro"));
            if (version == null)
            {
                return null;
            }

            // Example: the line "arcgispro  3.1.0  py39_0  esri" becomes "3.1.0  py39_0  esri"
            // once the name is removed and leading spaces are trimmed. The text before the first
            // space, "3.1.0", is then parsed as the version.
            var t = version.Replace("arcgispro", "").TrimStart();
            var t2 = t.Substring(0, t.IndexOf(" "));

            try
            {
                // Version throws on text such as "3.1a", and that case is logged and returns null.
                return new Version(t2);
            }
            catch (Exception e)
            {
                log?.Error("Failed to find version of envrionment, could not convert " + t2, e);
                return null;
            }
        }

        public static async Task<bool> HasBaselineTools(ILog? log = null)
        {
            var result = await CommandHelper.RunCommand(CMD, $"/C activate {EnvName} && conda list baseline", Python, log);
            // True only if the command succeeds and some listed package line starts with
            // "baseline".
            return result.Code == 0 && result.Output.Find(line => line.StartsWith("baseline")) != null;
        }

        public static async Task<bool> IsUpdated(ILog? log = null)
        {
            var v1 = await GetVersion(log);
            if (v1 == null)
            {
                return false;
            }

            var v2 = SystemLogic.GetArcGisProVersion();
            // Only major and minor are compared, so an environment at 3.1.2 counts as current for
            // Pro 3.1.0. A null Pro version makes the comparison false.
            return v1.Major == v2?.Major && v1.Minor == v2.Minor;
        }

        public static async Task<bool> CloneEnvironment(ILog? log = null, bool force = true)
        {
            var forceValue = force ? " --force" : "";
            // With force on, the command is "create -n arcgispro-py3-baseline --clone
            // arcgispro-py3 --yes --force".
            var result = await CommandHelper.RunCommand(Conda, $"create -n {EnvName} --clone {"arcgispro-py3"} --yes" + forceValue, "", log);
            if (result.Code != 0)
            {
                log?.Error("Failed to clone the arcgispro-py3 environment");
                return false;
            }
            log?.Info("Cloned the arcgispro-py3 environment");
            return true;
        }

        public static async Task<bool> InstallWheel(ILog? log = null) {
            var wheel = FindWheelPath();
            if (wheel == null || !System.IO.File.Exists(wheel)) {
                log?.Error("Could not install Baseline wheel; file does not exists at " + wheel);
                return false;
            }

            // Quoting the wheel path keeps a path with spaces as one pip argument.
            var result = await CommandHelper.RunCommand(CMD, $"/C activate {EnvName} && pip install \"{wheel}\"", Python, log);
            if (result.Code != 0)
            {
                log?.Error($"Failed to install wheel to {EnvName} from {wheel}");
                return false;
            }
            log?.Info($"Installed baseline wheel to {EnvName} from {wheel}");
            return true;
        }

        public static async Task<bool> InstallEnvironment(ILog? log = null)
        {
            // && short-circuits, so when the environment already matches Pro no clone is made and
            // only the wheel is reinstalled.
            if (!await IsUpdated(log) && !await CloneEnvironment(log))
            {   
                log?.Error("Failed to install the environment (could not clone base envrionment)");
                return false;
            }

            if (!await InstallWheel(log))
            {
                log?.Error("Failed to install the environment (could not install baseline wheel)");
                return false;
            }

            log?.Info("Python environment is up to date");
            // The activation result is not checked; the method reports success once the wheel is
            // installed.
            await Activate(null);
            return true;
        }
    }
}
