/*
 * Looks up a feature's field by case-sensitive name, giving null when absent.
 */
using System.Linq;
using ArcGIS.Core.Data;

namespace Baseline.Logic.Extensions;

public static class FeatureExtensions
{
    public static Field GetField(this Feature feature, string name)
        => feature.GetFields()?.FirstOrDefault(field => field.Name == name);
}
