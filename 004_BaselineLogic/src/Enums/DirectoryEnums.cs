namespace Baseline.Logic
{
    public enum ModelType
    {
        Swan,
        WAQUA,
        SFINCS,
        SWAN = Swan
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
        Exists
    }

    /// <summary>
    /// Any is used where either a variant or a measure is accepted.
    /// </summary>
    public enum VariantType
    {
        Measure,
        Variant,
        Any,
        Input
    }
}
