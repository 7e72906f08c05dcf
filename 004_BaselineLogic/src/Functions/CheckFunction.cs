/*
 * Checks a variant or measure directory with a protocol check, a content check, or both, always
 * logging to the shared LogLogic instance. Validation only confirms that a path is given and that
 * the directory is valid, with no variant type required. Execution runs the protocol check first
 * and then reads the last protocol result from the directory's metainfo. That result is handed to
 * the content check. The first failing check ends the run with its own message, and later checks
 * are not run.
 */
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic;
using Baseline.Logic.Logic;

namespace Baseline.Logic.Functions;
public class CheckFunction : BaselineFunction
{
    private  string? DirectoryPath { get; set; }
    private  bool ProtocolCheck { get; set; }
    private  bool ContentCheck { get; set; }

    public CheckFunction(string directoryPath, bool protocolCheck, bool contentCheck) : base(LogLogic.Instance, "Check Variant/Measure")
    {
        DirectoryPath = directoryPath;
        ProtocolCheck = protocolCheck;
        ContentCheck = contentCheck;
    }

    protected override void StartLog()
    {
        Log.Start(Name, DirectoryPath, ProtocolCheck, ContentCheck);
    }

    protected override Task<ValidationResult> Validate()
    {
        if (string.IsNullOrEmpty(DirectoryPath))
            return Task.FromResult(new ValidationResult(false, "No directory (variant/measure) selected to check"));

        var result = ValidationLogic.ValidateDirectory(DirectoryPath);
        if (CheckValidation(result))
            return Task.FromResult(result);

        return Task.FromResult(ValidationResult.Passed);
    }

    protected override async Task<FunctionResult> Execute()
    {
        if (DirectoryPath == null)
            return new FunctionResult(false, "Invalid input parameters");

        // This runs after validation has passed, so choosing no option fails at execution rather
        // than at validation.
        if (!ProtocolCheck && !ContentCheck)
            return new FunctionResult(false, "Please select at least one option to check");

        // Holds the names of passed checks for the summary message. For example, "protocol" and
        // "content" join to "protocol and content check(s)".
        var executedChecks = new List<string>();

        if (ProtocolCheck)
        {
            Log.Message($"Executing Protocol check for {DirectoryPath}");
            var protocolCheck = await ValidationLogic.ExecuteProtocolCheckAsync(DirectoryPath, true);
            if (protocolCheck.Success)
            {
                Log.Message($"Protocol check for {DirectoryPath} succeeded", MessageType.Success);
                executedChecks.Add("protocol");
            }
            else
                return new FunctionResult(false, protocolCheck.Message);
        }

        // Read after the protocol check runs, so the content check gets the result just produced.
        var lastProtocolResult = MetainfoHelper.GetVariantStatus(DirectoryPath).LastProtocolResult;

        if (ContentCheck)
        {
            Log.Message($"Executing Content check for {DirectoryPath}");
            // When ProtocolCheck is off, the content check gets whatever result the metainfo
            // already held from an earlier run.
            var contentCheck = await ValidationLogic.ExecuteContentCheckAsync(DirectoryPath, lastProtocolResult, true);
            if (contentCheck.Success)
            {
                Log.Message($"Content check for {DirectoryPath} succeeded", MessageType.Success);
                executedChecks.Add("content");
            }
            else
                return new FunctionResult(false, contentCheck.Message);
        }

        return new FunctionResult(true, $"Succesfully executed {string.Join(" and ", executedChecks)} check(s) for {DirectoryPath}");
    }
}
