using ArcGIS.Desktop.Core.Geoprocessing;

namespace Baseline.Logic.Data;

/// <summary>
/// Result of a geoprocessing tool run. A run that did not produce a result (it threw) counts as
/// failed.
/// </summary>
public class PythonProcessResult
{
    private readonly List<IGPMessage>? _messages;

    public PythonProcessResult(IGPResult? result, List<IGPMessage>? messages = null)
    {
        Result = result;
        _messages = messages;
    }

    public IGPResult? Result { get; }

    public bool IsFailed => Result == null || Result.IsFailed;

    public bool IsSuccess => !IsFailed;

    /// <summary>The messages gathered while the tool ran, else those of its result.</summary>
    public IEnumerable<IGPMessage> Messages => _messages ?? Result?.Messages ?? Enumerable.Empty<IGPMessage>();
}
