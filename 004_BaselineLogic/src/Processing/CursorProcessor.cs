/*
 * Static helpers that run bulk edits on ArcGIS Pro geodatabase tables and feature classes. They
 * save or discard project edits, delete event records whose location check failed, append rows in
 * batches, delete every row of a table, and append only features not already present in a target.
 * Edits go through an EditOperation, either as a callback or as queued deletes. Unless a caller
 * opts out, each operation is then committed with SaveCurrentAsync. AppendAsync calls
 * AppendBatchAsync repeatedly with one shared read cursor, so each batch resumes where the
 * previous one stopped. Most methods report failure through a false or -1 result and log messages
 * rather than by throwing.
 */
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Core;
using ArcGIS.Desktop.Editing;
using ArcGIS.Desktop.Mapping;
using Baseline.Logic.Extensions;
using Baseline.Logic.Util;
using log4net;

namespace Baseline.Logic.Processing
{
    public static class CursorProcessor
    {

        #region Project methods
        /// <summary>
        /// Performs a save operation on the current project (using <see cref="Project.SaveEditsAsync"/>)
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public static async Task<bool> SaveCurrentAsync(ILog log)
        {
            log.Info("Saving edits...");
            if (!await Project.Current.SaveEditsAsync())
            {
                log.Error("Failed to save edits");
                return false;
            }
            log.Info("Saved edits");
            return true;
        }

        /// <inheritdoc cref="Project.DiscardEditsAsync()"/>
        public static async Task<bool> DiscardEditsAsync(ILog log)
        {
            // When the project has no pending edits, nothing is discarded and the result is still
            // true. Only a failed discard returns false.
            if (Project.Current.HasEdits)
            {
                log.Info("Discarding edits...");
                if (!await Project.Current.DiscardEditsAsync())
                {
                    log.Error("Failed to discard edits");
                    return false;
                }

                log.Info("Discared edits");
                return true;
            }

            log.Info("No edits to be discarded");
            return true;
        }
        #endregion

        /// <summary>
        /// Deletes any records that are errors in the supplied records
        /// </summary>
        /// <param name="log"></param>
        /// <param name="routeGeodatabase"></param>
        /// <param name="routeFcName">The name of the route-featureclass to perform error checking on</param>
        /// <param name="eventGeodatabase"></param>
        /// <param name="eventTableName"></param>
        /// <param name="isAppend"></param>
        /// <returns>The amount of records that were deleted, or -1 if an error occured.</returns>
        public static int DeleteNonMatchingEventRecords(ILog log, Geodatabase routeGeodatabase, string routeFcName, Geodatabase eventGeodatabase, string eventTableName, bool isAppend = false)
        {
            log.Info("Deleting non matching event records");
            // The isAppend flag is part of the name, so the two modes use separate layers. For a
            // table "Events" this gives "Events_layer_True" or "Events_layer_False".
            string layerName = $"{eventTableName}_layer_{isAppend}";

            // A layer left over from an earlier run under the same name is removed first, so the
            // layer lookup after creation finds the freshly built layer.
            var layer = Helpers.MapHelper.GetLayer<FeatureLayer>(layerName);
            if (layer != null)
            {
                MapView.Active.Map.RemoveLayer(layer);
            }

            using (var routeFc = routeGeodatabase.OpenIfContains<FeatureClass>(routeFcName))
            {
                if (routeFc == null)
                {
                    log.Error("Route feature class not found, failed to delete non matching records");
                    return 0;
                }

                // The event properties string has the form "<route id field> POINT <measure
                // field>". It uses the route feature class field names for the event table too, so
                // the event table must carry fields with the same names.
                var layerResult = GeoTools.MakeRouteEventLayer(log, routeFc.GetPath().LocalPath,
                                                               Protocol.DataProtocol.RouteFeatClsProps.RouteIdFieldName,
                                                               Path.Join(eventGeodatabase.GetPath().LocalPath, eventTableName),
                                                               $"{Protocol.DataProtocol.RouteFeatClsProps.RouteIdFieldName} POINT {Protocol.DataProtocol.RouteFeatClsProps.MeasureFieldName}",
                                                               layerName,
                                                               true);
                if (layerResult.IsFailed)
                {
                    log.Error("Failed to create event layer, could not delete non-matching records");
                    return -1;
                }

                // The created layer is looked up again by name in the active map, because only the
                // map layer is searched below.
                var eventLayer = Helpers.MapHelper.GetLayer<FeatureLayer>(layerName);

                if (eventLayer != null)
                {
                    var eventFilter = new QueryFilter();
                    // Selects every event whose LOC_ERROR value is anything other than 'NO ERROR',
                    // i.e. events that could not be located on a route.
                    eventFilter.WhereClause = "LOC_ERROR <> 'NO ERROR'";
                    // Object IDs are collected as strings so they can be joined directly into an
                    // IN clause.
                    var oidValues = new List<string>();
                    try
                    {
                        using (var filterResults = eventLayer.Search(eventFilter))
                        {
                            while (filterResults.MoveNext())
                            {
                                if (filterResults.Current is Feature feature)
                                {
                                    oidValues.Add(feature.GetObjectID().ToString());
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Failed to retrieve non matching features");
                        log.Error(ex);

                        GeoProcessor.RemoveLayerFromMap(layerName);
                        return -1;
                    }

                    // Nothing is deleted when no event failed to locate, and the temporary layer
                    // is still removed.
                    if(oidValues.Count == 0)
                    {
                        log.Info("0 features removed from " + eventTableName);
                        GeoProcessor.RemoveLayerFromMap(layerName);
                        return 0;
                    }

                    // Worked example: object IDs 3, 7 and 12 give "3,7,12" and a where clause
                    // "OBJECTID IN (3,7,12)", using whatever name the table's object ID field has.
                    // This assumes the layer's object IDs match the row IDs in the underlying
                    // event table.
                    var oidString = string.Join(",", oidValues.ToArray());

                    var eventTable = eventGeodatabase.OpenDataset<Table>(eventTableName);
                    var queryFilter = new QueryFilter();
                    queryFilter.WhereClause = eventTable.GetDefinition().GetObjectIDField() + " IN (" + oidString + ")";
                    // Rows are deleted straight on the table, outside any EditOperation, and this
                    // call is not wrapped in the try block above.
                    eventTable.DeleteRows(queryFilter);

                    GeoProcessor.RemoveLayerFromMap(layerName);
                    return oidValues.Count;
                }
                else
                {
                    log.Error("Failed to delete matching records, event layer could not be found");
                    GeoProcessor.RemoveLayerFromMap(layerName);
                    return -1;
                }
            }
        }

        /// <summary>
        /// Appends all rows of the <paramref name="inputTable"/> to the <paramref name="outputTable"/> in batches
        /// </summary>
        /// <param name="log"></param>
        /// <param name="inputTable">The (opened) input <see cref="Table"/></param>
        /// <param name="outputTable">The (opened) <see cref="Table"/></param>
        /// <remarks>Wrapper method for easier use</remarks>
        public static async Task<bool> AppendAsync(ILog log, Table inputTable, Table outputTable)
        {
            // An empty input returns true immediately, so no cursor or edit operation is created.
            long inputCount = inputTable.GetCount();
            if (inputCount == 0)
            {
                log.Info("Nothing to append, input table is empty");
                return true;
            }

            var debug = new Util.DebugInfo(log, "Append operation");

            // Only fields that exist and are editable in both tables are copied. Any other input
            // field is left unset in the output rows.
            var matchingFields = GeoProcessor.GetMatchingEditableFields(inputTable, outputTable);

            log.Info("Appending with the following fields: " + string.Join(", ", matchingFields));

            // One cursor serves every batch. Each AppendBatchAsync call continues reading where
            // the previous one stopped, so the cursor must stay open until the loop ends.
            var rowCursor = inputTable.Search();
            try
            {
                // processedCount actually counts the rows still to append. Worked example:
                // 1,200,000 input rows with batches of 500,000 take three passes: 500,000, then
                // 500,000, then 200,000, leaving 0.
                long processedCount = inputCount;
                while (processedCount > 0)
                {
                    // Each batch copies at most 500,000 rows and flushes the insert cursor every
                    // 50,000 rows. Each batch is saved to the project before the next one starts.
                    long appended = await AppendBatchAsync(log, debug, rowCursor, 500000, 50000, inputTable, outputTable, matchingFields);

                    // A batch of 0 means the cursor ran out before the expected count was reached.
                    // A negative value means the batch failed and was undone. Either ends the loop
                    // with rows still outstanding.
                    if (appended <= 0)
                    {
                        log.Error(appended == 0 ? "Nothing more to append, some features might not have been appended correctly, stopping operation" : "Append failed with an error, stopping operation");
                        break;
                    }
                    else
                    {
                        processedCount -= appended;
                        log.Info($"Appended {inputCount - processedCount}/{inputCount} features (duration: {debug.GetDuration()}");
                    }
                }

                // Any remaining count, whether from an early stop or an error, makes the whole
                // append report failure. Batches that were already saved stay in the output.
                if (processedCount > 0)
                {
                    log.Error($"Append operation failed, not all features were succesfully appended to {outputTable.GetName()} ({inputCount - processedCount}/{inputCount})");
                    return false;
                }

                log.Info($"Succesfully appended {inputCount - processedCount}/{inputCount} features to {outputTable.GetName()}");
                return true;
            }
            finally
            {
                rowCursor?.Dispose();
            }
        }

        /// <summary>
        /// Appends rows from a <see cref="RowCursor"/> to the output <see cref="Table"/>
        /// </summary>
        /// <param name="log"></param>
        /// <param name="debug"></param>
        /// <param name="rowCursor"></param>
        /// <param name="batchSize">The maximum amount of rows to append in this batch</param>
        /// <param name="flushSize">The amount of rows after which the insert cursor is flushed</param>
        /// <param name="inputTable"></param>
        /// <param name="outputTable">The target to append the data to</param>
        /// <param name="fields">Fields that match between the input and <paramref name="outputTable"/>, to use when appending</param>
        /// <returns>The amount of features succesfully appended, or -1 when an error occurs</returns>
        public static async Task<long> AppendBatchAsync(ILog log, DebugInfo debug, RowCursor rowCursor, int batchSize, int flushSize, Table inputTable, Table outputTable, IEnumerable<string> fields)
        {
            // Set inside the callback through the closure. It stays -1 if the callback never
            // reaches the end of its loop, for example when it aborts.
            long appendedCount = -1;
            var editOperation = new EditOperation()
            {
                Name = "AppendOperation"
            };

            // The callback runs when ExecuteAsync is called, not here. The outputTable argument
            // registers the table the callback edits.
            editOperation.Callback(context =>
            {
                long count = 0;
                // The insert cursor and row buffer are created once per batch. The buffer is
                // reused for every row, with its matched fields overwritten before each insert.
                using (InsertCursor insertCursor = outputTable.CreateInsertCursor())
                using (RowBuffer rowBuffer = outputTable.CreateRowBuffer())
                {
                    try
                    {
                        while (rowCursor.MoveNext())
                        {
                            var currentRow = rowCursor.Current;
                            if (currentRow != null)
                            {
                                foreach (string field in fields)
                                {
                                    rowBuffer[field] = currentRow[field];
                                }

                                insertCursor.Insert(rowBuffer);
                                count++;

                                // With a flush size of 50,000, flushes happen after rows 50,000,
                                // 100,000, and so on, plus once more after the loop.
                                if (count % flushSize == 0)
                                {
                                    insertCursor.Flush();
                                    log.Debug($"Appended {count} features. Time: {debug.GetDuration()} ({debug.GetMemory()})");
                                }

                                // The row that reaches batchSize is inserted before the loop
                                // breaks, so the next batch starts from the row after it.
                                if (count >= batchSize)
                                    break;
                            }
                        }

                        insertCursor.Flush();
                        log.Debug($"Finished batch, appended {count} features. Time: {debug.GetDuration()} ({debug.GetMemory()})");

                        appendedCount = count;
                        log.Debug(editOperation.ProgressMessage);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Failed to append, an error occured while appending the features");
                        log.Error(ex);
                        appendedCount = -1;
                        // Aborting makes ExecuteAsync report failure, which sends control to the
                        // undo branch below.
                        context.Abort(ex.Message);
                    }
                }
            }, outputTable);


            if (await editOperation.ExecuteAsync())
            {
                log.Info("Batch edit operation succeeded, saving edits");
                // Each batch is saved on its own, so a later failing batch does not roll back
                // earlier saved batches.
                if (await SaveCurrentAsync(log))
                {
                    return appendedCount;
                }
                else
                {
                    log.Error("Failed to save edits, append operation failed (undoing edits)");
                    log.Error(editOperation.ErrorMessage);
                    // If saving fails, the batch that was just executed is undone, and -1 tells
                    // AppendAsync to stop.
                    await editOperation.UndoAsync();
                    return -1;
                }
            }
            else
            {
                log.Error("Edit operation failed, failed to append data (undoing edits)");
                log.Error(editOperation.ErrorMessage);
                await editOperation.UndoAsync();

                return -1;
            }
        }

        /// <summary>
        /// Deletes all features found within the supplied <paramref name="inputFeatureClass"/>
        /// </summary>
        /// <param name="log"></param>
        /// <param name="inputFeatureClass"></param>
        /// <returns></returns>
        public static async Task<bool> DeleteFeaturesAsync(ILog log, Table inputFeatureClass, bool skipSave = false)
        {
            var debug = new Util.DebugInfo(log, "Delete operation");
            log.Info($"Deleting {inputFeatureClass.GetCount()} features from {inputFeatureClass.GetName()}");

            int flushSize = 50000;

            try
            {
                var deleteOperation = new EditOperation
                {
                    Name = "DeleteFeatures"
                };

                using (RowCursor rowCursor = inputFeatureClass.Search())
                {
                    int count = 0;
                    while (rowCursor.MoveNext())
                    {
                        Row row = rowCursor.Current;
                        if (row != null)
                        {
                            deleteOperation.Delete(row);

                            // The post-increment tests the count before it is raised. Progress is
                            // therefore logged on the first row (count 0 becomes 1), then after
                            // rows 50,001, 100,001, and so on. This only affects logging, since no
                            // flush happens here.
                            if (count++ % flushSize == 0)
                            {
                                log.Debug($"Deleted {count} features... (duration: {debug.GetDuration()}");
                                debug.LogMemory();
                            }
                        }
                    }

                    // The save below runs before the result of the execute is checked. A failed
                    // save returns false whatever the delete result was.
                    bool result = await deleteOperation.ExecuteAsync();
                    if (!skipSave)
                    {
                        if (!await SaveCurrentAsync(log))
                        {
                            return false;
                        }
                    }

                    if (result)
                    {
                        log.Info("Deleted features");
                        return true;
                    }

                    log.Error("Failed to delete features");
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to delete features with error");
                log.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Gets features from input featureclass, checks if existing, if not, append.  
        /// </summary>
        /// <param name="log"></param>
        /// <param name="inputFeatureclassPath"></param>
        /// <param name="targetFeatureClassPath"></param>
        /// <param name="skipSave"></param>
        /// <returns>True if succesfully done </returns>
        public static async Task<bool> AppendSeperateFeaturesAsync(ILog log, string inputFeatureclassPath, string targetFeatureClassPath, bool skipSave = false)
        {

            using (var inputFeatureClass = Helpers.DatasetHelper.OpenFromPath<FeatureClass>(inputFeatureclassPath))
            using (var outputFeatureClass = Helpers.DatasetHelper.OpenFromPath<FeatureClass>(targetFeatureClassPath))
            {
                if (inputFeatureClass == null || outputFeatureClass == null)
                {
                    log.Error("Input data is could not be found, failed to append");
                    return false;
                }

                var debug = new Util.DebugInfo(log, "Append operation");

                log.Info($"Appending {inputFeatureClass.GetCount()} features from {inputFeatureClass.GetName()} to {outputFeatureClass.GetName()}");
                // Here batchSize only controls how often progress is logged and the insert cursor
                // is flushed. It does not split the operation into separate edits.
                int batchSize = 50000;

                var matchingFields = GeoProcessor.GetMatchingEditableFields(inputFeatureClass, outputFeatureClass);
                log.Info("Found the following matching fields: " + string.Join(",", matchingFields));

                // Input fields that are not copied are only reported as a warning. The append
                // still goes ahead.
                var missingFields = inputFeatureClass.GetDefinition().GetFields().Select(item => item.Name).Where(name => !matchingFields.Contains(name));

                if (missingFields.Any())
                {
                    log.Warn("The following fields are missing or not editable in the output table: " + string.Join(", ", missingFields));
                }

                try
                {
                    var editOperation = new EditOperation()
                    {
                        Name = "AppendFeatures"
                    };
                    editOperation.Callback(context =>
                    {
                        int count = 0;
                        using (var rowCursor = inputFeatureClass.Search())
                        using (var insertCursor = outputFeatureClass.CreateInsertCursor())
                        {
                            // One filter is reused for every input feature, with its geometry
                            // replaced each time.
                            var spatialQueryFilter = new SpatialQueryFilter();
                            // A target feature counts as already present when it matches the input
                            // shape under the Contains relationship. Duplicates are found by
                            // geometry only, not by attribute values.
                            spatialQueryFilter.SpatialRelationship = SpatialRelationship.Contains;

                            while (rowCursor.MoveNext())
                            {
                                if (rowCursor.Current is Feature otherFeature)
                                {
                                    spatialQueryFilter.FilterGeometry = otherFeature.GetShape();
                                    // Every input feature costs one search against the output
                                    // feature class. Rows inserted earlier in this same callback
                                    // may not be seen until a flush.
                                    if (!HasFeature(outputFeatureClass, spatialQueryFilter))
                                    {
                                        // A new row buffer is created and disposed for each
                                        // inserted feature.
                                        RowBuffer rowBuffer = outputFeatureClass.CreateRowBuffer();

                                        foreach(string fieldName in matchingFields)
                                        {
                                            rowBuffer[fieldName] = rowCursor.Current[fieldName];
                                        }

                                        insertCursor.Insert(rowBuffer);
                                        rowBuffer.Dispose();

                                        // Uses the same post-increment test as in
                                        // DeleteFeaturesAsync: flush and log happen on the first
                                        // insert, then after inserts 50,001, 100,001, and so on.
                                        if (count++ % batchSize == 0)
                                        {
                                            log.Debug($"Appended {count} features... (duration: {debug.GetDuration()}");
                                            debug.LogMemory();
                                            insertCursor.Flush();
                                        }

                                    }
                                }
                            }
                            insertCursor.Flush();
                        }
                    }, outputFeatureClass, inputFeatureClass);

                    // The callback does not catch its own exceptions. Errors raised inside it
                    // surface through this result or through the surrounding catch.
                    bool result = await editOperation.ExecuteAsync();
                    if (!skipSave)
                    {
                        if (!await SaveCurrentAsync(log))
                        {
                            return false;
                        }
                    }

                    if (result)
                    {
                        log.Info("Appended features to " + outputFeatureClass.GetName());
                        debug.Stop();
                        return true;
                    }

                    log.Info("Failed to append features to " + outputFeatureClass.GetName());
                    debug.Stop();
                    return false;
                }
                catch (Exception ex)
                {
                    log.Error("Failed to append features");
                    log.Error(ex.ToString());
                    debug.Stop();
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks if specified model contains any features with the specified <paramref name="query"/>
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static bool HasFeature(FeatureClass featureClass, QueryFilter query)
        {
            using (var rows = featureClass.Search(query))
            {
                if (rows != null)
                {
                    if (rows.MoveNext())
                        return true;
                }
            }
            return false;
        }
    }
}
