using Baseline.Logic.Logic;
using Baseline.Logic.Protocol;
using log4net;

namespace Baseline.Logic.Data;

/// <summary>A measure folder and the variant it is assimilated into.</summary>
public class Measure : BaselineDirectory
{
    public Measure(string path, BaselineDirectory variant, string? name = null)
        : base(path, VariantType.Measure, name)
    {
        Variant = variant;
    }

    public BaselineDirectory Variant { get; set; }

    /// <summary>Null when the list file is missing.</summary>
    public List<MeasureAction>? EraseList { get; set; }

    /// <summary>Null when the list file is missing.</summary>
    public List<MeasureAction>? AppendList { get; set; }

    /// <summary>The measure is assimilated into a temporary (merged) measure rather than a variant.</summary>
    public bool OperateOnTemporaryVariant { get; set; }

    public bool TerrainPresent { get; set; }

    /// <summary>Reads the erase and append lists of the measure (metainfo\lists).</summary>
    public void SetLists(ILog log)
    {
        var lists = System.IO.Path.Combine(Path, DataProtocol.Directories.MetaInfoLijsten);
        EraseList = MeasureLogic.ReadEraseList(log, this, System.IO.Path.Combine(lists, DataProtocol.Files.EraseList), Variant);
        AppendList = MeasureLogic.ReadAppendList(log, this, System.IO.Path.Combine(lists, DataProtocol.Files.AddList), Variant);
    }

    public override string ToString() => Name;
}
