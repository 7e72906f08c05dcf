namespace Baseline
{
    public enum CheckScriptType
    {
        ProtocolCheck,
        ContentCheck
    }

    public enum ModelType
    {
        Swan,
        Waq,
        Waqua,
        Delft3D,
        Sobek,
        Sobek_3,
        WaterLevel,
        None
    }

    public enum DataDirState
    {
        Empty,
        Invalid,
        Equal,
        NotEqual
    }

    public enum VariantDirState
    {
        Empty,
        ContainsWhiteSpaces,
        Invalid,
        NotExists,
        Exists,
        /// <summary>The older dialogs' name for a folder that is a variant (GeoDatabaseHelper.CheckStateVariantDir gives Exists).</summary>
        VariantDir = Exists
    }

    /// <summary>
    /// Any is used where either a variant or a measure is accepted.
    /// </summary>
    public enum VariantType
    {
        Measure,
        Variant,
        Any
    }
}
