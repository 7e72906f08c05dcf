// Stand-in for ArcGIS.Desktop.Editing (ArcGIS Pro SDK): an edit operation runs its queued callbacks
// and deletes when executed; a callback that aborts fails the operation.
using ArcGIS.Core.Data;

namespace ArcGIS.Desktop.Editing
{
    public interface IEditContext
    {
        void Invalidate(Row row);
        void Abort(string message);
    }

    public class EditOperation : IEditContext
    {
        private readonly List<Action> _actions = new();
        private bool _aborted;

        public string Name { get; set; } = "";
        public string ProgressMessage { get; set; } = "";
        public string ErrorMessage { get; private set; } = "";
        public bool IsEmpty => _actions.Count == 0;

        public void Callback(Action<IEditContext> action, params Dataset[] datasets) => _actions.Add(() => action(this));
        public void Callback(Action<IEditContext> action, IEnumerable<Dataset> datasets) => _actions.Add(() => action(this));
        public void Delete(Row row) => _actions.Add(row.Delete);
        /// <summary>
        /// Does nothing here, unlike ArcGIS Pro, where it marks the row to be redrawn.
        /// </summary>
        public void Invalidate(Row row) { }
        public void Abort(string message) { _aborted = true; ErrorMessage = message; }

        /// <summary>
        /// Runs on any thread in this stub, whereas ArcGIS Pro throws when Execute is called off
        /// the queued-task thread.
        /// </summary>
        public bool Execute()
        {
            try
            {
                _aborted = false;
                foreach (var action in _actions)
                {
                    action();
                    if (_aborted) return false;
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return false;
            }
        }

        public Task<bool> ExecuteAsync() => Task.FromResult(Execute());

        /// <summary>The store keeps no undo history.</summary>
        public Task<bool> UndoAsync() => Task.FromResult(false);
    }
}
