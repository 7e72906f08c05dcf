/*
 * Merges a land variant and a sea variant into a new output variant via MergeLogic.Merge, using a
 * clip feature class and a direction flag, inside BaselineFunction's validate-then-execute flow.
 * Validation needs both variant paths, the clip class, an output folder and an output name, and it
 * checks the environment. It then validates each variant's directory and, unless skipped, runs its
 * protocol, doing the land variant before the sea variant. The first failure stops validation.
 * Execution builds both variants from their paths and reports the output variant's name and path.
 */
using ArcGIS.Core.Data;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Logic;
using Baseline.Logic;
using log4net;

namespace Baseline.Logic.Functions;
public class MergeFunction : BaselineFunction
{
    public string? LandVariantPath { get; set; }
    public string? SeaVariantPath { get; set; }
    /// <summary>
    /// Only passed through to MergeLogic.Merge; nothing else in this class reads it.
    /// </summary>
    public bool LandToSea { get; set; }
    public FeatureClass? ClipFeatureClass { get; set; }
    public string? OutputPath { get; set; }
    public string? OutputName { get; set; }
    /// <summary>
    /// Passed negated to ExecuteProtocolIfRequired for both the land and the sea variant.
    /// </summary>
    public bool SkipProtocol { get; set; }

    public MergeFunction(ILog log, string? landVariantPath, string? seaVariantPath, bool landToSea, FeatureClass? clipFeatureClass, string? outputPath, string? outputName, bool skipProtocol) : base(log, "Merge Land and Sea")
    {
        LandVariantPath = landVariantPath;
        SeaVariantPath = seaVariantPath;
        LandToSea = landToSea;
        ClipFeatureClass = clipFeatureClass;
        OutputPath = outputPath;
        OutputName = outputName;
        SkipProtocol = skipProtocol;
    }

    protected override void StartLog()
    {
        Log.Start(Name, LandVariantPath, SeaVariantPath, LandToSea, ClipFeatureClass?.GetName(), OutputPath, OutputName);
    }

    protected override async Task<FunctionResult> Execute()
    {
        // These are the same inputs Validate requires. A null here returns a failure instead of
        // reaching MergeLogic.
        if (LandVariantPath == null || SeaVariantPath == null || ClipFeatureClass == null || OutputPath == null || OutputName == null)
            return new FunctionResult(false, "Invalid input parameters");

        // Merge
        var landVariant = new Variant(LandVariantPath, null);
        var seaVariant = new Variant(SeaVariantPath, null);

        var outputVariant = await MergeLogic.Merge(Log, landVariant, seaVariant, LandToSea, ClipFeatureClass, OutputPath, OutputName);
        // A null variant is the only failure signal from Merge, so the message can't name a cause.
        if (outputVariant == null)
            return new FunctionResult(false, "Merge failed, failed to generate output variant");
        
        return new FunctionResult(true, $"Succesfully merged land ({landVariant.Name}) and sea ({seaVariant.Name}) in to {outputVariant.Name} ({outputVariant.Path})");
    }

    protected override async Task<ValidationResult> Validate()
    {
        if (string.IsNullOrEmpty(LandVariantPath))
            return new ValidationResult(false, "No land variant selected");

        if (string.IsNullOrEmpty(SeaVariantPath))
            return new ValidationResult(false, "No sea variant selected");

        if (ClipFeatureClass == null)
            return new ValidationResult(false, "No (or an invalid) clip featureclass was selected");

        if (string.IsNullOrEmpty(OutputPath))
            return new ValidationResult(false, "No output folder selected");

        if (string.IsNullOrEmpty(OutputName))
            return new ValidationResult(false, "No output name selected");

        var envValidation = ValidationLogic.ValidateEnvironment();
        if (!envValidation.Success)
            return envValidation;

        Log.Message($"Validating land variant ({LandVariantPath})");

        var result = ValidationLogic.ValidateDirectory(LandVariantPath, VariantType.Variant);
        // CheckValidation logs warnings and lets validation continue; only a failure ends it.
        if (CheckValidation(result))
            return result;

        result = await ValidationLogic.ExecuteProtocolIfRequired(Log, LandVariantPath, !SkipProtocol);
        if (CheckValidation(result))
            return result;

        // The sea variant is checked only after the land variant has passed both its directory and
        // protocol checks.
        Log.Message($"Validating sea variant ({SeaVariantPath})");
        result = ValidationLogic.ValidateDirectory(SeaVariantPath, VariantType.Variant);
        if (CheckValidation(result))
            return result;

        result = await ValidationLogic.ExecuteProtocolIfRequired(Log, SeaVariantPath, !SkipProtocol);
        if (CheckValidation(result))
            return result;

        return ValidationResult.Passed;
    }
}
