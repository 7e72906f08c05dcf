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
        // The add-in's other names for the same groups: each finds its tools in the group it stands for.
        Baseline = Advanced,
        Nhi = Bas2FM,
        BaselineAddin = Advanced,
        BaselineTools = Input,
        CoSMoHydro = Advanced,
        CoSMoHydroCoefficients = Converter,
        InitialConditionsUsers = Bas2FM,
        PreprationScripts = Input
    }
}
