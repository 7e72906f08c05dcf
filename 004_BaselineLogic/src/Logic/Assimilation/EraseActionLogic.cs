/*
 * Erases the parts of a variant's feature class that fall under erase polygons stored in a
 * measure's geodatabase, then writes the result back into the variant. PrepareAndErase opens both
 * geodatabases and the two feature classes, and for a temporary variant it first appends the
 * measure's erase polygons into the variant's erase_polygons dataset. It then hands off to Erase.
 * For routes whose erase class has a TYPE field, Erase uses a per-TYPE erase; otherwise it uses a
 * plain erase or a terrain-point delete, and for routes it then removes event records left without
 * a matching route. Results are written back by deleting every row of the variant class and
 * appending the erased output, and the intermediate classes are deleted afterwards.
 */
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Core.Data;
using log4net;

namespace Baseline.Logic.Logic.Assimilation;

/// <summary>
/// Holds no state; every call works only from the Measure and MeasureAction it is given, and each
/// step reports success through a bool and the log instead of throwing.
/// </summary>
public static class EraseActionLogic
{
    /// <summary>
    /// Stops early with a log entry when either geodatabase is missing, the erase class is absent,
    /// the temporary-variant append fails, or the variant class is missing or has no rows.
    /// Returns false when the erase failed.
    /// </summary>
    public static async Task<bool> PrepareAndErase(ILog log, Measure measure, MeasureAction measureObject)
    {
        // Both geodatabase handles stay open for the whole erase, because feature classes opened
        // from them are passed down into Erase and are only valid while these using blocks are
        // open.
        using (Geodatabase? measureGdb = measure.GetGdb())
        {
            // A missing geodatabase counts as a failure (false), unlike a missing feature class
            // further down, which is skipped with true.
            if (measureGdb == null)
            {
                log.Error($"Measure does not contain a geodatabase, failed to erase {measureObject.MeasureFeatureClassName}");
                return false;
            }
            using (Geodatabase? variantGdb = measure.Variant.GetGdb())
            {
                if (variantGdb == null)
                {
                    log.Error($"Measure's variant does not contain a geodatabase, failed to erase {measureObject.MeasureFeatureClassName}");
                    return false;
                }
                // OpenIfContains yields null when the class is absent. A measure without this
                // erase class has nothing to erase, so the method returns true and the variant is
                // left untouched.
                var measureEraseFc = measureGdb.OpenIfContains<FeatureClass>(measureObject.MeasureFeatureClassName);

                if (measureEraseFc == null)
                {
                    log.Warn($"{measureGdb.GetPath().LocalPath}...{measureObject.MeasureFeatureClassName} featureclass does not exist in measure gdb, skipping erase action");
                    return true;
                }

                // This is an exact, case-sensitive match on the field name "TYPE". The flag
                // decides whether the temporary-variant append adds a TYPE column and whether
                // routes take the per-TYPE erase path.
                bool eraseContainsType = measureEraseFc.GetDefinition().GetFields().FirstOrDefault(item => item?.Name == "TYPE") != null;

                // The append runs before the variant class is opened and counted. This is why a
                // temporary variant still receives the erase polygons even when its own feature
                // class turns out to be missing or empty below.
                if (measure.OperateOnTemporaryVariant)
                {
                    var result = await AppendErasePolygonToTempVariant(log, measure, measureObject, eraseContainsType);
                    if (!result)
                    {
                        log.Warn($"Could not append {measureObject.VariantFeatureClassName} to temporary variant/measure, failed to erase");
                        return false;
                    }
                }

                // A missing variant class is treated as "nothing to erase" and returns true, not
                // as an error.
                var variantfc = variantGdb.OpenIfContains<FeatureClass>(measureObject.VariantFeatureClassName);

                if (variantfc == null)
                {
                    log.Warn($"{variantGdb.GetPath().LocalPath}...{measureObject.VariantFeatureClassName} featureclass does not exist in variant gdb, skipping erase action");
                    return true;
                }

                // An empty variant class skips both the erase and the event cleanup that Erase
                // would otherwise run for routes.
                if (variantfc.GetCount() <= 0)
                {
                    log.Info($"Featureclass is empty, nothing to delete: {measureObject.VariantFeatureClassName}");
                    return true;
                }

                return await Erase(log, measure, measureObject, variantGdb, variantfc, measureEraseFc, eraseContainsType);
            }
        }
    }

    /// <summary>
    /// Copies the measure's erase polygons into the variant geodatabase's erase_polygons dataset
    /// under the same class name, creating the target class from the measure class as a template if
    /// needed. It opens its own handles to both geodatabases rather than reusing the caller's.
    /// </summary>
    private static async Task<bool> AppendErasePolygonToTempVariant(ILog log, Measure measure, MeasureAction measureObject, bool eraseContainsType)
    {
        log.Info(@$"  Start append of erasepolygons on temporaryvariant for: {measureObject.MeasureFeatureClassName} from {Path.GetFileName(measure.Path)}");

        using (Geodatabase? selectedMeasureWorkspace = measure.GetGdb())
        {
            if (selectedMeasureWorkspace == null)
            {
                log.Error("Input measure does not have a baseline geodatabase");
                return false;
            }

            using (Geodatabase? activeVariantWorkspace = measure.Variant.GetGdb())
            {
                if (activeVariantWorkspace == null)
                {
                    log.Error("Input measure's variant does not have a baseline geodatabase");
                    return false;
                }

                // Returns false without a log entry of its own; PrepareAndErase logs the append
                // failure.
                var possibleDeleteFeatureClass = selectedMeasureWorkspace.OpenIfContains<FeatureClass>(measureObject.MeasureFeatureClassName);
                if (possibleDeleteFeatureClass == null)
                {
                    return false;
                }

                // The target is looked up by the measure class name, because the append below
                // writes to a class of that same name in the variant.
                var possibleEraseFeatureClass = activeVariantWorkspace.OpenIfContains<FeatureClass>(measureObject.MeasureFeatureClassName);

                // An empty source returns true before any target is created. This means no empty
                // erase class is added to the variant when there is nothing to append.
                if (possibleDeleteFeatureClass.GetCount() <= 0)
                {
                    log.Info($"Input deleteFeatureclass is empty: {measureObject.MeasureFeatureClassName}");
                    return true;
                }

                if (possibleEraseFeatureClass == null)
                {
                    log.Debug($"ErasePolygon {measureObject.MeasureFeatureClassName} featureclass will be created on temporary variant");
                    // The new class takes its schema from the measure's erase class and is created
                    // inside the variant's "erase_polygons" feature dataset as a polygon class, so
                    // the path built below points at it.
                    var result = GeoProcessor.CreateFeatureClassFromTemplate(log,
                        selectedMeasureWorkspace,
                        measureObject.MeasureFeatureClassName,
                        activeVariantWorkspace,
                        measureObject.MeasureFeatureClassName,
                        "erase_polygons",
                        geometryType: "POLYGON");

                    if (!result)
                    {
                        log.Error($"Could not create empty copy of {measureObject.MeasureFeatureClassName} in variant gdb");
                        return false;
                    }
                }
                else
                {
                    // An existing target without TYPE gets a BigInteger TYPE field when the source
                    // has one. Without it, the appended polygons would have no TYPE column, which
                    // the per-TYPE filters rely on.
                    if (possibleEraseFeatureClass.GetField("TYPE") == null && eraseContainsType)
                    {
                        GeoTools.AddField(log, possibleEraseFeatureClass.GetPath().LocalPath, "TYPE", ArcGIS.Core.Data.FieldType.BigInteger);
                        log.Info($"TYPE field added to {measureObject.MeasureFeatureClassName} on temporary variant");
                    }
                }

                // Both paths assume the class sits inside an "erase_polygons" feature dataset, for
                // example <measure gdb>\erase_polygons\<class> appended into <variant
                // gdb>\erase_polygons\<class>.
                var inputFeaturePath = Path.Join(selectedMeasureWorkspace.GetPath().LocalPath, "erase_polygons", measureObject.MeasureFeatureClassName);
                var outputPath = Path.Join(activeVariantWorkspace.GetPath().LocalPath, "erase_polygons", measureObject.MeasureFeatureClassName);

                log.Debug($"  Start of Append_NEW erasepolygons for FC {measureObject.MeasureFeatureClassName}");

                var appendResult = GeoTools.Append(log, inputFeaturePath, outputPath, "NO_TEST");
                if (appendResult.IsFailed)
                {
                    log.Error($"Append of {inputFeaturePath} failed, failed to erase polygon");
                    return false;
                }

                log.Info("AppendErasePolygon finished");
                return true;
            };
        }
    }

    /// <summary>
    /// Runs the chosen erase and then, for routes, the event cleanup. The cleanup result is only
    /// logged; the returned bool reflects the erase alone.
    /// </summary>
    private static async Task<bool> Erase(ILog log, Measure measure, MeasureAction measureObject, Geodatabase activeVariantWorkspace, FeatureClass variantfc, FeatureClass measureEraseFc, bool eraseContainsType)
    {       
        bool erased;
        // Both conditions are required. A route whose erase class lacks TYPE, and any non-route
        // class, go through EraseWithoutType.
        if (eraseContainsType && measureObject.IsRoute)
        {
            //Erase per TYPE for routes
            erased = EraseTypeDriven(log, measure, measureObject, variantfc, measureEraseFc);
        }
        else
        {
            //Erase for full polygons
            erased = await EraseWithoutType(log, measure, measureObject, variantfc, measureEraseFc);
        }

        //Delete non matching events
        if (measureObject.IsRoute)
        {
            // The event class name is derived by string replacement: "roads_routes" becomes
            // "roads_events". Every occurrence of "_routes" is replaced, and a name without it
            // passes through unchanged.
            var variantEventFeatureClass = measureObject.VariantFeatureClassName.Replace("_routes", "_events");

            log.Debug($"Removing non-matching results of event feature class: {measure.Variant.GdbPath}/{variantEventFeatureClass}");
            // This runs even when the erase above returned false, so events are compared against
            // whatever is currently in the route class.
            var nonMatchingEvents = CursorProcessor.DeleteNonMatchingEventRecords(log,
                                                                                  activeVariantWorkspace,
                                                                                  measureObject.VariantFeatureClassName,
                                                                                  activeVariantWorkspace,
                                                                                  variantEventFeatureClass);
            // A negative count is how DeleteNonMatchingEventRecords reports failure; zero means it
            // succeeded and nothing needed deleting.
            if (nonMatchingEvents >= 0)
            {
                log.Info($"End of DeleteNonMatchingEventRecords, {nonMatchingEvents} not matching events deleted");
            }
            else
            {
                log.Error($"Failed to delete non matching events of {variantEventFeatureClass}");
            }
        }
        return erased;
    }

    /// <summary>
    /// Handles classes without per-TYPE handling. For terrain points in a measure with terrain it
    /// deletes points under the erase polygons; for other polygon and line data it erases, splits
    /// multipart shapes and replaces the rows; for other point data it erases and copies the result
    /// back.
    /// </summary>
    private static async Task<bool> EraseWithoutType(ILog log, Measure measure, MeasureAction measureObject, FeatureClass variantfc, FeatureClass measureEraseFc)
    {
        // Builds a backslash-separated path to the variant class, adding the feature dataset name
        // when the class lives in one, for example <variant gdb>\<dataset>\<class>. Otherwise the
        // path is <variant gdb>\<class>.
        var pathToVariantFeatureClassInGdb = variantfc.GetFeatureDataset() != null
            ? GeodatabaseHelper.GetPathToBaselineDatabase(measure.Variant.Path) + "\\" + variantfc.GetFeatureDataset().GetName()
            : GeodatabaseHelper.GetPathToBaselineDatabase(measure.Variant.Path);
        string outFCLayer = pathToVariantFeatureClassInGdb + "\\" + measureObject.VariantFeatureClassName;

        // If this is an elevationmesh, delete the points under or near the area instead
        if (measure.TerrainPresent && variantfc.GetDefinition().GetShapeType() == ArcGIS.Core.Geometry.GeometryType.Point && measureObject.PartOfTerrain)
        {
            // The terrain elevation model is expected in the same feature dataset as the point
            // class.
            string pathMeasureFeatureClassInGdb = pathToVariantFeatureClassInGdb + "\\" + DataProtocol.Elevationmodel.TerrainElevationmodelName;

            // First delete points that are within the erase polygons
            log.Debug($"  Start of DeleteTerrainPoints on {outFCLayer}");
            // The time and process memory taken here feed only the debug log line after the
            // delete.
            var before = DateTime.Now;
            var memBefore = SystemLogic.GetMemoryProcessMb();

            // The result of this call is not inspected, so this branch always ends with a true
            // return.
            GeoTools.DeleteTerrainPoints(log, pathMeasureFeatureClassInGdb, measureObject.VariantFeatureClassName, measureEraseFc.GetPath().LocalPath);

            var memAfter = SystemLogic.GetMemoryProcessMb();
            log.Debug($"  End of DeleteTerrainPoints. Elapsed: {(DateTime.Now - before).TotalMinutes:#0.#} min. DMem: {memAfter - memBefore:#0} MB, Mem: {memAfter:#0} MB");
        }
        else
        {
            // DebugInfo is stopped on every exit from this branch, including the failure returns,
            // so its timing and memory log is always closed.
            var di = new DebugInfo(log, "DefaultEraseAction");

            // Non-point data goes through erase plus multipart-to-singlepart. The split is needed
            // because an erase can cut one feature into several pieces that are kept as one
            // multipart shape.
            if (variantfc.GetDefinition().GetShapeType() != ArcGIS.Core.Geometry.GeometryType.Point)
            {
                log.Info("Erasing " + variantfc.GetPath().LocalPath + " using a the standard erase function");

                // Both intermediates live in the in-memory workspace, for example
                // memory\temp_roads_erased and memory\temp_roads_single for a class named roads.
                var eraseTempFc = Path.Join("memory", "temp_" + measureObject.VariantFeatureClassName + "_erased");
                var multpartToSingepartTempFc = Path.Join("memory", "temp_" + measureObject.VariantFeatureClassName + "_single");

                var result = GeoTools.Erase(log, variantfc.GetPath().LocalPath, measureEraseFc.GetPath().LocalPath, eraseTempFc);
                if (result.IsFailed)
                {
                    log.Error("Erase operation failed, stopping erase operation");
                    return false;
                }

                log.Info("Erase action finished, now starting multipart to singlepart");
                di.LogMemory();
                var singlepartResult = GeoTools.MultipartToSinglepart(log, eraseTempFc, multpartToSingepartTempFc);
                if (singlepartResult.IsFailed)
                {
                    log.Error("Multipart to singlepart failed, stopping erase operation");
                    // Only the erase output exists at this point, so only it is deleted before
                    // returning false.
                    GeoTools.Delete(log, eraseTempFc);
                    di.Stop();
                    return false;
                }
                // Rows are cleared only after erase and split have both succeeded, so a failure in
                // either leaves the variant's rows as they were. From here on, a failed append is
                // only logged and the method still returns true.
                GeoTools.DeleteRows(log, variantfc.GetPath().LocalPath);

                log.Debug($"Start of appending singleparts to {measureObject.VariantFeatureClassName}, origin: {Path.GetFileName(multpartToSingepartTempFc)}");
                // Appends into outFCLayer, the same class whose rows were just deleted, so the
                // erased singleparts become its entire content.
                var append = GeoTools.Append(log, multpartToSingepartTempFc, outFCLayer, "NO_TEST");
                if (append.IsFailed)
                {
                    log.Error($"Append of {multpartToSingepartTempFc} failed");
                }

                GeoTools.Delete(log, eraseTempFc);
                GeoTools.Delete(log, multpartToSingepartTempFc);
            }
            else
            {
                // The point intermediate is written beside the variant class, not in memory. For a
                // class roads the path is <...>\roads_roads_erase.
                string eraseTempFc = outFCLayer + "_" + measureObject.VariantFeatureClassName + "_erase";
                log.Info("Erasing " + outFCLayer + " (point data)");

                var result = GeoTools.Erase(log, outFCLayer, measureEraseFc.GetPath().LocalPath, eraseTempFc);
                if (result.IsSuccess)
                {
                    // Copies the erased points to the variant class path. A copy failure is
                    // logged, but the method still returns true after the intermediate is deleted.
                    var copyResult = GeoTools.CopyFeatures(log, eraseTempFc, outFCLayer);
                    if (copyResult.IsFailed)
                    {
                        log.Error("Failed to copy erased result, erase failed");
                    }

                    GeoTools.Delete(log, eraseTempFc);
                }
                else
                {
                    log.Error($"Failed to erase {outFCLayer}, erase operation failed");
                    di.Stop();
                    return false;
                }
            }

            // Reached by both non-point and point paths that did not return early.
            di.Stop();
        }
        return true;
    }

    /// <summary>
    /// Per-TYPE erase for routes. Variant rows are split into TYPE 1, 2 and 3 selections, and each
    /// is erased only by erase polygons of the same TYPE. The three parts are merged, and erase
    /// polygons with TYPE null or 0 are applied to the merged result, so they cut every type.
    /// Finally the result is split into singleparts, the variant rows are replaced, and all
    /// intermediates are deleted. Returns false only when the null/0 erase fails; in that case the
    /// variant rows are left untouched.
    /// </summary>
    private static bool EraseTypeDriven(ILog log, Measure measure, MeasureAction measureObject, FeatureClass variantfc, FeatureClass measureEraseFc)
    {
        var pathToVariantFeatureClassInGdb = variantfc.GetFeatureDataset() != null 
            ? GeodatabaseHelper.GetPathToBaselineDatabase(measure.Variant.Path) + "\\" + variantfc.GetFeatureDataset().GetName() 
            : GeodatabaseHelper.GetPathToBaselineDatabase(measure.Variant.Path);
        string outFCLayer = pathToVariantFeatureClassInGdb + "\\" + measureObject.VariantFeatureClassName;
        
        log.Info($"  Start of TYPE-DRIVEN erase (with erase tool) on {outFCLayer}");
        
        string outFCLayerMerge = outFCLayer + "_merge";
        string outFCLayerErase = outFCLayer + "_erase";
        string outFCLayerMultipart = outFCLayer + "_single";
        
        // NULL and 0 are grouped together, so erase polygons with no TYPE act like type 0 and
        // apply to all route types.
        var qf0 = new QueryFilter
        {
            WhereClause = "TYPE IS NULL Or TYPE=0",
        };
        // Each count only decides whether a per-type step and its cleanup run; the counts
        // themselves are not used further.
        var qf0Count = measureEraseFc.GetCount(qf0);
        bool eraseFCTypeNullsExists = qf0Count > 0; 

        var qf1 = new QueryFilter
        {
            WhereClause = "TYPE=1",
        };
        var qf1Count = measureEraseFc.GetCount(qf1);
        bool eraseFCType1Exists = qf1Count > 0;

        var qf2 = new QueryFilter
        {
            WhereClause = "TYPE=2",
        };
        var qf2Count = measureEraseFc.GetCount(qf2);
        bool eraseFCType2Exists = qf2Count > 0;

        var qf3 = new QueryFilter
        {
            WhereClause = "TYPE=3",
        };
        var qf3Count = measureEraseFc.GetCount(qf3);
        bool eraseFCType3Exists = qf3Count > 0;

        // Erase polygon classes are addressed inside the measure's erase_polygons dataset. The
        // suffixes give per-type names such as <measure gdb>\erase_polygons\roads_1 for a class
        // named roads.
        string erasePolPath = $"{GeodatabaseHelper.GetPathToBaselineDatabase(measure.Path)}\\erase_polygons\\{measureObject.MeasureFeatureClassName}";
        string erasePolPath0 = erasePolPath + "_0";
        string erasePolPath1 = erasePolPath + "_1";
        string erasePolPath2 = erasePolPath + "_2";
        string erasePolPath3 = erasePolPath + "_3";

        // GetFileName keeps only the last path component, for example "roads_1", which is the
        // class name the Select calls write to.
        string erasePolFc0 = Path.GetFileName(erasePolPath0);
        string erasePolFc1 = Path.GetFileName(erasePolPath1);
        string erasePolFc2 = Path.GetFileName(erasePolPath2);
        string erasePolFc3 = Path.GetFileName(erasePolPath3);

        // These hold the result of erasing each TYPE selection and are only created when polygons
        // of that TYPE exist.
        string tmpMerge1Fc = outFCLayer + "_erased1";
        string tmpMerge2Fc = outFCLayer + "_erased2";
        string tmpMerge3Fc = outFCLayer + "_erased3";
        
        // Process: TYPE is null or 0 erase polygons ---
        if (eraseFCTypeNullsExists)
        {
            // Copies the null/0 erase polygons into their own "_0" class inside the erase_polygons
            // dataset, to be applied after the merge.
            GeoTools.Select(log, erasePolPath, Path.Join(measure.GdbPath, "erase_polygons", erasePolFc0), qf0.WhereClause);
        }
        else
        {
            log.Debug($"  No Erase polygons found with Type is Null or Type=0 in EraseFC");            
        }
        
        // The TYPE=1 selection of variant rows is always made, even without matching erase
        // polygons, because the merge then uses this unerased selection as the type-1 part.
        string tmpErasePol1 = outFCLayer + "_1";
        string tmpErasePolPath1 = Path.GetFileName(tmpErasePol1);
        GeoTools.Select(log, outFCLayer, Path.Join(pathToVariantFeatureClassInGdb, tmpErasePolPath1), qf1.WhereClause);
        if (eraseFCType1Exists)
        {
            // In the callee's terms, tmpErasePol1 is the input that gets erased and erasePolPath1
            // is the polygon class it is erased with, with the output written to tmpMerge1Fc.
            CopyErasePolygonsAndErasePerType(log, measure, erasePolPath, erasePolFc1, qf1, tmpErasePol1, erasePolPath1, tmpMerge1Fc);
        }
        else
        {
            log.Debug($"  No Erase polygons found with Type=1 in EraseFC");
        }
    
        // Same pattern as TYPE=1: the TYPE=2 rows are always selected and are only erased when
        // type-2 polygons exist.
        string tmpErasePol2 = outFCLayer + "_2";
        string tmpErasePolPath2 = Path.GetFileName(tmpErasePol2);
        GeoTools.Select(log, outFCLayer, Path.Join(pathToVariantFeatureClassInGdb, tmpErasePolPath2), qf2.WhereClause);
        if (eraseFCType2Exists)
        {
            CopyErasePolygonsAndErasePerType(log, measure, erasePolPath, erasePolFc2, qf2, tmpErasePol2, erasePolPath2, tmpMerge2Fc);
        }
        else
        {
            log.Debug($"No Erase polygons found with Type=2 in EraseFC");
        }
        
        // Same pattern for TYPE=3.
        string tmpErasePol3 = outFCLayer + "_3";
        string tmpErasePolPath3 = Path.GetFileName(tmpErasePol3);
        GeoTools.Select(log, outFCLayer, Path.Join(pathToVariantFeatureClassInGdb, tmpErasePolPath3), qf3.WhereClause);

        if (eraseFCType3Exists)
        {
            CopyErasePolygonsAndErasePerType(log, measure, erasePolPath, erasePolFc3, qf3, tmpErasePol3, erasePolPath3, tmpMerge3Fc);
        }
        else
        {
            log.Debug($"  No Erase polygons found with Type=3 in EraseFC");
        }

        // Create the tmp featureclass from which the activevariant featureclass will be erased with outFCLayer       
        outFCLayerMerge = CreateTmpMergedFeatcls(log, eraseFCType1Exists, eraseFCType2Exists, eraseFCType3Exists, 
                                                  tmpMerge1Fc, tmpMerge2Fc, tmpMerge3Fc, 
                                                  tmpErasePol3, tmpErasePol2, tmpErasePol1, 
                                                  outFCLayer, outFCLayerMerge);

        // Variant rows whose TYPE is not 1, 2 or 3 fall into none of the three selections. They
        // only reach the output when no typed polygons exist and the merge falls back to
        // outFCLayer itself.
        var before = DateTime.Now;
        double memBefore = SystemLogic.GetMemoryProcessMb();
        bool typeDrivenEraseFailed = false;

        // The null/0 polygons are applied once to the merged result of all types, writing to the
        // "_erase" class.
        if (eraseFCTypeNullsExists)
        {
            log.Debug($"  Start of TYPE-DRIVEN erase (with erase tool) for FC {erasePolFc0}");
            var eraseResult = GeoTools.Erase(log, outFCLayerMerge, erasePolPath0, outFCLayerErase);
            if (eraseResult.IsFailed)
            {
                log.Error($"Erase of {outFCLayerMerge} failed, rows of {measureObject.VariantFeatureClassName} are kept");
                typeDrivenEraseFailed = true;
            }

            double memAfter = SystemLogic.GetMemoryProcessMb();
            log.Debug($"  End of erase (with erase tool). Elapsed: {(DateTime.Now - before).TotalMinutes:#0.#} min. DMem: {memAfter - memBefore:#0} MB, Mem: {memAfter:#0} MB");
        }
        else
        {
            // With no null/0 polygons, the merge output feeds straight into the split. In the
            // fallback case that output is the variant class itself.
            outFCLayerErase = outFCLayerMerge;
        }

        // Only non-point data is split into singleparts; points cannot be multipart.
        if (variantfc.GetDefinition().GetShapeType() != ArcGIS.Core.Geometry.GeometryType.Point)
        {
            log.Debug($"  Start of MultipartToSinglepart for FC {measureObject.VariantFeatureClassName}");
            before = DateTime.Now;
            memBefore = SystemLogic.GetMemoryProcessMb();

            GeoProcessor.MultipartToSinglepartRepair(log, outFCLayerErase, outFCLayerMultipart);

            double memAfter = SystemLogic.GetMemoryProcessMb();
            log.Debug($"  End of MultipartToSinglepart. Elapsed: {(DateTime.Now - before).TotalMinutes:#0.#} min. DMem: {memAfter - memBefore:#0} MB, Mem: {memAfter:#0} MB");

            // Only intermediates carrying a temporary suffix are deleted. In the fallback,
            // outFCLayerErase is the variant class itself, and this check keeps it from being
            // deleted.
            if (outFCLayerErase.EndsWith("_erase") || outFCLayerErase.EndsWith("_merge"))
            {
                log.Debug($"    Deleting {outFCLayerErase}");
                GeoTools.Delete(log, outFCLayerErase);
            }            
        }
        else
        {
            log.Debug($"  Point FC {measureObject.VariantFeatureClassName} NO MultipartToSinglepart will be performed");
            // For points, the erase or merge output is appended directly.
            outFCLayerMultipart = outFCLayerErase;
        }

        log.Debug($"  Start deleting all rows in destination for FC {measureObject.VariantFeatureClassName}");
        before = DateTime.Now;
        memBefore = SystemLogic.GetMemoryProcessMb();

        // After a failed null/0 erase, neither the delete nor the append below runs, so the
        // variant keeps its original rows.
        if (!typeDrivenEraseFailed)
        {
            GeoTools.DeleteRows(log, variantfc.GetPath().LocalPath);
        }

        double memAfter1 = SystemLogic.GetMemoryProcessMb();
        log.Debug($"  End of deleting rows. Elapsed: {(DateTime.Now - before).TotalMinutes:#0.#} min. DMem: {memAfter1 - memBefore:#0} MB, Mem: {memAfter1:#0} MB");

        log.Debug($"  Start of NEW Copy singleparts to {measureObject.VariantFeatureClassName}");
        int c = 0;
        before = DateTime.Now;
        memBefore = SystemLogic.GetMemoryProcessMb();
        
        // Appends the final result into the variant class whose rows were just deleted. An append
        // failure is only logged and does not change the return value.
        if (!typeDrivenEraseFailed && GeoTools.Append(log, outFCLayerMultipart, outFCLayer, "NO_TEST").IsFailed)
        {
            log.Error($"Append of {outFCLayerMultipart} failed");
        }

        double memAfter2 = SystemLogic.GetMemoryProcessMb();
        log.Debug($"  End of NEW Copy singleparts, {c} rows copied to variant. Elapsed: {(DateTime.Now - before).TotalMinutes:#0.#} min. DMem: {memAfter2 - memBefore:#0} MB, Mem: {memAfter2:#0} MB");

        log.Debug($"  Start of deleting temporary FCs");

        // The three TYPE selections were always created, so they are always deleted, without any
        // condition.
        log.Debug($"    Deleting {tmpErasePol1}");
        GeoTools.Delete(log, tmpErasePol1);
        
        log.Debug($"    Deleting {tmpErasePol2}");
        GeoTools.Delete(log, tmpErasePol2);
        
        log.Debug($"    Deleting {tmpErasePol3}");
        GeoTools.Delete(log, tmpErasePol3);

        // The per-type classes below exist only when the matching polygons existed, so each delete
        // is guarded by the same flag that created them.
        if (eraseFCTypeNullsExists)
        {
            log.Debug($"    Deleting {erasePolPath0}");
            GeoTools.Delete(log, erasePolPath0);
        }

        if (eraseFCType1Exists)
        {
            log.Debug($"    Deleting {erasePolPath1}");
            GeoTools.Delete(log, erasePolPath1);

            log.Debug($"    Deleting {tmpMerge1Fc}");
            GeoTools.Delete(log, tmpMerge1Fc);
        }
        
        if (eraseFCType2Exists)
        {
            log.Debug($"    Deleting {erasePolPath2}");
            GeoTools.Delete(log, erasePolPath2);

            log.Debug($"    Deleting {tmpMerge2Fc}");
            GeoTools.Delete(log, tmpMerge2Fc);
        }

        if (eraseFCType3Exists)
        {
            log.Debug($"    Deleting {erasePolPath3}");
            GeoTools.Delete(log, erasePolPath3);

            log.Debug($"    Deleting {tmpMerge3Fc}");
            GeoTools.Delete(log, tmpMerge3Fc);
        }

        // The merged class exists only when at least one of TYPE 1–3 had polygons. The suffix
        // check is a second guard against deleting the variant class.
        if (eraseFCType1Exists | eraseFCType2Exists | eraseFCType3Exists)
        {
            if (outFCLayerMerge.EndsWith("_merge"))
            {
                log.Debug($"    Deleting {outFCLayerMerge}");
                GeoTools.Delete(log, outFCLayerMerge);   
            }           
        }
        // This can be a "_single", "_erase" or "_merge" intermediate, or, for points in the
        // fallback, the variant class itself. The suffix check deletes only intermediates.
        if (outFCLayerMultipart.EndsWith("_single") || outFCLayerMultipart.EndsWith("_erase") || outFCLayerMultipart.EndsWith("_merge"))
        {
            log.Debug($"    Deleting {outFCLayerMultipart}");
            GeoTools.Delete(log, outFCLayerMultipart);
        }
        
        log.Debug($"  End of deleting temporary FCs");

        log.Info($"  End of TYPE-DRIVEN erase (with erase tool) on {outFCLayer}");
        // Success depends only on the null/0 erase; the per-type Select, Erase and Merge results
        // are not checked.
        return !typeDrivenEraseFailed;
    }

    /// <summary>
    /// Merges three per-type parts into tmpMergedFeatclsPath. For each TYPE that had erase polygons
    /// it uses the erased result, and for the others the plain selection. For example, with only
    /// TYPE 2 required the inputs are [erased2, orig1, orig3]. When no TYPE is required it merges
    /// nothing and returns origFeatClsPath instead, which the caller treats as the unsplit variant
    /// class.
    /// </summary>
    private static string CreateTmpMergedFeatcls(ILog log,
                                                 bool erase1Required, 
                                                 bool erase2Required,
                                                 bool erase3Required, 
                                                 string tmpErasedFeatclsPath1, 
                                                 string tmpErasedFeatclsPath2,
                                                 string tmpErasedFeatclsPath3, 
                                                 string origFeatClsPath3, 
                                                 string origFeatClsPath2, 
                                                 string origFeatClsPath1, 
                                                 string origFeatClsPath, 
                                                 string tmpMergedFeatclsPath)
    {
        // The branches go from most to least specific. Moving a two-flag or one-flag test above
        // the three-flag test would merge an unerased selection where an erased one exists. The
        // non-short-circuit & gives the same result as && for these bools.
        if (erase1Required & erase2Required & erase3Required)
        {
            log.Info($"  Start of TYPE-DRIVEN merge for FCs {Path.GetFileName(tmpErasedFeatclsPath1)}, {Path.GetFileName(tmpErasedFeatclsPath2)}, {Path.GetFileName(tmpErasedFeatclsPath3)}");
            var features = new List<string> { tmpErasedFeatclsPath1, tmpErasedFeatclsPath2, tmpErasedFeatclsPath3 };
            GeoTools.Merge(log, features, tmpMergedFeatclsPath);
        }
        else if (erase1Required & erase2Required)
        {
            log.Info($"  Start of TYPE-DRIVEN merge for FCs {Path.GetFileName(tmpErasedFeatclsPath1)}, {Path.GetFileName(tmpErasedFeatclsPath2)}, {Path.GetFileName(origFeatClsPath3)}");
            var features = new List<string> { tmpErasedFeatclsPath1, tmpErasedFeatclsPath2, origFeatClsPath3 };
            GeoTools.Merge(log, features, tmpMergedFeatclsPath);
        }
        else if (erase1Required & erase3Required)
        {
            log.Info($"  Start of TYPE-DRIVEN merge for FCs {Path.GetFileName(tmpErasedFeatclsPath1)}, {Path.GetFileName(tmpErasedFeatclsPath3)}, {Path.GetFileName(origFeatClsPath2)}");
            var features = new List<string> { tmpErasedFeatclsPath1, tmpErasedFeatclsPath3, origFeatClsPath2 };
            GeoTools.Merge(log, features, tmpMergedFeatclsPath);
        }
        else if (erase2Required & erase3Required)
        {
            log.Info($"  Start of TYPE-DRIVEN merge for FCs {Path.GetFileName(tmpErasedFeatclsPath2)}, {Path.GetFileName(tmpErasedFeatclsPath3)}, {Path.GetFileName(origFeatClsPath1)}");
            var features = new List<string> { tmpErasedFeatclsPath2, tmpErasedFeatclsPath3, origFeatClsPath1 };
            GeoTools.Merge(log, features, tmpMergedFeatclsPath);
        }
        else if (erase1Required)
        {
            log.Info($"  Start of TYPE-DRIVEN merge for FCs {Path.GetFileName(origFeatClsPath2)}, {Path.GetFileName(tmpErasedFeatclsPath1)}, {Path.GetFileName(origFeatClsPath3)}");
            var features = new List<string> { tmpErasedFeatclsPath1, origFeatClsPath2, origFeatClsPath3 };
            GeoTools.Merge(log, features, tmpMergedFeatclsPath);
        }
        else if (erase2Required)
        {
            log.Info($"  Start of TYPE-DRIVEN merge for FCs {Path.GetFileName(tmpErasedFeatclsPath2)}, {Path.GetFileName(origFeatClsPath1)}, {Path.GetFileName(origFeatClsPath3)}");
            var features = new List<string> { tmpErasedFeatclsPath2, origFeatClsPath1, origFeatClsPath3 };
            GeoTools.Merge(log, features, tmpMergedFeatclsPath);
        }
        else if (erase3Required)
        {
            log.Info($"  Start of TYPE-DRIVEN merge for FCs {Path.GetFileName(tmpErasedFeatclsPath3)}, {Path.GetFileName(origFeatClsPath1)}, {Path.GetFileName(origFeatClsPath2)}");
            var features = new List<string> { tmpErasedFeatclsPath3, origFeatClsPath1, origFeatClsPath2 };
            GeoTools.Merge(log, features, tmpMergedFeatclsPath);
        }
        else
        {
            // Nothing was merged, so the caller continues with the whole variant class as its
            // input.
            log.Warn($"  No Erase polygons found of Type=1,Type=2 nor Type=3 in EraseFC, IS THE INPUT DATA CORRECT?");
            tmpMergedFeatclsPath = origFeatClsPath;
        }

        return tmpMergedFeatclsPath;
    }

    /// <summary>
    /// Selects the erase polygons of one TYPE from the measure's erase class into
    /// erase_polygons\&lt;tmpErasePolX&gt;, then erases that TYPE's variant selection
    /// (origFeatClsPathX) with the polygon class at tmpErasePolXPath, writing to
    /// tmpErasedFeatclsPathX. The caller passes the path of the class this select writes as
    /// tmpErasePolXPath. Neither the select nor the erase result is checked here.
    /// </summary>
    private static void CopyErasePolygonsAndErasePerType(ILog log,
                                                         Measure measure, 
                                                         string eraseFcPath,
                                                         string tmpErasePolX,
                                                         QueryFilter queryFilterX,
                                                         string origFeatClsPathX,
                                                         string tmpErasePolXPath,
                                                         string tmpErasedFeatclsPathX)
    {
        GeoTools.Select(log, eraseFcPath, Path.Join(GeodatabaseHelper.GetPathToBaselineDatabase(measure.Path), "erase_polygons", tmpErasePolX), queryFilterX.WhereClause);
        log.Info($"  Start of TYPE-DRIVEN erase (with erase tool) with {tmpErasePolX} FC on {Path.GetFileName(origFeatClsPathX)}");
        GeoTools.Erase(log, origFeatClsPathX, tmpErasePolXPath, tmpErasedFeatclsPathX);
        log.Debug($"  End of erase (with erase tool)");
    }
}
