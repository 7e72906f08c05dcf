// Stand-in for FeatureLayer.GetFieldDescriptions (ArcGIS Pro SDK): the fields of the layer's feature class,
// as FieldInput lists them.
using ArcGIS.Core.Data.DDL;

namespace ArcGIS.Desktop.Mapping
{
    public partial class FeatureLayer
    {
        public IReadOnlyList<FieldDescription> GetFieldDescriptions()
            => GetFeatureClass()?.GetDefinition().GetFields().Select(f => new FieldDescription(f.Name, f.FieldType)).ToList()
               ?? new List<FieldDescription>();
    }
}
