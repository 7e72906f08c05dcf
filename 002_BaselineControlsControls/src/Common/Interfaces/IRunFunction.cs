using log4net;
using System.Threading.Tasks;

namespace Baseline.Controls.Common.Interfaces
{
    /// <summary>
    /// What BaselineRunFunction runs: first the log for the run, then the run itself.
    /// </summary>
    public interface IRunFunction
    {
        Task<ILog> GetLogAsync();

        Task<bool> RunAsync(ILog log);
    }
}
