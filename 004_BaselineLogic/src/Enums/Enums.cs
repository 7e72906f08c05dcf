namespace Baseline.Logic.Enums
{
    /// <summary>Land variants carry a terrain, sea variants an elevation raster.</summary>
    public enum SurfaceType
    {
        Unknown,
        Land,
        Sea,
        Default
    }

    public enum ValidationResultType
    {
        Success,
        Warning,
        Error
    }

    public enum RoosterResult
    {
        Failed,
        Created,
        AlreadyExists,
        NotRequired
    }

    public enum BaswaqType
    {
        Rgf,
        Waqua
    }

    /// <summary>Surface feature type of a terrain input.</summary>
    public enum SfType
    {
        Masspoints,
        Hardline,
        Softclip,
        Softreplace,
        Hardreplace
    }
}
