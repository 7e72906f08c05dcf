/*
 * Assimilates a variant's measures through BaselineFunction's validate-then-execute flow.
 * Validation checks the environment and the variant directory and loads the variant's lists.
 * Unless skipped, it runs the protocol on the variant and on each measure, and it checks the
 * measures themselves. Execution builds a fresh Variant from the same path, reloads its lists and
 * assimilates it. If the variant is shown in the map, it then reloads the variant and zooms to its
 * layer.
 */
using ArcGIS.Desktop.Internal.Framework.Controls;
using ArcGIS.Desktop.Mapping;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Logic.Assimilation;
using Baseline.Logic.Logic;
using Baseline.Logic;
using log4net;

namespace Baseline.Logic.Functions;
public class AssimilateFunction : BaselineFunction
{
    public string? VariantPath { get; set; }
    /// <summary>
    /// Passed negated to ExecuteProtocolIfRequired for the variant and for every measure.
    /// </summary>
    public bool SkipProtocol { get; set; }

    public AssimilateFunction(ILog log, string variantPath, bool skipProtocol) : base(log, "Assimilate Measures")
    {
        VariantPath = variantPath;
        SkipProtocol = skipProtocol;
    }

    protected override void StartLog()
    {
        Log.Start(Name, VariantPath, SkipProtocol);
    }

    protected override async Task<ValidationResult> Validate()
    {
        if (string.IsNullOrEmpty(VariantPath))
            return new ValidationResult(false, "No variant selected");

        var envValidation = ValidationLogic.ValidateEnvironment();
        if (!envValidation.Success)
            return envValidation;

        var variant = new Variant(VariantPath, null);
        
        Log.Message($"Validating variant ({variant.Name})");

        var result = ValidationLogic.ValidateDirectory(VariantPath, VariantType.Variant);
        // CheckValidation returns true only on failure. Warnings are logged and validation goes
        // on.
        if (CheckValidation(result))
            return result;

        // Measure list is required
        variant.SetLists(Log);
        variant.SetMeasureLists(Log);

        result = await ValidationLogic.ExecuteProtocolIfRequired(Log, VariantPath, !SkipProtocol);
        if (CheckValidation(result))
            return result;

        Log.Message($"Validating measures ({string.Join(", ", variant.MeasureList.Select(m => m.Name))})");

        // Check if we have any data to assimilate
        result = ValidationLogic.ValidateMeasures(Log, variant.MeasureList);
        if (CheckValidation(result))
            return result;

        Log.Info("Executing protocol checks on measures");
        foreach (var m in variant.MeasureList)
        {
            // Measures are protocol-checked in list order, and the first failure ends validation
            // before later measures are checked.
            result = await ValidationLogic.ExecuteProtocolIfRequired(Log, m.Path, !SkipProtocol);
            if (CheckValidation(result))
                return result;
        }
        return ValidationResult.Passed;
    }

    protected override async Task<FunctionResult> Execute()
    {
        // Run only calls Execute after Validate has rejected an empty path. This guard covers the
        // nullable property if it is set to null in between.
        if (VariantPath == null)
            return new FunctionResult(false, "Invalid input parameters");

        // Assimilate
        var v = new Variant(VariantPath, null);

        // Set measures
        v.SetLists(Log);
        v.SetMeasureLists(Log);

        // This result is what Execute returns, whatever happens during the map refresh below. The
        // refresh can only add a warning.
        var result = await AssimilationLogic.AssimulateVariant(Log, v);

        // Try to refresh variant layer
        if (MapHelper.VariantInContent(VariantPath))
        {
            var refreshedVariant = await VariantLogic.SetActiveVariantAsync(VariantPath);
            // A null variant from the reload only logs a warning and skips the zoom.
            if (refreshedVariant == null)
                Log.Message("Failed to refresh variant in the content pane, some layers might be missing", MessageType.Warning);
            else
            {
                // Zoom to layer
                var name = MapHelper.GetVariantLayerName(VariantPath);
                // Matches by name among the active map's top-level layers. With no active map view
                // the chain yields null, and no zoom happens.
                var layer = MapView.Active?.Map?.Layers?.FirstOrDefault(item => item.Name == name);
                if (layer != null)
                    MapHelper.Zoom(layer);
            }
        }
        return result;
    }
}
