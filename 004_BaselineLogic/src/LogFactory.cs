/*
 * Builds log4net loggers that write to a given file, each in its own named repository. Create
 * reuses or makes that repository, points its root at one file appender from CreateFileAppender,
 * then fetches the logger and sets its level by name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository;
using log4net.Repository.Hierarchy;

namespace Baseline.Logic
{
    public static class LogFactory
    {
        public static ILog Create(
            string repositoryName, 
            string name, 
            string path, 
            string level = "ALL",
            bool append = true)
        {
            ILoggerRepository repository = LogManager
                .GetAllRepositories()
                .FirstOrDefault(item => item.Name == repositoryName);

            // The lookup comes first because log4net refuses to create a second repository with a
            // name already in use.
            if (repository == null)
            {
                repository = LogManager.CreateRepository(repositoryName);
            }

            Hierarchy hierarchy = (Hierarchy) repository;
            hierarchy.Root.Additivity = false;
            // Clearing the root appenders means a repeated call with the same repository name
            // sends all its loggers to the new file instead of adding another output.
            hierarchy.Root.RemoveAllAppenders();
            hierarchy.Root.AddAppender(CreateFileAppender(name, path, append));

            BasicConfigurator.Configure(repository);
            var result = LogManager.GetLogger(repositoryName, name);
            
            if (result != null)
            {
                var log = (Logger) result.Logger;
                // The level string is resolved through the hierarchy's LevelMap, so "ALL" or
                // "DEBUG" select those levels.
                log.Level = log.Hierarchy.LevelMap[level];

                return result;
            }

            return LogLogic.Instance;
        }

        /// <summary>
        /// Create a file appender
        /// </summary>
        /// <param name="name">Name of the appender</param>
        /// <param name="fileName">Name of the log file (including full path)</param>
        /// <param name="append">append or create a new file?</param>
        /// <returns></returns>
        public static IAppender CreateFileAppender(string name, string fileName, bool append)
        {
            var result = new FileAppender
            {
                Name = name,
                File = fileName,
                AppendToFile = append,
            };

            var layout = new PatternLayout
            {
                ConversionPattern = "%d [%t] %-5p %c [%logger] - %m%n"
            };
            // log4net applies the set properties only on ActivateOptions, for the layout here and
            // for the appender below.
            layout.ActivateOptions();

            result.Layout = layout;
            result.ActivateOptions();

            return result;
        }

        public static List<string> AvailableAppenders { get; set; } = new List<string>();
    }
}
