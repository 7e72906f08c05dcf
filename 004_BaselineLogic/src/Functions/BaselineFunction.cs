/*
 * Base for user-facing operations. Run calls the subclass's StartLog, Validate and Execute in that
 * order, and turns an exception from either stage into a failed FunctionResult carrying the
 * exception message. Execute is reached only when validation succeeds. CheckValidation lets
 * subclasses chain validation steps, stopping on failure and logging warnings.
 */
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Extensions;
using log4net;

namespace Baseline.Logic.Functions;
public abstract class BaselineFunction
{
    protected ILog? Log { get; set; }
    protected string Name { get; set; }

    protected BaselineFunction(ILog log, string name)
    {
        Log = log;
        Name = name;
    }

    public async Task<FunctionResult> Run()
    {
        Log.SetLast();

        StartLog();

        Log.Message("Validating input parameters");

        try
        {
            // Try running a validation
            var validation = await Validate();
            if (!validation.Success)
            {
                Log.Message(validation.Message, MessageType.Error);
                // The validation message is already logged on the line above, so the returned
                // result carries no message.
                return new FunctionResult(false);
            }
        }
        catch (Exception ex)
        {
            return new FunctionResult(false, $"An unexpected error occurred during validation: {ex.Message}");
        }

        Log.Message($"Validation succeeded, running {Name}");
        try
        {
            // Execute our functionality
            var result = await Execute();

            // A result is logged only when it has a message, as success or error depending on its
            // flag.
            if (result.Message != null)
                Log.Message(result.Message, result.Succesful ? MessageType.Success : MessageType.Error);

            return result;
        }
        catch (Exception ex)
        {
            return new FunctionResult(false, $"An unexpected error occurred during execution: {ex.Message}");
        }
    }

    protected abstract void StartLog();
    protected abstract Task<ValidationResult> Validate();
    protected abstract Task<FunctionResult> Execute();

    /// <summary>
    /// Returns true when the caller should stop and return this result, which happens only on
    /// failure. A successful result of type Warning logs its message and returns false, so
    /// validation continues.
    /// </summary>
    public bool CheckValidation(ValidationResult result)
    {
        if (!result.Success)
            return true;

        if (result.Result == ValidationResultType.Warning)
            Log.Message(result.Message, MessageType.Warning);

        return false;
    }
}
