/*
 * Extends log4net loggers. Run starts are logged through LogLogic, and the log file is found from
 * the first file appender and can be recorded as the last log. User messages are logged and then
 * published as MessageEventArgs on the shared event aggregator, with errors and warnings carrying
 * the log file path.
 */
using log4net;
using System.Collections.Generic;
using System.Linq;
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.EventAggregator;
using Baseline.EventAggregator.Events;
using Baseline.Logic.Util;

namespace Baseline.Logic.Extensions;

public static class LoggerExtensions
{
    public static void Start(this ILog logger, string name, params object[] parameters)
    {
        // Both Start overloads forward to LogLogic.LogStart; this one turns the params array into
        // a list first.
        LogLogic.LogStart(logger, name, parameters.ToList());
    }

    public static void Start(this ILog logger, string name, IEnumerable<string> parameters)
    {
        LogLogic.LogStart(logger, name, parameters);
    }

    /// <summary>
    /// Takes the first FileAppender in the logger's repository, and yields null when there is no
    /// repository, no appenders or no file appender.
    /// </summary>
    public static string GetPath(this ILog logger)
        => logger.Logger.Repository?.GetAppenders()?.OfType<log4net.Appender.FileAppender>().FirstOrDefault()?.File ??
            default(string);

    public static string GetName(this ILog logger)
        => logger.Logger.Repository?.GetAppenders()?.OfType<log4net.Appender.FileAppender>().FirstOrDefault()?.Name ??
            default(string);

    /// <summary>
    /// When no file appender is found, the path from LocalSettings is stored instead.
    /// </summary>
    public static void SetLast(this ILog logger)
        => ProjectItems.LastLog = logger.GetPath() ?? LocalSettings.LogFilePath;

    /// <summary>
    /// Shows a short message for the user.
    /// </summary>
    /// <param name="logger">Which logger it should use (error/warning is logged).</param>
    /// <param name="message">Message</param>
    /// <param name="type"><see cref="MessageType"/></param>
    public static void Message(this ILog logger, string message, MessageType type = MessageType.Info)
    {
        var ea = new MessageEventArgs(message, type);

        switch (type)
        {
            // Errors and warnings attach the log file path so the published message can point to
            // it; info messages do not.
            case MessageType.Error:
                logger.Error(message);
                ea.LogPath = logger.GetPath();
                break;
            case MessageType.Warning:
                logger.Warn(message);
                ea.LogPath = logger.GetPath();
                break;
            default:
                logger.Info(message);
                break;
        }

        // Publishing happens after logging, for every message type.
        EventAggregator.EventAggregator.Instance.PublishEvent(ea);
    }

    /// <summary>
    /// Clears the messages displayed to the user.
    /// </summary>
    /// <param name="logger"></param>
    public static void ClearMessages(this ILog logger)
    {
        // Publishes args built with true, the form used here to clear the displayed messages.
        var ea = new MessageEventArgs(true);
        Baseline.EventAggregator.EventAggregator.Instance.PublishEvent(ea);
    }

}
