// Stand-in for ArcGIS.Desktop.Framework (ArcGIS Pro SDK): application states and the queued task,
// which here runs on the thread pool.
namespace ArcGIS.Desktop.Framework
{
    public class ApplicationState
    {
        private readonly HashSet<string> _active = new();
        public void Activate(string id) { lock (_active) _active.Add(id); }
        public void Deactivate(string id) { lock (_active) _active.Remove(id); }
        public bool Contains(string id) { lock (_active) return _active.Contains(id); }
    }

    public static partial class FrameworkApplication
    {
        public static ApplicationState State { get; } = new();
    }
}

namespace ArcGIS.Desktop.Framework.Threading.Tasks
{
    public static class QueuedTask
    {
        /// <summary>
        /// Thread-pool tasks may overlap here, whereas ArcGIS Pro runs queued tasks one at a time
        /// on one worker thread.
        /// </summary>
        public static Task Run(Action action, TaskCreationOptions creationOptions = TaskCreationOptions.None) =>
            Task.Factory.StartNew(action, CancellationToken.None, creationOptions, TaskScheduler.Default);

        public static Task<T> Run<T>(Func<T> function, TaskCreationOptions creationOptions = TaskCreationOptions.None) =>
            Task.Factory.StartNew(function, CancellationToken.None, creationOptions, TaskScheduler.Default);

        public static Task Run(Func<Task> function, TaskCreationOptions creationOptions = TaskCreationOptions.None) =>
            Task.Factory.StartNew(function, CancellationToken.None, creationOptions, TaskScheduler.Default).Unwrap();

        public static Task<T> Run<T>(Func<Task<T>> function, TaskCreationOptions creationOptions = TaskCreationOptions.None) =>
            Task.Factory.StartNew(function, CancellationToken.None, creationOptions, TaskScheduler.Default).Unwrap();

        /// <summary>
        /// True on any pool thread here, not just that worker.
        /// </summary>
        public static bool OnWorker => Thread.CurrentThread.IsThreadPoolThread;
    }
}

namespace ArcGIS.Desktop.Framework.Dialogs
{
    /// <summary>No window here: the message goes to standard error.</summary>
    public static class MessageBox
    {
        public static void Show(string text, string caption = "") => Console.Error.WriteLine($"{caption}: {text}");
    }
}
