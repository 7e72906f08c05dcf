/*
 * Wraps geoprocessing tools as typed calls: each such method fills one tool object and hands it to
 * Run with a label. Many then pass Run's return value and the output path to Output, which returns
 * the table or feature class that was made. When the tool gave back no table, Output opens the
 * dataset itself, using the memory workspace for an "IN_MEMORY" folder or the file geodatabase the
 * path runs through. CreateFeatureClass does not use Run; it builds a scratch class directly from
 * a template class's fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.LinearReferencingTools;

namespace Baseline
{
    /// <summary>
    /// The host tools the older functions run (weirs, ecotopes, roughness elements, elevation and
    /// water-level models, SOBEK-WAQUA relation, lines/points conversion), in the forms they call.
    /// Outputs named "IN_MEMORY\name" live in the host's memory workspace.
    /// </summary>
    public partial class GeoProcessor
    {
        public IFeatureClass CopyFeatures(string inputFeatureClass, string outputFeatureClass)
        {
            // The cast uses as, so a null from Output, or a dataset of another kind, gives null
            // rather than an exception.
            return Output(Run(new CopyFeatures { in_features = inputFeatureClass, out_feature_class = outputFeatureClass }, "copy features"), outputFeatureClass) as IFeatureClass;
        }

        /// <summary>Copies the features meeting the where clause to outputPath\outputName.</summary>
        public void CopyFeatures(string inputFeatureClass, string outputPath, string outputName, string whereClause)
        {
            // Uses the Select tool, which copies only the rows matching whereClause. For example,
            // "C:\a.gdb" and "b" give the output "C:\a.gdb\b".
            Run(new Select { in_features = inputFeatureClass, out_feature_class = Path.Combine(outputPath, outputName), where_clause = whereClause }, "select");
        }

        public void CopyRows(string inputTable, string outputTable, bool overwrite)
        {
            Run(new CopyRows { in_rows = inputTable, out_table = outputTable }, "copy rows");
        }

        /// <summary>Copies the rows meeting the where clause to outputPath\outputName.</summary>
        public void CopyRows(string inputTable, string outputPath, string outputName, string whereClause)
        {
            Run(new TableSelect { in_table = inputTable, out_table = Path.Combine(outputPath, outputName), where_clause = whereClause }, "table select");
        }

        public IFeatureClass CopyFeatureClassToMemory(string inputFeatureClass, string whereClause)
        {
            // The output takes the input's last path part inside the memory workspace. For
            // example, "C:\x.gdb\ds\wegen" gives "IN_MEMORY\wegen".
            string output = @"IN_MEMORY\" + Path.GetFileName(inputFeatureClass.Replace('\\', '/'));
            return Output(Run(new Select { in_features = inputFeatureClass, out_feature_class = output, where_clause = whereClause }, "select"), output) as IFeatureClass;
        }

        public ITable CopyTableToMemory(string inputTable, string whereClause)
        {
            // Adds a suffix to the output name. For example, "C:\x.gdb\tabel" gives
            // "IN_MEMORY\tabel_in_memory".
            string output = @"IN_MEMORY\" + Path.GetFileName(inputTable.Replace('\\', '/')) + "_in_memory";
            return Output(Run(new TableSelect { in_table = inputTable, out_table = output, where_clause = whereClause }, "table select"), output) as ITable;
        }

        public IFeatureClass Select(string inputFeatureClass, string outputFeatureClass, string whereClause)
        {
            return Output(Run(new Select { in_features = inputFeatureClass, out_feature_class = outputFeatureClass, where_clause = whereClause }, "select"), outputFeatureClass) as IFeatureClass;
        }

        public void SelectLayerByAttribute(IFeatureLayer layer, string whereClause)
        {
            // NEW_SELECTION replaces the layer's current selection instead of adding to it.
            Run(new SelectLayerByAttribute { in_layer_or_view = layer, selection_type = "NEW_SELECTION", where_clause = whereClause }, "select layer by attribute");
        }

        public ITable CalcStatistics(string inputTable, string outputTable, string statisticsFields)
        {
            // statisticsFields is the tool's field-and-statistic string and is passed through
            // unchanged.
            return Output(Run(new Statistics { in_table = inputTable, out_table = outputTable, statistics_fields = statisticsFields }, "statistics"), outputTable) as ITable;
        }

        /// <summary>Merges the inputs into output: a new dataset (Merge) or, with createNew false, appended to the existing one.</summary>
        public void MergeDatasets(List<string> inputs, string output, bool createNew)
        {
            // Inputs are joined with ';', the tool's separator for multiple values. NO_TEST lets
            // Append add rows without requiring the input schemas to match the target.
            if (createNew)
                Run(new Merge { inputs = string.Join(";", inputs), output = output }, "merge");
            else
                Run(new Append { inputs = string.Join(";", inputs), target = output, schema_type = "NO_TEST" }, "append");
        }

        public IFeatureClass Dissolve(IFeatureClass inputFeatureClass, string dissolveField, string outputFeatureClass)
        {
            // No multi-part or line option is passed, so the tool's own defaults apply, unlike the
            // overloads below.
            return Output(Run(new Dissolve { in_features = inputFeatureClass, dissolve_field = dissolveField, out_feature_class = outputFeatureClass }, "dissolve"), outputFeatureClass) as IFeatureClass;
        }

        public IFeatureClass Dissolve(object inputFeatureClass, string dissolveField, string statisticsFields, string outputFeatureClass)
        {
            // Fixes the options to multi-part output with dissolved lines.
            return Dissolve(inputFeatureClass, dissolveField, statisticsFields, "MULTI_PART", "DISSOLVE_LINES", outputFeatureClass);
        }

        public IFeatureClass Dissolve(object inputFeatureClass, string dissolveField, string statisticsFields, string multiPart, string unsplitLines, string outputFeatureClass)
        {
            return Output(Run(new Dissolve { in_features = inputFeatureClass, dissolve_field = dissolveField, statistics_fields = statisticsFields, multi_part = multiPart, unsplit_lines = unsplitLines, out_feature_class = outputFeatureClass }, "dissolve"), outputFeatureClass) as IFeatureClass;
        }

        public IFeatureClass Union(string inputFeatureClass, string unionFeatureClass, string outputFeatureClass)
        {
            // The two classes are joined with ';' into one multi-value input, so exactly these two
            // are unioned.
            return Output(Run(new Union { in_features = inputFeatureClass + ";" + unionFeatureClass, out_feature_class = outputFeatureClass }, "union"), outputFeatureClass) as IFeatureClass;
        }

        public IFeatureClass MultipartToSinglepart(BaselineLogger log, string inputFeatureClass, string outputFeatureClass)
        {
            return Output(Run(new MultipartToSinglepart { in_features = inputFeatureClass, out_feature_class = outputFeatureClass }, "multipart to singlepart"), outputFeatureClass) as IFeatureClass;
        }

        public void Rename(string inputDataset, string outputDataset)
        {
            Run(new Rename { in_data = inputDataset, out_data = outputDataset }, "rename");
        }

        /// <summary>Repairs the geometry of the feature class, repeated the given number of times.</summary>
        public void RepairGeometry(string featureClass, int repeat)
        {
            // A repeat of 0 or less runs nothing. Each pass repairs the same class in place.
            for (int i = 0; i < repeat; i++)
                Run(new RepairGeometry { in_features = featureClass }, "repair geometry");
        }

        /// <summary>Repairs the polygons of a feature class in the workspace; returns the repaired class's path.</summary>
        public string RepairPolygonFc(BaselineLogger log, IWorkspace workspace, string featureClass, string suffix)
        {
            Run(new RepairGeometry { in_features = featureClass }, "repair geometry");
            // The returned path is the input with the suffix appended. For example, "fc" and "_r"
            // give "fc_r".
            return featureClass + suffix;
        }

        /// <summary>Adds a field with the definition of the given field.</summary>
        public IFeatureClass AddFieldToFeatureClass(string featureClass, string fieldName, IField field)
        {
            // fieldName, not the given field's own name, names the new field. Besides that, only
            // the type (mapped to a tool keyword by FieldTypeName) and the length are taken from
            // the field.
            Run(new AddField { in_table = featureClass, field_name = fieldName, field_type = FieldTypeName(field.Type), field_length = field.Length }, "add field");
            // Null is passed as the tool result, so Output opens featureClass by its path.
            return Output(null, featureClass) as IFeatureClass;
        }

        public void AddFieldToFeatureClass(object table, string fieldName, string fieldType)
        {
            // fieldType is a tool keyword such as "LONG" and is passed through unchanged. table
            // may be a path or a dataset object.
            Run(new AddField { in_table = table, field_name = fieldName, field_type = fieldType }, "add field");
        }

        public void AddFieldToTable(string table, string fieldName, string fieldType)
        {
            Run(new AddField { in_table = table, field_name = fieldName, field_type = fieldType }, "add field");
        }

        public ITable CreateTable(string workspacePath, string tableName)
        {
            // The combined path is used only to find the table after the tool has run.
            string output = Path.Combine(workspacePath, tableName);
            return Output(Run(new CreateTable { out_path = workspacePath, out_name = tableName }, "create table"), output) as ITable;
        }

        /// <summary>Creates in scratchPath an empty feature class named name with the fields of templateName in workspace.</summary>
        public IFeatureClass CreateFeatureClass(IWorkspace workspace, string scratchPath, string name, string templateName, ISpatialReference spatialReference)
        {
            // scratchPath is opened as a file geodatabase, so it must be the .gdb folder itself.
            IWorkspace scratch = new ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass().OpenFromFile(scratchPath, 0);
            // An existing class of the same name is deleted first, so the class created below does
            // not collide with it.
            if (((IWorkspace2)scratch).get_NameExists(esriDatasetType.esriDTFeatureClass, name))
                ((IDataset)((IFeatureWorkspace)scratch).OpenFeatureClass(name)).Delete();
            // Made in scratchPath itself: the helper that copies a class's fields makes it in that class's feature dataset.
            IFeatureClass template = FeatureClassHelper.OpenFeatureClass(workspace, templateName);
            // Only the shape type comes from the template. The spatial reference is the caller's.
            IFeatureClass created = FeatureClassHelper.CreateFeatureClass(scratch, spatialReference, name, template.ShapeType);
            // Object-ID and geometry fields are left out. Every other template field is added with
            // its definition from the template.
            for (int i = 0; i < template.Fields.FieldCount; i++)
                if (template.Fields.get_Field(i).Type != esriFieldType.esriFieldTypeOID && template.Fields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry)
                    created.AddField(template.Fields.get_Field(i));
            return created;
        }

        public ITable TransformRouteEvents(string inputEvents, string inputRoutes, string targetRoutes, string outputTable)
        {
            // Events located along inputRoutes are re-located onto targetRoutes and written to
            // outputTable.
            return Output(Run(new TransformRouteEvents { in_table = inputEvents, in_routes = inputRoutes, target_routes = targetRoutes, out_table = outputTable }, "transform route events"), outputTable) as ITable;
        }

        public void CreateTerrain(string featureDatasetPath, string terrainName, double averagePointSpacing)
        {
            Run(new CreateTerrain { in_feature_dataset = featureDatasetPath, out_terrain_name = terrainName, average_point_spacing = averagePointSpacing }, "create terrain");
        }

        public void AddTerrainPyramidLevels(string terrain, string pyramidLevels)
        {
            // WINDOWSIZE chooses window-size pyramids. pyramidLevels is the tool's
            // level-definition string, passed through unchanged.
            Run(new AddTerrainPyramidLevel { in_terrain = terrain, pyramid_type = "WINDOWSIZE", pyramid_level_definitions = pyramidLevels }, "add terrain pyramid level");
        }

        /// <summary>Adds the feature classes to the terrain; returns the parameter string given to the tool.</summary>
        public string TerrainAddFeatureclasses(string terrain, List<TerrainAddFeatureclassInputParameters> featureClasses)
        {
            string parameters = string.Join(";", featureClasses.Select(f => string.Format("{0} {1} {2} {3} {4} {5}",
                f.FeatureClassPath, f.HeightField ?? "<none>", f.SfType.ToString().ToLowerInvariant(), f.Group, f.MaxResolutionWindowSize, f.Embed ? "true" : "false")));
            Run(new AddFeatureClassToTerrain { in_terrain = terrain, in_features = parameters }, "add feature class to terrain");
            return parameters;
        }

        private static string FieldTypeName(esriFieldType type)
        {
            // Types not listed, such as string, GUID or blob fields, all map to "TEXT".
            switch (type)
            {
                case esriFieldType.esriFieldTypeSmallInteger: return "SHORT";
                case esriFieldType.esriFieldTypeInteger: return "LONG";
                case esriFieldType.esriFieldTypeSingle: return "FLOAT";
                case esriFieldType.esriFieldTypeDouble: return "DOUBLE";
                case esriFieldType.esriFieldTypeDate: return "DATE";
                default: return "TEXT";
            }
        }

        /// <summary>The dataset a tool made: the one it returned, else the one at the output path.</summary>
        private static object Output(object returnValue, string path)
        {
            // A returned dataset is used as is. Feature classes also answer to ITable, so both
            // tables and feature classes pass this check.
            if (returnValue is ITable) return returnValue;
            // The path is split into name and folder. For example, "C:\d\a.gdb\fds\wegen" gives
            // the name "wegen" and the folder "C:\d\a.gdb\fds".
            string name = Path.GetFileName(path.Replace('\\', '/'));
            string folder = path.Substring(0, path.Length - name.Length).TrimEnd('\\', '/');
            // The last ".gdb" in the folder, in any letter case, marks the geodatabase. In the
            // example it gives "C:\d\a.gdb", so the feature-dataset level in between is skipped
            // when opening the workspace.
            int gdb = folder.ToLowerInvariant().LastIndexOf(".gdb", System.StringComparison.Ordinal);
            // A folder of exactly "IN_MEMORY", in any case, opens the memory workspace. A folder
            // without ".gdb" gives no workspace, and so null.
            IWorkspace workspace = folder.Equals("IN_MEMORY", System.StringComparison.OrdinalIgnoreCase)
                ? new ESRI.ArcGIS.DataSourcesGDB.InMemoryWorkspaceFactoryClass().OpenFromFile(folder, 0)
                : gdb < 0 ? null : GdbWorkspaceHelper.OpenGdb(folder.Substring(0, gdb + 4));
            var featureWorkspace = workspace as IFeatureWorkspace;
            if (featureWorkspace == null) return null;
            var workspace2 = (IWorkspace2)workspace;
            // Feature classes are looked up before tables. A name that exists as neither gives
            // null, which the callers' as-casts pass on.
            if (workspace2.get_NameExists(esriDatasetType.esriDTFeatureClass, name)) return featureWorkspace.OpenFeatureClass(name);
            if (workspace2.get_NameExists(esriDatasetType.esriDTTable, name)) return featureWorkspace.OpenTable(name);
            return null;
        }
    }
}
