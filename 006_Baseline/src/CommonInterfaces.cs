 
/*
 * Declares shared types: an interface for objects that keep a reference to their TreeNode<T>, the
 * log category enum, and the log output format.
 */
namespace Baseline
{
    public interface ITreeNodeAware<T>
    {
        TreeNode<T> Node { get; set; }
    }

    public enum EnumLogType
    {
        System = 1,
        Function = 2,
        Batch = 3,
        /// <summary>
        /// Members after Compare take implicit values counting on from 5 (File 5, ArcGis 6), so
        /// inserting one shifts all later values.
        /// </summary>
        Compare = 4,
        // The callers' own names: these write to the log of the current context (see BaselineLogger.GetLogger).
        File, ArcGis, Log, Both, Debug, Output, Processing, Basic, ArcToolbox, DebugDetail, Functional, External, Detail, UserActionsDebugging, LogFile, Geoprocessing, General, ErrorMessage, NonArcGIS, Normal, User, TypeINF, Logfile, PythonTbx, Module, Core, BaseLine, LogPanelAndLogfile, SubSection, CheckScript, ErrorAndLogfile, Validation, NoDateTime, Gui, GUI, Screen, Production, Notify, Minimal, MessagePanel, Error, ArcMap, Application, Notification, Io, ConsoleWindow, ArcObjectsUserInterface, FileOnly, Console
    }
    
    public enum LogFormat
    {
        PlainText,
        Xml
    }
}
