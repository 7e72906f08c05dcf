using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;

using Baseline.Logic.Data;
using Baseline.Logic.Extensions;

using Baseline.Logic.Protocol;
using Baseline.Logic.Util;

using log4net;

using Baseline.Logic.Processing;
using Baseline.Logic.Helpers;

namespace Baseline.Logic.Logic.Assimilation
{
    /// <summary>
    /// Merges one measure feature class into the geodatabase of the measure's variant.
    /// </summary>
    public static class AppendActionLogic
    {
        /// <summary>
        /// Repairs the source geometry, appends it without field matching ("NO_TEST") and then
        /// generalizes the target. An empty measure class leaves the variant unchanged.
        /// </summary>
        public static void AppendMeasureBoundary(ILog log, Measure measure, MeasureAction measureObject)
        {
            log.Info($"Start append of {measureObject.MeasureFeatureClassName}");
            using (var measureGdb = measure.GetGdb())
            {
                if (measureGdb is null)
                {
                    log.Error("Input measure does not have a baseline geodatabase");
                    return;
                }
                using (var variantGdb = measure.Variant.GetGdb())
                {
                    if (variantGdb is null)
                    {
                        log.Error("Input measure's variant does not have a baseline geodatabase");
                        return;
                    }

                    // The count comes from MeasureFeatureClassName, but the paths below use
                    // VariantFeatureClassName.
                    if (measureGdb.OpenDataset<FeatureClass>(measureObject.MeasureFeatureClassName).GetCount() <= 0)
                    {
                        log.Info("Featureclass is empty: " + measureObject.VariantFeatureClassName);
                        return;
                    }

                    var srcPath = System.IO.Path.Join(measureGdb.GetPath().LocalPath, measureObject.VariantFeatureClassName);
                    var outPath = System.IO.Path.Join(variantGdb.GetPath().LocalPath, measureObject.VariantFeatureClassName);

                    // Repair geometry of the route before appending
                    log.Debug($@"Call repair geometry before processing: {measureObject.VariantFeatureClassName}");
                    GeoTools.RepairGeometry(log, srcPath);

                    // Append polyline
                    log.Debug("Start of Append_NEW for FC " + measureObject.VariantFeatureClassName);
                    log.Debug($"input: {srcPath}, output: {outPath}");
                    GeoTools.Append(log, srcPath, outPath, "NO_TEST");

                    log.Debug($"Call Generalize on ouput featureclass: {outPath}");

                    GeoTools.Generalize(log, outPath);
                    log.Info("Append finished");
                }
            }
        }

        /// <summary>
        /// Makes sure the target class exists by copying it from the template when missing, then
        /// hands off to AppendFeature. It returns true for an empty measure class and false when a
        /// workspace or the target cannot be found.
        /// </summary>
        public static async Task<bool> Append(ILog log, Measure measure, MeasureAction measureObject)
        {
            // Get the destination store (the measure variant copy) and the origination (the measure) store
            using (var measureGdb = measure.GetGdb())
            using (var variantGdb = measure.Variant.GetGdb())
            {
                if (measureGdb == null || variantGdb == null)
                {
                    log.Error($"Failed to append {measureObject.MeasureFeatureClassName}, workspaces are not found (Measure: {measureGdb?.GetPath().LocalPath}, Variant:{variantGdb?.GetPath().LocalPath}");
                    return false;
                }

                // Get both featurclasses
                var measureFeatureclass = measureGdb.OpenDataset<FeatureClass>(measureObject.MeasureFeatureClassName);
                var variantFeatureclass = variantGdb.OpenIfContains<FeatureClass>(measureObject.MeasureFeatureClassName);

                // Check if exists, if not copy and try load again, if fail error
                if (variantFeatureclass == null)
                {
                    log.Info("Featureclass to append to doesn't exist in temporaryvariant, it will be copied from the template: " + measureObject.MeasureFeatureClassName);

                    // Standalone feature classes have no feature dataset; the empty name keeps
                    // both the template lookup and the joined path at the geodatabase root.
                    var featureDatasetName = "";
                    if (measureFeatureclass.GetFeatureDataset() != null)
                    {
                        featureDatasetName = measureFeatureclass.GetFeatureDataset().GetName() ?? "";
                    }

                    // Copy featureclass to measure variant
                    var templateFCPath = LocalSettings.Instance.GetTemplateDatasetPath(VariantType.Measure, measure.Surface, featureDatasetName, measureObject.MeasureFeatureClassName);
                    var variantNewFCPath = System.IO.Path.Join(variantGdb.GetPath().LocalPath, featureDatasetName, measureObject.MeasureFeatureClassName);
                    GeoTools.Copy(log, templateFCPath, variantNewFCPath);

                    // Reload
                    variantFeatureclass = variantGdb.OpenIfContains<FeatureClass>(measureObject.MeasureFeatureClassName);

                    // If route also copy the route class (because need for append events)
                    if (measureObject.IsRoute)
                    {
                        // Copy featureclass to measure variant
                        var events = measureObject.MeasureFeatureClassName.Replace("_routes", "_events");
                        templateFCPath = LocalSettings.Instance.GetTemplateDatasetPath(VariantType.Measure, measure.Surface, events, "");
                        variantNewFCPath = variantGdb.GetPath().LocalPath + @"\" + events;
                        GeoTools.Copy(log, templateFCPath, variantNewFCPath);
                    }
                }

                // If the variant feature class is still null, failed to create variant
                if (variantFeatureclass == null)
                {
                    log.Error("Failed to find/create new variant featuer class, append failed");
                    return false;
                }

                // This check comes after the copy, so the target class exists even when nothing is
                // appended.
                if (measureFeatureclass.GetCount() <= 0)
                {
                    log.Info("Measure feature class is empty, no need to append");
                    return true;
                }

                // Get the outputdataset, this is the name of the output variant feature dataset
                // No featuredatset for standalone featurs
                var variantFeaturedatasetPath = variantFeatureclass.GetFeatureDataset() != null ?
                    variantGdb.GetPath().LocalPath + @"\" + variantFeatureclass.GetFeatureDataset().GetName() :
                    variantGdb.GetPath().LocalPath.ToString() ?? "";
                var variantFeatureclassPath = variantFeaturedatasetPath + "/" + measureObject.MeasureFeatureClassName;

                return await AppendFeature(log, measureFeatureclass.GetDefinition().GetShapeType(), variantGdb, measureObject, measureGdb, variantFeaturedatasetPath, variantFeatureclassPath);
            }
        }

        /// <summary>
        /// Appends according to kind: routes with renumbered ids and their events, polygons through
        /// an update, lines and points through a plain append or a copy. Only the route path can
        /// return false; failures on the other paths are logged and still return true.
        /// </summary>
        public static async Task<bool> AppendFeature(ILog log, GeometryType type,
            Geodatabase activeVariantWorkspace, MeasureAction measureObject, Geodatabase measureWorkspace,
            string variantFeaturedatasetPath, string variantFeatureclass)
        {
            log.Debug("Start of append");
            var pathMeasureFeatureClass = measureWorkspace.GetPath().LocalPath + @"\" + measureObject.VariantFeatureClassName;

            // Routes involves altering of the number and another featuere called events
            if (measureObject.IsRoute)
            {
                var routeProperties = DataProtocol.RouteFeatClsProps;
                string routeIdFieldName = routeProperties.RouteIdFieldName;

                // Calculate max(NUMBER) in variant
                var start = DateTime.Now;
                var beginMem = SystemLogic.GetMemoryProcessMb();
                log.Debug("Start of CalcStatistics. Calculate max(NUMBER) in variant route");
                // Stays 0 when the variant class or its value is missing, so ids are then kept
                // unchanged.
                var maxField = 0;
                var featureclass = FeatureClassHelper.OpenFromPath(System.IO.Path.Join(variantFeaturedatasetPath, measureObject.MeasureFeatureClassName));
                if (featureclass != null)
                {
                    var maxValue = GeoProcessor.GetMaxFieldValue(featureclass, routeIdFieldName);
                    if (maxValue.HasValue)
                    {
                        maxField = maxValue.Value;
                    }
                }

                var endMem = SystemLogic.GetMemoryProcessMb();
                log.Debug($"End of CalcStatistics. Elapsed: {(DateTime.Now - start).TotalMinutes:#0.#} min. DMem: {endMem - beginMem:#0} MB, Mem: {endMem:#0} MB");

                // backup (copy) the input to prevent loss of data,-T:YES
                GeoTools.Copy(log, pathMeasureFeatureClass, pathMeasureFeatureClass + "_copy");

                // First make previous unique ids bigger then the current ones (by calculating the field)
                start = DateTime.Now;
                beginMem = SystemLogic.GetMemoryProcessMb();
                log.Debug("Start of CalculateField for FC " + pathMeasureFeatureClass + "_copy. Increasing values of NUMBER on measure route");
                // Shifts measure route ids past the variant's highest id, e.g. variant max 120 and
                // measure id 3 give 123, so appended ids cannot collide with existing ones.
                GeoTools.CalculateField(log, $"{pathMeasureFeatureClass}_copy", routeIdFieldName, $"{maxField} + !{routeIdFieldName}!");
                endMem = SystemLogic.GetMemoryProcessMb();
                log.Debug($"End of CalculateField for FC. Elapsed: {(DateTime.Now - start).TotalMinutes:#0.#} min. DMem: {endMem - beginMem:#0} MB, Mem: {endMem:#0} MB");

                // Get the path of the events table from the meas
                // Rename _route to _events to get the correct event route
                var pathEventTableMeasure = measureObject.MeasureFeatureClassName.Replace("_routes", "_events");
                string pathMeasureEventTable = measureWorkspace.GetPath().LocalPath + @"\" + pathEventTableMeasure;
                string pathVariantEventTable = activeVariantWorkspace.GetPath().LocalPath + @"\" + pathEventTableMeasure;

                // backup (copy) the input to prevent loss of data,-T:YES
                GeoTools.Copy(log, pathMeasureEventTable, pathMeasureEventTable + "_copy");

                // First make previous unique ids bigger then the current ones (by calculating the field)
                start = DateTime.Now;
                beginMem = SystemLogic.GetMemoryProcessMb();
                log.Debug("Start of CalculateField for table " + pathMeasureEventTable + "_copy. Increasing values of NUMBER on measure events");
                // Events get the same offset as their routes, so the route id link between them
                // stays valid after the append.
                GeoTools.CalculateField(log, $"{pathMeasureEventTable}_copy", routeIdFieldName, $"{maxField} + !{routeIdFieldName}!");
                endMem = SystemLogic.GetMemoryProcessMb();
                log.Debug($"End of CalculateField for table. Elapsed: {(DateTime.Now - start).TotalMinutes:#0.#} min. DMem: {endMem - beginMem:#0} MB, Mem: {endMem:#0} MB");

                // Now both featurs and events table increased by the maxfield, we can now safely merge wieth append
                // and provide an updated count for events to ensure unique ids
                // Append the route, because the maxfield of previous routes (routed after the adjustment of actual route dimensions)
                // the field ID doesn't need to alter at all -> NO_TEST
                // Append events (and make sure ids are unqiue) after the route is appended
                start = DateTime.Now;
                // Events are appended before the routes; a failure here returns false before any
                // route is appended.
                beginMem = SystemLogic.GetMemoryProcessMb();
                log.Debug($"Start of Append_NEW for EVENTS TABLE {pathMeasureEventTable}");
                using var inputTable = DatasetHelper.OpenFromPath<Table>($"{pathMeasureEventTable}_copy");
                using var outputTable = DatasetHelper.OpenFromPath<Table>(pathVariantEventTable);
                if (inputTable != null && outputTable != null)
                {
                    if (!await GeoProcessor.Append(log, inputTable, outputTable))
                    {
                        log.Error("Failed to append event tables");
                        return false;
                    }
                }
                else
                {
                    log.Error("Input and output event table not found, failed to append");
                    return false;
                }

                endMem = SystemLogic.GetMemoryProcessMb();
                log.Debug($"End of Append_NEW for EVENTS TABLE. Elapsed: {(DateTime.Now - start).TotalMinutes:#0.#} min. DMem: {endMem - beginMem:#0} MB, Mem: {endMem:#0} MB");

                // Make sure IDs are updated in the featureclass, for events we use "Append_NEW" because it adresses the unique ids (which will be unique after the previous steps)
                // Because the events have the same NUMBER (because item ID) and the route and event table both have the same maxfield, the potential route to events connection is unique and will not cause conflicts
                start = DateTime.Now;
                beginMem = SystemLogic.GetMemoryProcessMb();
                log.Debug($"Start of Append_NEW for Routes FC {pathMeasureFeatureClass}");
                using var inputAppendTable = DatasetHelper.OpenFromPath<Table>($"{pathMeasureFeatureClass}_copy");
                using var outputAppendTable = DatasetHelper.OpenFromPath<Table>(variantFeatureclass);

                if (!await GeoProcessor.Append(log, inputAppendTable, outputAppendTable))
                {
                    log.Error($"Failed to append measure featureclass ({pathMeasureFeatureClass}_copy) to variant featureclass ({variantFeatureclass})");
                    return false;
                }

                endMem = SystemLogic.GetMemoryProcessMb();
                log.Debug($"End of Append_NEW for Routes FC {measureObject.VariantFeatureClassName}. Elapsed: {(DateTime.Now - start).TotalMinutes:#0.#} min. DMem: {endMem - beginMem:#0} MB, Mem: {endMem:#0} MB");

                // Remove backup copy
                GeoTools.Delete(log, $"{pathMeasureFeatureClass}_copy");
                GeoTools.Delete(log, $"{pathMeasureEventTable}_copy");

                // Remove everything not using the route (catch all in case of manually made data)
                pathEventTableMeasure = measureObject.MeasureFeatureClassName.Replace("_routes", "_events");
                log.Debug("Removing non matching records for event featureclass: " + pathVariantEventTable);
                // Deletes events with no matching route. After a correct append none should
                // remain, so any deleted row counts as failure.
                if (activeVariantWorkspace.Contains<FeatureClassDefinition>(measureObject.MeasureFeatureClassName) && activeVariantWorkspace.Contains<TableDefinition>(pathEventTableMeasure))
                {
                    log.Info($"Routes dataset {measureObject.VariantFeatureClassName} and the matching table {pathEventTableMeasure} both exists, deleting non matching events");
                    var toDelete = CursorProcessor.DeleteNonMatchingEventRecords(log, activeVariantWorkspace, measureObject.MeasureFeatureClassName, activeVariantWorkspace, pathEventTableMeasure);
                    log.Info($"End of DeleteNonMatchingEventRecords, {toDelete} not matching events deleted");
                    if (toDelete > 0)
                    {
                        log.Error($"Found {toDelete} non matching rows, this is higher then the expected count for an append operation");
                        return false;
                    }
                }
                else
                {
                    // Logged only; the append still reports success.
                    log.Error($"Routes dataset {measureObject.VariantFeatureClassName} and/or the matching table {pathEventTableMeasure} do not exists, failed to delete non matching events");
                }
            }
            // Polygons are appended to the variant using update
            else if (type == GeometryType.Polygon)
            {
                log.Info($"Appending polygon measure feature class in to variant feature class using update");

                // Polygons may overlap existing variant polygons, so they are merged through an
                // update instead of a plain append.
                GeoProcessor.AppendWithUpdate(log, pathMeasureFeatureClass, variantFeatureclass);
            }
            // Point and line appends dont require a major adjustment in geometry or unique ids
            else
            {
                log.Info($"Appending polyline/point measure feature class in to variant feature class");

                using var inputTable = DatasetHelper.OpenFromPath<FeatureClass>(pathMeasureFeatureClass);
                using var outputTable = DatasetHelper.OpenFromPath<FeatureClass>(variantFeatureclass);
                if (inputTable != null)
                {
                    // If variant contains no target features, append can fail (like hoogtelijnen and gevarieerde linie may be empty for example)
                    // In this case data from the measure can just be copied
                    if (outputTable == null || outputTable.GetCount() <= 0)
                    {
                        log.Info("Output dataset is empty or does not exists, copying measure data instead of appending");
                        var copyresult = GeoTools.CopyFeatures(log, pathMeasureFeatureClass, variantFeatureclass, true);
                        if (copyresult.IsFailed)
                        {
                            log.Error($"Append features of {pathMeasureFeatureClass} to {variantFeatureclass} failed");
                        }
                    }
                    else if (!await GeoProcessor.Append(log, inputTable, outputTable))
                    {
                        log.Error($"Append features of {pathMeasureFeatureClass} to {variantFeatureclass} failed");
                    }
                    else
                    {
                        log.Info($"Appended features of {pathMeasureFeatureClass} to {variantFeatureclass}");
                    }
                }
            }

            return true;
        }
    }
}
