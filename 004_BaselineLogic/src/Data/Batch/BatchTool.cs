namespace Baseline.Logic.Data.Batch;

/// <summary>One tool of a batch list and its parameters.</summary>
public class BatchTool
{
    public string Tool { get; set; } = string.Empty;

    public List<string> Parameters { get; set; } = new();

    /// <summary>Name of the tool's own log in metainfo\logs: the tool name without its toolbox path.</summary>
    public string GetLogName()
    {
        var name = Tool.Replace('/', '\\');
        return "Batch_" + name[(name.LastIndexOf('\\') + 1)..];
    }
}
