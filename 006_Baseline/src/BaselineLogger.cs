using System;
using log4net;
using log4net.Repository.Hierarchy;
using IAppender = log4net.Appender.IAppender;
using RollingFileAppender = log4net.Appender.RollingFileAppender;
using Level = log4net.Core.Level;
using System.Diagnostics;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>
    /// It provides seperate logging capabilities for Baseline.
    /// </summary>
    public class BaselineLogger
    {
        /// <summary>
        /// Each logger is a separate log4net logger named after the type plus a suffix, so the
        /// configuration can route function, batch and compare output to their own appenders.
        /// </summary>
        private ILog _functionLogger;
        private ILog _systemLogger;
        private ILog _batchLogger;
        private ILog _compareLogger;
        private ILog _contextLogger;
        // The context a function's log returns to when it finishes: the batch while a batch log is active.
        private ILog _outerLogger;
        private Settings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaselineLogger"/> class.
        /// </summary>
        /// <param name="type">the type of class which uses the logger.</param>
        /// <param name="settings">Current settings of Baseline</param>
        public BaselineLogger(Type type, Settings settings)
        {
            // The settings are kept by reference, so a change to LogFormat after construction
            // changes which appender the later Activate and Finish calls pick.
            _settings = settings;
            _systemLogger = LogManager.GetLogger(type);
            // The name is the type's full name with "_Functions" appended; the log4net
            // configuration must use exactly this logger name, or the messages go only to the
            // inherited appenders.
            _functionLogger = LogManager.GetLogger(type + "_Functions");
            _batchLogger = LogManager.GetLogger(type + "_Batch");
            _compareLogger = LogManager.GetLogger(type + "_Compare");
            _contextLogger = _systemLogger;
            _outerLogger = _systemLogger;
        }

        /// <summary>
        /// Activates the system logger
        /// </summary>
        public void ActivateSystemLogger()
        {
            // LogName is read from the log4net global context, so it must be set before this call;
            // if it is missing the cast gives null and the appender is given a null file.
            var logFileName =
                (string)
                log4net.GlobalContext.Properties["LogName"];
            // The appender is picked by LogFormat: Xml goes to the Xml appender, any other value
            // to the plain one.
            if (_settings.LogFormat == LogFormat.Xml)
            {
                ActivateAppender("XmlSystemLogFileAppender", logFileName);
            }
            else
            {
                ActivateAppender("SystemLogFileAppender", logFileName);
            }
        }

        /// <summary>
        /// Activates part of the function logger, which replaces the old file destination 
        /// with a file destination including the name of the function.
        /// </summary>
        /// <param name="functionName">the function to be used to create the file name.</param>
        /// <param name="path">the path the log file is stored in.</param>
        public string ActivateFunctionLogger(string functionName, string path)
        {
            // A null or empty function name is not checked, so an empty name gives a file called
            // ".log" or ".xml" in the path.
            if (String.IsNullOrEmpty(path))
            {
                throw new BaselineException(Baseline_Util.ErrorFunctionLogPathEmpty);
            }
            string fileName;
            if (_settings.LogFormat == LogFormat.Xml)
            {
                // For example, with function "Calc" and path "C:\Out" this gives
                // "C:\Out\Calc.xml".
                fileName = System.IO.Path.Combine(path, functionName + ".xml");
                ActivateAppender("XmlFunctionLogFileAppender", fileName);
            }
            else
            {
                fileName = System.IO.Path.Combine(path, functionName + ".log");
                ActivateAppender("FunctionLogFileAppender", fileName);
            }
            _contextLogger = _functionLogger;
            return fileName;
        }

        /// <summary>
        /// Activates part of the batch logger, which replaces the old file destination 
        /// with a batch file destination in the given path.
        /// </summary>
        /// <param name="path">the path the log file is stored in.</param>
        public string ActivateBatchLogger(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new BaselineException(Baseline_Util.ErrorBatchLogPathEmpty);
            }

            string fileName;
            if (_settings.LogFormat == LogFormat.Xml)
            {
                // The file name is fixed, so every batch in the same path writes to the same
                // FunctionBatch file.
                fileName = System.IO.Path.Combine(path, "FunctionBatch.xml");
                ActivateAppender("XmlBatchLogFileAppender", fileName);
            }
            else
            {
                fileName = System.IO.Path.Combine(path, "FunctionBatch.log");
                ActivateAppender("BatchLogFileAppender", fileName);
            }
            _contextLogger = _batchLogger;
            _outerLogger = _batchLogger;
            return fileName;
        }

        /// <summary>
        /// Activates part of the compare logger, which replaces the old file destination 
        /// with a file destination including the name of the function.
        /// </summary>
        /// <param name="functionName">the function to be used to create the file name.</param>
        /// <param name="path">the path the log file is stored in.</param>
        public string ActivateCompareLogger(string functionName, string path)
        {
            // This uses the same error text as the function logger when the path is empty.
            if (String.IsNullOrEmpty(path))
            {
                throw new BaselineException(Baseline_Util.ErrorFunctionLogPathEmpty);
            }
            string fileName;
            if (_settings.LogFormat == LogFormat.Xml)
            {
                fileName = System.IO.Path.Combine(path, functionName + ".xml");
                ActivateAppender("XmlCompareLogFileAppender", fileName);
            }
            else
            {
                fileName = System.IO.Path.Combine(path, functionName + ".log");
                ActivateAppender("CompareLogFileAppender", fileName);
            }
            return fileName;
        }

        /// <summary>
        /// This only redirects an appender that already exists in the configuration; if no
        /// RollingFileAppender has this name, nothing happens and no error is raised.
        /// </summary>
        private void ActivateAppender(string appenderName, string logfile)
        {
            // GetRepository returns the default repository; if it is not a Hierarchy the call does
            // nothing.
            var hier = LogManager.GetRepository() as Hierarchy;
            if (hier != null)
            {
                IAppender[] appenders = hier.GetAppenders();
                foreach (IAppender appender in appenders)
                {
                    if (appender != null)
                    {
                        var fileAppender = appender as RollingFileAppender;
                        if (fileAppender != null)
                        {
                            if (fileAppender.Name == appenderName)
                            {
                                // Setting File alone has no effect; ActivateOptions must follow so
                                // that log4net closes the old file and opens the new one.
                                fileAppender.File = logfile;
                                fileAppender.Threshold = Level.All;
                                fileAppender.ActivateOptions();
                                // Only the first appender with a matching name is changed.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finish function logger and close the file.
        /// </summary>
        public void FinishFunctionLogger()
        {
            // FinishFunctionLogger should run with the same LogFormat that was used on activation,
            // or it closes the other appender and leaves this file open.
            if (_settings.LogFormat == LogFormat.Xml)
            {
                CloseAppender("XmlFunctionLogFileAppender");
            }
            else
            {
                CloseAppender("FunctionLogFileAppender");
            }
            _contextLogger = _outerLogger;
        }

        /// <summary>
        /// Finish batch logger and close the file.
        /// </summary>
        public void FinishBatchLogger()
        {
            if (_settings.LogFormat == LogFormat.Xml)
            {
                CloseAppender("XmlBatchLogFileAppender");
            }
            else
            {
                CloseAppender("BatchLogFileAppender");
            }
            _contextLogger = _systemLogger;
            _outerLogger = _systemLogger;
        }

        /// <summary>
        /// Writes the footer and closes the appender's file, but leaves the appender open: it writes
        /// nothing until the next Activate call gives it a file again.
        /// </summary>
        private void CloseAppender(string appenderName)
        {
            var hier = LogManager.GetRepository() as Hierarchy;
            if (hier != null)
            {
                IAppender[] appenders = hier.GetAppenders();
                foreach (IAppender appender in appenders)
                {
                    if (appender != null)
                    {
                        var fileAppender = appender as RollingFileAppender;
                        if (fileAppender != null)
                        {
                            if (fileAppender.Name == appenderName)
                            {
                                // Close() would close the appender for good; a null writer closes only its file,
                                // and the threshold keeps it from reopening it for a later line.
                                fileAppender.Threshold = Level.Off;
                                fileAppender.Writer = null;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the logger is enable for the specified logtype.
        /// </summary>
        /// <param name="logType">Type of the log.</param>
        /// <returns>
        ///   <c>true</c> if [is debug enabled] [the specified log type]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDebugEnabled(EnumLogType logType)
        {
            return GetLogger(logType).IsDebugEnabled;
        }

        /// <summary>
        /// Logs the message.
        /// </summary>
        /// <param name="logType">Type of the log.</param>
        /// <param name="message">The message.</param>
        public void Info(EnumLogType logType, string message)
        {
            GetLogger(logType).Info(message);
        }

        /// <summary>
        /// Logs the debug message.
        /// </summary>
        /// <param name="logType">Type of the log.</param>
        /// <param name="message">The message.</param>
        public void Debug(EnumLogType logType, string message)
        {
            GetLogger(logType).Debug(message);
        }

        /// <summary>
        /// Logs the message as a warning.
        /// </summary>
        /// <param name="logType">Type of the log.</param>
        /// <param name="message">The message.</param>
        public void Warn(EnumLogType logType, string message)
        {
            GetLogger(logType).Warn(message);
        }

        /// <summary>
        /// Logs the message as a error.
        /// </summary>
        /// <param name="logType">Type of the log.</param>
        /// <param name="message">The message.</param>
        public void Error(EnumLogType logType, string message)
        {
            GetLogger(logType).Error(message);
        }

        /// <summary>
        /// A logType outside the four handled values goes to the logger of the current context: the
        /// function logger from ActivateFunctionLogger to FinishFunctionLogger, the batch logger from
        /// ActivateBatchLogger to FinishBatchLogger, else the system logger.
        /// </summary>
        private ILog GetLogger(EnumLogType logType)
        {
            ILog logger = _contextLogger;
            if (logType == EnumLogType.Function)
            {
                logger = _functionLogger;
            }
            else if (logType == EnumLogType.System)
            {
                logger = _systemLogger;
            }
            else if (logType == EnumLogType.Batch)
            {
                logger = _batchLogger;
            }
            else if (logType == EnumLogType.Compare)
            {
                logger = _compareLogger;
            }
            return logger;
        }
    }
}
