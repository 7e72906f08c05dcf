using Baseline.Logic.Logic;
using log4net;

namespace Baseline.Logic.Data;

/// <summary>A variant folder and the measures listed for it.</summary>
public class Variant : BaselineDirectory
{
    public Variant(string path, string? name = null)
        : base(path, VariantType.Variant, name)
    {
    }

    public List<Measure> MeasureList { get; set; } = new();

    /// <summary>Reads measure_list.txt into MeasureList, each measure with its own lists.</summary>
    public void SetLists(ILog log)
    {
        MeasureList = MeasureLogic.GetMeasures(log, this, MeasureLogic.ReadMeasureList(log, this));
    }

    /// <summary>Reads the erase and append lists of every measure in MeasureList.</summary>
    public void SetMeasureLists(ILog log)
    {
        foreach (var measure in MeasureList)
        {
            measure.SetLists(log);
        }
    }

    public override string ToString() => Name;
}
