using System.Collections.Generic;

namespace Baseline.Logic.Data;

/// <summary>
/// A value type; Output and Errors may be null when the constructor received null.
/// </summary>
public struct CommandOutput
{
    /// <summary>
    /// Exit code of the command such as ogr2ogr.
    /// </summary>
    public int Code { get; }
    public List<string> Output { get; }
    public List<string> Errors { get; }

    public CommandOutput(int code, List<string> output, List<string> errors)
    {
        Code = code;
        Output = output;
        Errors = errors;
    }
}
