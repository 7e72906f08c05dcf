// Stand-in for the ArcObjects system tool classes (ESRI.ArcGIS.*Tools): the tools the project's code runs, each with
// the parameters it sets. Which of them do real work on the file-backed store is decided in Geoprocessor.cs.
using System;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Geoprocessing
{
    public abstract partial class ToolBase : IGPProcess
    {
        /// <summary>
        /// The tool classes here carry only the parameters the calling code sets, with no
        /// constructors, unlike ArcObjects, whose tool classes expose every parameter of the tool
        /// and have constructors that take the required ones.
        /// </summary>
        public string ToolName { get { return GetType().Name; } }
        public abstract string Alias { get; }
    }
}

namespace ESRI.ArcGIS.DataManagementTools
{
    using ESRI.ArcGIS.Geoprocessing;
    public abstract partial class DataManagementTool : ToolBase { public override string Alias { get { return "management"; } } }
    public partial class Copy : DataManagementTool { public object in_data { get; set; } public object out_data { get; set; } }
    public partial class CopyFeatures : DataManagementTool { public object in_features { get; set; } public object out_feature_class { get; set; } }
    public partial class CopyRows : DataManagementTool { public object in_rows { get; set; } public object out_table { get; set; } }
    public partial class Append : DataManagementTool { public object inputs { get; set; } public object target { get; set; } public object schema_type { get; set; } }
    public partial class DeleteFeatures : DataManagementTool { public object in_features { get; set; } }
    public partial class Delete : DataManagementTool { public object in_data { get; set; } }
    public partial class AddField : DataManagementTool { public object in_table { get; set; } public object field_name { get; set; } public object field_type { get; set; } public object field_length { get; set; } }
    public partial class DeleteField : DataManagementTool { public object in_table { get; set; } public object drop_field { get; set; } }
    public partial class CalculateField : DataManagementTool { public object in_table { get; set; } public object field { get; set; } public object expression { get; set; } public object expression_type { get; set; } }
    public partial class AddIndex : DataManagementTool { public object in_table { get; set; } public object fields { get; set; } public object index_name { get; set; } }
    public partial class MultipartToSinglepart : DataManagementTool { public object in_features { get; set; } public object out_feature_class { get; set; } }
    public partial class RepairGeometry : DataManagementTool { public object in_features { get; set; } }
    public partial class Dissolve : DataManagementTool { public object in_features { get; set; } public object out_feature_class { get; set; } public object dissolve_field { get; set; } }
    public partial class Project : DataManagementTool { public object in_dataset { get; set; } public object out_dataset { get; set; } public object out_coor_system { get; set; } public object transform_method { get; set; } }
    public partial class ProjectRaster : DataManagementTool { public object in_raster { get; set; } public object out_raster { get; set; } public object out_coor_system { get; set; } public object geographic_transform { get; set; } }
    public partial class CreateMosaicDataset : DataManagementTool { public object in_workspace { get; set; } public object in_mosaicdataset_name { get; set; } public object coordinate_system { get; set; } }
    public partial class AddRastersToMosaicDataset : DataManagementTool { public object in_mosaic_dataset { get; set; } public object raster_type { get; set; } public object input_path { get; set; } }
    public partial class Mosaic : DataManagementTool { public object inputs { get; set; } public object target { get; set; } }
    public partial class Generalize : DataManagementTool { public object in_features { get; set; } public object tolerance { get; set; } }
}

namespace ESRI.ArcGIS.AnalysisTools
{
    using ESRI.ArcGIS.Geoprocessing;
    public abstract partial class AnalysisTool : ToolBase { public override string Alias { get { return "analysis"; } } }
    public partial class Clip : AnalysisTool { public object in_features { get; set; } public object clip_features { get; set; } public object out_feature_class { get; set; } }
    public partial class Erase : AnalysisTool { public object in_features { get; set; } public object erase_features { get; set; } public object out_feature_class { get; set; } }
    public partial class Intersect : AnalysisTool { public object in_features { get; set; } public object out_feature_class { get; set; } }
}

namespace ESRI.ArcGIS.Analyst3DTools
{
    using ESRI.ArcGIS.Geoprocessing;
    public abstract partial class Analyst3DTool : ToolBase { public override string Alias { get { return "3d"; } } }
    public partial class BuildTerrain : Analyst3DTool { public object in_terrain { get; set; } }
    public partial class TerrainToRaster : Analyst3DTool { public object in_terrain { get; set; } public object out_raster { get; set; } }
    public partial class InterpolateShape : Analyst3DTool { public object in_surface { get; set; } public object in_feature_class { get; set; } public object out_feature_class { get; set; } }
}

namespace ESRI.ArcGIS.SpatialAnalystTools
{
    using ESRI.ArcGIS.Geoprocessing;
    public abstract partial class SpatialAnalystTool : ToolBase { public override string Alias { get { return "sa"; } } }
    public partial class ZonalStatistics : SpatialAnalystTool { public object in_zone_data { get; set; } public object zone_field { get; set; } public object in_value_raster { get; set; } public object out_raster { get; set; } }
    public partial class ExtractByMask : SpatialAnalystTool { public object in_raster { get; set; } public object in_mask_data { get; set; } public object out_raster { get; set; } }
}

namespace ESRI.ArcGIS.ConversionTools
{
    using ESRI.ArcGIS.Geoprocessing;
    public abstract partial class ConversionTool : ToolBase { public override string Alias { get { return "conversion"; } } }
    public partial class RasterToPoint : ConversionTool { public object in_raster { get; set; } public object out_point_features { get; set; } }
}

namespace ESRI.ArcGIS.LinearReferencingTools
{
    using ESRI.ArcGIS.Geoprocessing;
    public abstract partial class LinearReferencingTool : ToolBase { public override string Alias { get { return "lr"; } } }
    public partial class MakeRouteEventLayer : LinearReferencingTool { public object in_routes { get; set; } public object in_table { get; set; } public object out_layer { get; set; } }
}
