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
    /// Any is used where either a variant or a measure is accepted. Input is the variant a model is made from (the
    /// panes validate and create it under that name): the same value as Variant.
    /// </summary>
    public enum VariantType
    {
        Measure,
        Variant,
        Any,
        Input = Variant
    }
}
