using Baseline.Logic.Enums;

namespace Baseline.Logic.Data;

/// <summary>
/// Outcome of a validation. Success holds for Success and Warning results (a warning is reported
/// and the work goes on); Message says why.
/// </summary>
public class ValidationResult
{
    public static ValidationResult Passed => new(ValidationResultType.Success, string.Empty);

    /// <summary>Nothing was checked; counts as passed.</summary>
    public static ValidationResult Skip => new(ValidationResultType.Success, "Skipped");

    public ValidationResultType Result { get; }

    public string Message { get; }

    /// <summary>Whether the result should be shown to the user as well as logged.</summary>
    public bool Show { get; }

    public bool Success => Result != ValidationResultType.Error;

    public ValidationResult(ValidationResultType result, string message, bool show = true)
    {
        Result = result;
        Message = message;
        Show = show;
    }

    public ValidationResult(bool success, string message, bool show = true)
        : this(success ? ValidationResultType.Success : ValidationResultType.Error, message, show)
    {
    }
}
