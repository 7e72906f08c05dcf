namespace Baseline.Logic.Constants.Python
{
    /// <summary>Groups of the tool catalogue (PythonTools.json) and of the add-in's tool panes.</summary>
    public enum PythonModule
    {
        Input,
        Advanced,
        Bas2FM,
        Validation,
        Converter,
        Swan,
        Baseline,
        Nhi,
        BaselineAddin,
        BaselineTools,
        CoSMoHydro,
        CoSMoHydroCoefficients,
        InitialConditionsUsers,
        PreprationScripts
    }
}
