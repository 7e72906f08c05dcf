/*
 * Clips a variant with a chosen feature class into an output folder through
 * ClipLogic.ClipMultiple, inside BaselineFunction's validate-then-execute flow. Validation
 * requires a variant path, a clip feature class and an output folder, checks the environment, and
 * confirms that the path is a variant directory. The output name is not validated because the
 * constructor gives it a default.
 */
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Core.Geoprocessing;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Logic;
using Baseline.Logic;
using log4net;

namespace Baseline.Logic.Functions;
public class ClipFunction : BaselineFunction
{
    public string? VariantPath { get; set; }
    public FeatureClass? ClipFeatureClass { get; set; }
    public string? OutputPath { get; set; }
    public string? OutputName { get; set; }

    public ClipFunction(ILog log, string variantPath, FeatureClass? clipFeatureClass, string? outputPath, string? outputName) : base(log, "Clip")
    {
        VariantPath = variantPath;
        ClipFeatureClass = clipFeatureClass;
        OutputPath = outputPath;
        // A null name becomes "Clipped_Output" here. The "clip_output" fallback in Execute is used
        // only if the property is later set to null.
        OutputName = outputName ?? "Clipped_Output";
    }

    protected override void StartLog()
    {
        Log.Start(Name, VariantPath, ClipFeatureClass?.GetName(), OutputPath, OutputName);
    }

    protected override async Task<FunctionResult> Execute()
    {
        if (VariantPath == null || ClipFeatureClass == null || OutputPath == null)
            return new FunctionResult(false, "Invalid input parameters");

        // Clip
        var variant = new Variant(VariantPath, null);

        var outputPaths = await ClipLogic.ClipMultiple(Log, variant, ClipFeatureClass, OutputPath, OutputName ?? "clip_output");
        // A null list is the failure signal from ClipMultiple. The returned message sends the user
        // to the log for the cause.
        if (outputPaths == null)
            return new FunctionResult(false, "Clip failed, check the log for details");
        
        // All output paths are listed, comma-separated, so two outputs read "a, b".
        return new FunctionResult(true, $"Succesfully clipped {variant.Name}, output saved to {string.Join(", ", outputPaths)}");
    }

    protected override Task<ValidationResult> Validate()
    {
        if (string.IsNullOrEmpty(VariantPath))
            return Task.FromResult(new ValidationResult(false, "No variant selected"));

        if (ClipFeatureClass == null)
            return Task.FromResult(new ValidationResult(false, "No (or an invalid) clip featureclass was selected"));

        if (string.IsNullOrEmpty(OutputPath))
            return Task.FromResult(new ValidationResult(false, "No output folder selected"));

        var envValidation = ValidationLogic.ValidateEnvironment();
        if (!envValidation.Success)
            return Task.FromResult(envValidation);

        var result = ValidationLogic.ValidateDirectory(VariantPath, VariantType.Variant);
        if (CheckValidation(result))
            return Task.FromResult(result);

        return Task.FromResult(ValidationResult.Passed);
    }
}
