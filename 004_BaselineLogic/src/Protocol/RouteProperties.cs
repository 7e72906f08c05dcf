/*
 * A mutable value type of route settings, so assigning it copies every field; default-initialised
 * strings are null and bools false.
 */
using ArcGIS.Core.CIM;

namespace Baseline.Logic.Protocol
{
  public struct RouteProperties
  {
    public string RouteIdFieldName { get; set; }

    public bool IdIsUnique { get; set; }

    public esriUnits MeasureUnit { get; set; }

    public bool AddErrorField { get; set; }

    public string ErrorFieldName { get; set; }

    public bool AsPointFeature { get; set; }

    public string MeasureFieldName { get; set; }
  }
}
