using ArcGIS.Core.Data.DDL;
using System.Linq;

namespace Baseline.Logic.Extensions;

public static class FeatureClassDescriptionExtensions
{
    /// <summary>
    /// Get the <see cref="FieldDescription"/> based on the field name.
    /// </summary>
    /// <param name="featureClassDescription"><see cref="FeatureClassDescription"/></param>
    /// <param name="fieldName">Name of the field</param>
    /// <returns></returns>
    public static FieldDescription GetFieldDescription(this FeatureClassDescription featureClassDescription, string fieldName)
    {
        // Names are compared case-sensitively; returns null when no description has that name.
        return featureClassDescription.FieldDescriptions.FirstOrDefault(item => item.Name == fieldName);
    }
}
