// Stand-in for the ArcObjects system tool classes (ESRI.ArcGIS.*Tools) that the older functions of Baseline.Core run,
// each with the parameters they set. The host stand-in (Geoprocessor.cs) decides which of them do work on the store.
namespace ESRI.ArcGIS.DataManagementTools
{
    public partial class Dissolve { public object statistics_fields { get; set; } public object multi_part { get; set; } public object unsplit_lines { get; set; } }
    public partial class Merge : DataManagementTool { public object inputs { get; set; } public object output { get; set; } }
    public partial class Rename : DataManagementTool { public object in_data { get; set; } public object out_data { get; set; } }
    public partial class CreateTable : DataManagementTool { public object out_path { get; set; } public object out_name { get; set; } }
    public partial class SelectLayerByAttribute : DataManagementTool { public object in_layer_or_view { get; set; } public object selection_type { get; set; } public object where_clause { get; set; } }
}

namespace ESRI.ArcGIS.AnalysisTools
{
    public partial class Select : AnalysisTool { public object in_features { get; set; } public object out_feature_class { get; set; } public object where_clause { get; set; } }
    public partial class TableSelect : AnalysisTool { public object in_table { get; set; } public object out_table { get; set; } public object where_clause { get; set; } }
    public partial class Statistics : AnalysisTool { public object in_table { get; set; } public object out_table { get; set; } public object statistics_fields { get; set; } }
    public partial class Union : AnalysisTool { public object in_features { get; set; } public object out_feature_class { get; set; } }
}

namespace ESRI.ArcGIS.Analyst3DTools
{
    public partial class CreateTerrain : Analyst3DTool { public object in_feature_dataset { get; set; } public object out_terrain_name { get; set; } public object average_point_spacing { get; set; } }
    public partial class AddTerrainPyramidLevel : Analyst3DTool { public object in_terrain { get; set; } public object pyramid_type { get; set; } public object pyramid_level_definitions { get; set; } }
    public partial class AddFeatureClassToTerrain : Analyst3DTool { public object in_terrain { get; set; } public object in_features { get; set; } }
}

namespace ESRI.ArcGIS.LinearReferencingTools
{
    public partial class TransformRouteEvents : LinearReferencingTool { public object in_table { get; set; } public object in_routes { get; set; } public object target_routes { get; set; } public object out_table { get; set; } }
}
