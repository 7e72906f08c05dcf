/*
 * Creating this exception also writes its message as an error to the given log.
 */
using log4net;

namespace Baseline.Logic.Exceptions;

public class BaselineFunctionException : BaselineException
{
    public BaselineFunctionException(ILog log, string message) : base(message)
    {
        log.Error(message);
    }
}
