namespace Baseline.Logic.Data;

/// <summary>Contents of metainfo\status.json of a variant or measure.</summary>
public class VariantStatus
{
    public DateTime CreationDate { get; set; }

    public string BaselineVersion { get; set; } = string.Empty;

    public DateTime LastEdit { get; set; }

    public DateTime LastProtocolCheckDate { get; set; }

    public bool LastProtocolResult { get; set; }
}
