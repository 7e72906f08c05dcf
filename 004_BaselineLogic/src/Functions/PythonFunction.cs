/*
 * Runs a geoprocessing tool by its id with string parameters through PythonManager, inside
 * BaselineFunction's flow. Validation only checks the environment.
 */
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Logic.Data;
using Baseline.Logic.Logic;
using log4net;
using Baseline.Logic.Extensions;

namespace Baseline.Logic.Functions;
public class PythonFunction: BaselineFunction
{
    private  string ToolId { get; set; }
    private  IReadOnlyCollection<string> Parameters { get; set; }

    public PythonFunction(ILog log, string name, string toolId, IReadOnlyCollection<string> parameters) : base(log, name)
    {
        ToolId = toolId;
        Parameters = parameters;
    }

    protected override void StartLog()
    {
        // Parameters are logged as one comma-separated string, so "a" and "b" become "a, b".
        Log.Start(Name, ToolId, string.Join(", ", Parameters));
    }

    protected override Task<ValidationResult> Validate()
    {
        var result = ValidationLogic.ValidateEnvironment();

        if (!result.Success)
            return Task.FromResult(result);

        return Task.FromResult(ValidationResult.Passed);
    }

    protected override async Task<FunctionResult> Execute()
    {
        Log.Message($"Executing {Name}");
        var result = await PythonManager.PythonManager.RunAsync(Log, ToolId, Parameters);

        // On failure the tool's messages are shown in an error message box. The raw geoprocessing
        // result is attached to the FunctionResult on failure as well as on success.
        if (result.IsFailed)
        {
            Geoprocessing.ShowMessageBox(result.Messages, "Failed to execute tool", GPMessageBoxStyle.Error);
            return new FunctionResult(false, $"Failed to execute {Name}, check the input parameters and data", result);
        }
        return new FunctionResult(true, $"Succesfully executed {Name}", result);
    }
}
