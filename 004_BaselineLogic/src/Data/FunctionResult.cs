namespace Baseline.Logic.Data;

/// <summary>
/// The results of a function.
/// </summary>
public class FunctionResult
{
    /// <summary>
    /// Was the function succsesfull.
    /// </summary>
    public bool Succesful { get; set; }

    /// <summary>
    /// Optional message.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Optional data.
    /// </summary>
    public object Data { get; set; }

    /// <summary>
    /// Only success is required; message and data default to null.
    /// </summary>
    public FunctionResult(bool succesful, string message = null, object data = null)
    {
        Succesful = succesful;
        Message = message;
        Data = data;
    }


}
