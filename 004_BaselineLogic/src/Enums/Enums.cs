namespace Baseline.Logic.Enums
{
    /// <summary>
    /// Land variants carry a terrain, sea variants an elevation raster. Default is the surface of the default
    /// templates, whose projection the settings hold: the same value as Land.
    /// </summary>
    public enum SurfaceType
    {
        Unknown,
        Land,
        Sea,
        Default = Land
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
