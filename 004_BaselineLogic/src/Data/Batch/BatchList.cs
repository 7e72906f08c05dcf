namespace Baseline.Logic.Data.Batch;

/// <summary>Contents of metainfo\lists\batch_list.json: the tools to run on a variant, in order.</summary>
public class BatchList
{
    public List<BatchTool> Batch { get; set; } = new();

    public bool SkipProtocol { get; set; }

    /// <summary>Adds the tool, or replaces the parameters of the tool already in the list.</summary>
    public void SetTool(string tool, List<string> parameters)
    {
        var existing = Batch.Find(x => x.Tool == tool);
        if (existing != null)
        {
            existing.Parameters = parameters;
            return;
        }

        Batch.Add(new BatchTool { Tool = tool, Parameters = parameters });
    }

    /// <summary>
    /// Writes parameters that lie in the variant folder relative to it, as "*" followed by the
    /// rest of the path, so that the list holds for a copy of the variant too.
    /// </summary>
    public void SetRelative(string variantPath)
    {
        var root = variantPath.TrimEnd('\\', '/');
        foreach (var tool in Batch)
        {
            if (tool.Parameters == null)
                continue;
            for (int i = 0; i < tool.Parameters.Count; i++)
            {
                var parameter = tool.Parameters[i];
                if (parameter != null && parameter.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                    (parameter.Length == root.Length || parameter[root.Length] == '\\' || parameter[root.Length] == '/'))
                {
                    tool.Parameters[i] = "*" + parameter[root.Length..];
                }
            }
        }
    }
}
