using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using log4net;
using log4net.Config;
using log4net.Layout;
using Baseline.Logic;
using Baseline.Logic.Properties;
using Baseline.Logic.Util;

namespace Baseline.Logic
{
    /// <summary>
    /// This class contains the logger for log4net. The advantage of being a singleton in this case is: to be iteratively be able to replace the logger implementation
    /// without having to replace all references.
    /// </summary>
    public static class LogLogic
    {
        #region Private fields

        /// <summary>
        /// Saves current log4net logger
        /// </summary>
        private static ILog CurrentLogger { get; set; }

        #endregion

        /// <summary>
        /// Wraps requests to log4net using this singleton class
        /// </summary>
        public static ILog Instance
        {
            get
            {
                // Lazy setup on first use; not guarded against two threads starting it at once.
                if (CurrentLogger == null)
                {
                    var log4netContents = Resources.log4net;

                    // Load configuration
                    var xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(log4netContents);
                    var xmlElement = xmlDoc.DocumentElement;
                    if (xmlElement != null)
                    {
                        // The property is set before configuring so the XML can use it for the log
                        // file name.
                        GlobalContext.Properties["LogFileName"] = LocalSettings.LogFilePath;
                        XmlConfigurator.Configure(xmlElement);
                    }
                    else
                    {
                        BasicConfigurator.Configure();
                    }

                    // Get logger and write some entries
                    CurrentLogger = LogManager.GetLogger("Baseline");
                    CurrentLogger.Info("=================================================================");
                    CurrentLogger.Info(LocalSettings.Instance.Version + " - Time: " + DateTime.Now.ToShortTimeString());
                    CurrentLogger.Info("=================================================================");
                    CurrentLogger.Info("Installation Path:   " + LocalSettings.Instance.InstallationPath);
                    CurrentLogger.Info("User data path:   " + LocalSettings.UserDataPath);
                }

                return CurrentLogger;
            }
        }

        public static ILog Create(string path, string name, bool append = true)
        {
            // The log name is also the repository name, so each name writes to one file, here
            // path\name.log.
            return LogFactory.Create(name, "Baseline", Path.Join(path, name + ".log"), "ALL", append);
        }

        public static ILog CreateInVariant(
            string variantPath,
            string name
        )
        {
            // Falls back to the global log when there is no variant.
            if (string.IsNullOrEmpty(variantPath))
            {
                Instance.Error("The variant path does not exist, using global log file");
                return Instance;
            }

            // Null when Logs is not in the template; Directory.Exists then gives false, and the
            // global log is used.
            string logPath = VariantDataHelper.GetLogPath(variantPath);
            if (Directory.Exists(logPath))
            {
                return LogFactory.Create(name, "Baseline", Path.Join(logPath, name + ".log"), "ALL", true);
            }
            Instance.Error("Log path " + logPath + " does not exists, using global log file");
            return Instance;
        }

        #region Log utilities

        /// <summary>
        /// Open most recent log file if it's set, else the current log file (Logger output .log file)
        /// </summary>
        public static void OpenLastLog()
        {
            // most recent log that was written
            string logFile = string.IsNullOrEmpty(ProjectItems.LastLog)
                ? LocalSettings.LogFilePath
                : ProjectItems.LastLog;

            // start log if it exists
            if (File.Exists(logFile))
            {
                // UseShellExecute is needed in .NET 6 to open a file with its associated program.
                var log = new ProcessStartInfo(logFile) { UseShellExecute = true };
                Process.Start(log);
            }
        }

        #endregion

        /// <summary>
        /// Start a new log (or rotate a log if we want to) and log some general metadata
        /// </summary>
        /// <param name="logger">Logger to write to</param>
        /// <param name="name">Name of the function or action for which we are starting a new log</param>
        /// <param name="parameters">Parameter values used in this run</param>
        public static void LogStart(
            ILog logger,
            string name,
            IEnumerable<object> parameters)
        {
            logger.Info("=================================================================");
            logger.Info($"Version - Baseline: {SystemLogic.GetVersionInfo()} - ArcGIS Pro: {SystemLogic.GetArcGisProVersion()}");
            logger.Info("Baseline - Function: " + name + " - Time: " + DateTime.Now.ToShortTimeString());
            // Parameters are joined with their ToString values; null entries give empty text.
            logger.Info("Input parameters: " + string.Join(", ", parameters));
            logger.Info("=================================================================");
        }
    }
}
