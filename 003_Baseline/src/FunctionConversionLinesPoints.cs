/*
 * Converts selected route feature classes and their point event tables in the active baseline
 * geodatabase, one dataset pair per entry in a list built from the UI choices. Execute runs the
 * steps in a fixed order: backup copies, explode multipart routes, delete events that could not be
 * located, merge routes that share a NUMMER, optional renumbering, and finally the conversion. The
 * merge step dissolves duplicate-numbered routes in memory, gives merged lines new measures and
 * moves their events onto them with TransformRouteEvents. The conversion loads events and route
 * vertices into ElevationRoute objects, adds missing vertices, folds events on the same measure,
 * inserts vertex events with interpolated or copied values, and moves routes still holding -999
 * values into *_IncorrectElevation copies. Each step works dataset by dataset, and most steps log
 * a missing dataset and go on to the next one.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Baseline
{
    /// <summary>
    /// Functionality to convert routes and events on different levels.
    /// - renumber: makes route numbers unique
    /// - conversion: Build route netwerk and add events/attributes. Among other things this tool sets measures,
    ///   adds vertices if needed, interpolates values 
    /// </summary>
    public class FunctionConversionLinesPoints : BaselineFunction
    {
        /// <summary>
        /// One entry per dataset key whose value was true in the UI dictionary, each pairing a
        /// route feature class with its event table and a set of field flags; every step in Execute
        /// loops over this list in the same order.
        /// </summary>
        private List<ConversionLinePointDatasetProperties> datasetPropertiesList;
        /// <summary>
        /// Marker for a missing or not yet known value: fields a dataset lacks are read as this
        /// value, new vertex events start with it in every attribute, and CheckResults moves out
        /// every route whose events still hold it in a checked field.
        /// </summary>
        private const double DummyValue = -999.0;
        /// <summary>
        /// Read from the "conversion" key; enables the backup, explode, unlocated-event deletion,
        /// merge and final conversion steps.
        /// </summary>
        private readonly bool optionConversion;
        /// <summary>
        /// Read from the "renumber" key; enables RenumberLinesPoints, which Execute runs between
        /// the merge and the conversion.
        /// </summary>
        private readonly bool optionRenumber;
        /// <summary>
        /// Distance within which two measures count as the same place: used to match events to
        /// events or vertices, for the renumber range check, for the vertex hit test in
        /// AddVertices, for the monotonicity lists of the merge step and for comparing heights in
        /// CorrectDoubleMeasure.
        /// </summary>
        private const double Tolerance = 0.001;
        /// <summary>
        /// Finer threshold than Tolerance, used where measures must be practically equal: marking
        /// the first and last events of a route, spotting events on one measure in AddDummyEvents
        /// and telling old measures apart in DetermineEventsToFlip.
        /// </summary>
        private const double Resolution = 0.0001;

        /// <summary>
        /// Read-only view of the same list the constructor builds.
        /// </summary>
        private List<ConversionLinePointDatasetProperties> DatasetPropertiesList
        {
            get { return datasetPropertiesList; }
        }

        /// <summary>
        /// Expects uiResults to be a Dictionary&lt;string, bool&gt; holding the keys "conversion"
        /// and "renumber" plus any dataset keys; a missing option key throws KeyNotFoundException
        /// from the indexer, and any other object type becomes null through the as cast, so the
        /// dataset loop fails.
        /// </summary>
        public FunctionConversionLinesPoints(object uiResults) : base("Function Conversion of lines and points", 0)
        {
            // The option keys match no case in the dataset switch, so only dataset keys set to
            // true produce entries.
            datasetPropertiesList = GetConversionLinePointDatasetPropertiesList(uiResults as Dictionary<string, bool>);
            optionConversion = (uiResults as Dictionary<string, bool>)["conversion"];
            optionRenumber = (uiResults as Dictionary<string, bool>)["renumber"];

            // Example: conversion on with three datasets adds 3 + 5 = 8 progress steps to the
            // total.
            if (optionConversion)
            {
                // Renumber + separate Progress step for backup + 1 for each featureclass + 3 extra
                ProgressSteps += datasetPropertiesList.Count + 5;
            }

            // Renumbering adds one step, whether or not conversion is also on.
            if (optionRenumber)
            {
                // 1 renumber step
                ProgressSteps++;
            }
        }

        /// <summary>
        /// Runs the selected steps in a fixed order on one shared workspace. The renumber pass
        /// comes after the merge, so duplicate numbers are left only on records that could not be
        /// merged, and before the conversion, so the conversion groups events by the new numbers.
        /// Nothing is logged or changed when no dataset was selected.
        /// </summary>
        public override void Execute()
        {
            if (datasetPropertiesList.Count == 0)
                return;

            // First progress tick, given before any work.
            if (ProgressUpdate != null)
                ProgressUpdate(Progress++);

            // The function log is opened under this class's name in the variant's log folder;
            // FinishFunctionLogger at the end is only reached when no step threw.
            baseline.Log.ActivateFunctionLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, GeoDatabaseHelper.LogPath(settings.ActiveVariant));
            baseline.Log.Info(EnumLogType.Function, String.Format("Function activated at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));

            // Opened once and handed to every step; CheckResults opens its own handle to the same
            // variant geodatabase.
            IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant);

            if (optionConversion)
            {
                // Backup runs before any edit, so the *_orig copies hold the data as it was before
                // this run.
                Backup(workspace);
                if (ProgressUpdate != null)
                    ProgressUpdate(Progress++);
                // Explodes before merging, so the dissolve and the record counts of the merge step
                // work on single-part records.
                MultipartToSinglepart(workspace);
                if (ProgressUpdate != null)
                    ProgressUpdate(Progress++);
                // Removes events the route event layer could not place before they are transformed
                // or converted.
                DeleteUnalocatedEvents(workspace);
                if (ProgressUpdate != null)
                    ProgressUpdate(Progress++);
                // Joins touching routes that share a NUMMER and moves their events onto the joined
                // lines.
                MergeAdjacentRoutes(workspace);
                if (ProgressUpdate != null)
                    ProgressUpdate(Progress++);
            }

            if (optionRenumber)
            {
                // false means every record with the same old number gets the same new number.
                RenumberLinesPoints(workspace, false);
                if (ProgressUpdate != null)
                    ProgressUpdate(Progress++);
            }

            if (optionConversion)
            {
                // Runs last, so events are grouped by the numbers left by the renumber pass.
                ConversionLinesPoints(workspace);
                if (ProgressUpdate != null)
                    ProgressUpdate(Progress++);
            }

            // Refreshes the map's table of contents so the layers show the rewritten data.
            baseline.MapHelper.RefreshContentsView();

            baseline.Log.Info(EnumLogType.Function, String.Format("Function successfully finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            baseline.Log.FinishFunctionLogger();
        }

        /// <summary>
        /// Copies each existing route feature class to &lt;Name&gt;_orig inside its feature dataset
        /// and its event table to &lt;Name&gt;_orig at the workspace root. The event table is
        /// copied only when its route feature class exists, and missing route feature classes are
        /// skipped without a log entry.
        /// </summary>
        private void Backup(IWorkspace workspace)
        {
            if (datasetPropertiesList.Count == 0)
                return;

            foreach (ConversionLinePointDatasetProperties datasetProperties in datasetPropertiesList)
            {
                if (FeatureClassHelper.ExistsFeatureClass(workspace, datasetProperties.RouteDatasetProperties.Name))
                {
                    // The feature class copy is addressed as FeatureDataset/Name_orig so it lands
                    // in the same feature dataset; the table copy has no prefix.
                    string originalFeatureclassName = datasetProperties.RouteDatasetProperties.FeatureDatasetName + "/" + datasetProperties.RouteDatasetProperties.Name + "_orig";
                    FeatureClassHelper.CopyFeatureClass(workspace, datasetProperties.RouteDatasetProperties.Name, originalFeatureclassName);
                    string originalEventtableName = datasetProperties.EventDatasetProperties.Name + "_orig";
                    TableHelper.CopyTable(workspace, datasetProperties.EventDatasetProperties.Name, workspace, originalEventtableName);
                }
            }

            baseline.Log.Info(EnumLogType.Function, "Backup created for route featureclasses and event tables (*_orig). Any existing data is overwritten.");
        }

        /// <summary>
        /// Replaces each route feature class by a single-part version in three geoprocessing calls:
        /// explode into &lt;Name&gt;_single in the same feature dataset, delete the original, then
        /// rename the copy back to the original name. Later steps therefore open single-part data
        /// under the unchanged name.
        /// </summary>
        private void MultipartToSinglepart(IWorkspace workspace)
        {
            baseline.Log.Info(EnumLogType.Function, "Exploding multipart routes to singlepart...");
            foreach (ConversionLinePointDatasetProperties datasetProperties in datasetPropertiesList)
            {
                if (!FeatureClassHelper.ExistsFeatureClass(workspace, datasetProperties.RouteDatasetProperties.Name))
                {
                    baseline.Log.Error(EnumLogType.Function, String.Format(Localization.Baseline_Core.ErrorOpenDataset, datasetProperties.RouteDatasetProperties.Name));
                    continue;
                }
                baseline.GeoProcessor.MultipartToSinglepart(baseline.Log, workspace.PathName + "\\" + datasetProperties.RouteDatasetProperties.Name, workspace.PathName + "\\" + datasetProperties.RouteDatasetProperties.FeatureDatasetName + "\\" + datasetProperties.RouteDatasetProperties.Name + "_single");
                baseline.GeoProcessor.Delete(workspace.PathName + "\\" + datasetProperties.RouteDatasetProperties.Name);
                baseline.GeoProcessor.Rename(workspace.PathName + "\\" + datasetProperties.RouteDatasetProperties.Name + "_single", workspace.PathName + "\\" + datasetProperties.RouteDatasetProperties.FeatureDatasetName + "\\" + datasetProperties.RouteDatasetProperties.Name);
            }
        }

        /// <summary>
        /// For each dataset, opens the route event layer built from the routes and the event table,
        /// selects events whose LOC_ERROR is not 'NO ERROR', copies those rows to
        /// &lt;EventName&gt;_Unlocated and deletes them from the event table. The OIDs taken from
        /// the layer selection are used directly in a where clause on the event table.
        /// </summary>
        private void DeleteUnalocatedEvents(IWorkspace workspace)
        {
            baseline.Log.Info(EnumLogType.Function, "Deleting unalocated events...");
            foreach (ConversionLinePointDatasetProperties datasetProperties in datasetPropertiesList)
            {
                IFeatureClass eventFeatureclass = FeatureClassHelper.OpenRoutePointEventFeatureClass(workspace, datasetProperties.RouteDatasetProperties.Name, workspace, datasetProperties.EventDatasetProperties.Name);
                if (eventFeatureclass == null)
                {
                    baseline.Log.Error(EnumLogType.Function, String.Format(Localization.Baseline_Core.ErrorOpenDataset, datasetProperties.EventDatasetProperties.Name));
                    continue;
                }

                IQueryFilter queryFilter = new QueryFilterClass();
                // LOC_ERROR is the location result field of the route event layer; 'NO ERROR'
                // marks events placed on a route.
                queryFilter.WhereClause = "LOC_ERROR <> 'NO ERROR'";
                // An ID-set selection holds only OIDs, which is all the loop below needs.
                ISelectionSet selection = eventFeatureclass.Select(queryFilter, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, null);
                ITable eventTableSelection = TableHelper.OpenTable(workspace, datasetProperties.EventDatasetProperties.Name);
                CommaDelimitedStringCollection oidSelection = new CommaDelimitedStringCollection();
                IEnumIDs enumIds = selection.IDs;
                int oid = enumIds.Next();
                // IEnumIDs.Next returns -1 once all IDs have been read.
                while (oid != -1)
                {
                    oidSelection.Add(oid.ToString(baseline.CustomCultureInfo));
                    oid = enumIds.Next();
                }
                // When every event was located, no backup table is written and nothing is deleted.
                if (oidSelection.Count != 0)
                {
                    // Example: OIDs 4 and 9 give "OBJECTID in (4,9)" when the OID field is
                    // OBJECTID, since the collection prints its items joined by commas.
                    string whereClause = eventTableSelection.OIDFieldName + " in (" + oidSelection + ")";

                    // Backup
                    baseline.GeoProcessor.CopyRows(workspace.PathName + "\\" + datasetProperties.EventDatasetProperties.Name, workspace.PathName + "\\", datasetProperties.EventDatasetProperties.Name + "_Unlocated", whereClause);

                    // The same where clause deletes exactly the rows just copied to the _Unlocated
                    // table.
                    IQueryFilter qf = new QueryFilterClass();
                    qf.WhereClause = whereClause;
                    eventTableSelection.DeleteSearchedRows(qf);
                }
            }
        }

        /// <summary>
        /// For each route feature class, finds NUMMER values used by more than one record and
        /// dissolves those records by NUMMER into single-part lines, joining parts that touch. Only
        /// outputs built from two or more records count as merged; they get fresh measures and the
        /// events of their source records are moved onto them with TransformRouteEvents. The merged
        /// lines and events then replace the source records and their events, while candidates that
        /// touched nothing stay as they are. A temporary CLONEDOID field links dissolve outputs to
        /// source OIDs and is removed on the dissolve-failure path, the nothing-merged path and the
        /// normal path.
        /// </summary>
        public void MergeAdjacentRoutes(IWorkspace workspace)
        {
            baseline.Log.Info(EnumLogType.Function, "Merging adjacent routes...");
            foreach (ConversionLinePointDatasetProperties datasetProperties in datasetPropertiesList)
            {                
                string featureClassName = datasetProperties.RouteDatasetProperties.Name;
                // Missing route feature class: log it and go to the next dataset.
                if (!FeatureClassHelper.ExistsFeatureClass(workspace, featureClassName))
                {
                    baseline.Log.Error(EnumLogType.Function, String.Format(Localization.Baseline_Core.ErrorOpenDataset, featureClassName));
                    continue;
                }

                string tableInWorkspace = workspace.PathName + "\\" + featureClassName;
                IFeatureClass featureClass = FeatureClassHelper.OpenFeatureClass(workspace, featureClassName);

                // Create list of routenumbers that are currently not unique
                List<string> candidateRouteIdsForMerging = BuildCandidateRouteIdList(featureClass);
                if (candidateRouteIdsForMerging.Count == 0) { continue; } // nothing to do

                // Extra check on whereclause length
                string whereclauseCandidateRoutesForMerging = "NUMMER in (" + String.Join(",", candidateRouteIdsForMerging.ToArray()) + ")";
                // Example: NUMMER 12 and 40 each on two records give "NUMMER in (12,40)". A clause
                // too long for the workspace throws, which stops Execute for all remaining
                // datasets, not only this one.
                if (GeoDatabaseHelper.ExceedsMaxWhereclauseLength(workspace, whereclauseCandidateRoutesForMerging))
                {
                    throw new BaselineException("Unexpected error, the whereclause has exceeded the maximum allowed length: " + whereclauseCandidateRoutesForMerging); // this is an unexpected error and can not be resolved without developer intervention
                }

                // collect min/max measures of all merge # candidates in order to input values when #-routes are dissolved (and measures get lost)
                MonotonicityList candidateRoutesMonotonicityList = new MonotonicityList(featureClass, whereclauseCandidateRoutesForMerging, Tolerance);
                // The list's Count is logged as the number of route records involved, next to the
                // number of distinct candidate numbers.
                baseline.Log.Info(EnumLogType.Function, String.Format("Route featureclass {0}: {1} candidate routes for merging, {2} route records involved.", datasetProperties.RouteDatasetProperties.Name, candidateRouteIdsForMerging.Count, candidateRoutesMonotonicityList.Count));

                // Keep track of original OIDs because the dissolve step resets the routenumber and OIDs AND clone the OID that belongs to multipart to singlepart Dissolve procedure
                FeatureClassHelper.AddField(featureClass, "CLONEDOID", esriFieldType.esriFieldTypeInteger, true);
                // The field is filled on the persisted feature class with an expression naming the
                // OID field in brackets, e.g. "[OBJECTID]", so each record keeps a copy of its OID
                // that survives the copy to memory and the dissolve, where it comes out as
                // FIRST_CLONEDOID.
                baseline.GeoProcessor.CalculateField(tableInWorkspace, "CLONEDOID", "[" + featureClass.OIDFieldName + "]");

                // Copy to in_memory featureclass
                IFeatureClass memoryFeatureClass = baseline.GeoProcessor.CopyFeatureClassToMemory(tableInWorkspace, whereclauseCandidateRoutesForMerging);
                // Dissolve output path; the filtered output adds "_without_untouched" to it, and
                // that filtered name is replaced by this one when nothing needs filtering.
                string outUnsplit = @"IN_MEMORY\" + memoryFeatureClass.AliasName + "_unsplit";
                string treatedOutUnsplit = string.Format(@"{0}_without_untouched", outUnsplit);

                // Dissolve #-routes that (possibly) match, multipart to singlepart, unsplit near points that are not really connected  
                IFeatureClass unsplit = null;
                // The dissolve groups by NUMMER and adds COUNT_NUMMER (records per output line)
                // and FIRST_CLONEDOID (an OID of one source record); with SINGLE_PART and
                // UNSPLIT_LINES, records with the same number that do not touch stay separate
                // lines. On failure the temporary field is removed and the dataset is skipped with
                // a warning.
                try
                {
                    unsplit = baseline.GeoProcessor.Dissolve(@"IN_MEMORY\" + memoryFeatureClass.AliasName, "NUMMER", "NUMMER COUNT;CLONEDOID FIRST", "SINGLE_PART", "UNSPLIT_LINES", outUnsplit);
                }
                catch (Exception exception)
                {
                    // Remove temporary field
                    FeatureClassHelper.DeleteField(featureClass, featureClass.FindField("CLONEDOID"));
                    baseline.Log.Warn(EnumLogType.Function, String.Format("Dissolve geoprocessing tool on featureclass {0} throws an exception. This route will not be merged. Error message: {1} ", featureClassName, exception.ToString()));
                    continue;
                }

                // Oids of dissolved routes that weren't unsplitted (single part)
                // Oids of candidate routes that weren't unsplitted (original oid)
                // Oids of candidate routes that were unsplitted, these are the oids that can be deleted because the will get new Oids after the dissolve 
                List<string> dissolveRouteOidsNotUnsplitted, candidateRouteOidsNotUnsplitted, candidateRouteOidsUnsplitted;
                // Example: candidates 10 and 11 (NUMMER 7) touch, 12 and 13 (NUMMER 8) do not; the
                // dissolve gives one line for 7 with COUNT_NUMMER 2 and two lines for 8 with count
                // 1, so the lists become [the two NUMMER 8 output OIDs], [12, 13] and [10, 11].
                DetermineRouteOidsNotUnsplitted(unsplit, candidateRoutesMonotonicityList, out dissolveRouteOidsNotUnsplitted, out candidateRouteOidsNotUnsplitted, out candidateRouteOidsUnsplitted);
                // No parts touch, so nothing merged: the routes and their events stay as they are.
                if (candidateRouteOidsUnsplitted.Count == 0)
                {
                    // Removed here as on the other exits, so the route feature class keeps its
                    // original fields.
                    FeatureClassHelper.DeleteField(featureClass, featureClass.FindField("CLONEDOID"));
                    continue;
                }

                IFeatureClass treatedSelection;
                MonotonicityList actuallyUnsplittedCandidateRoutesMonotonicityList;
                // Some outputs came from one record only: keep just the merged outputs by
                // selecting those not in the single-record list, and narrow the monotonicity list
                // to the merged source records so dummy events and flip checks ignore untouched
                // records.
                if (dissolveRouteOidsNotUnsplitted.Count > 0)
                {
                    // When whereclause gets too long, you get the message "maximale aantal operanden wordt overschreden" 
                    string whereClause = unsplit.OIDFieldName + " not in (" + String.Join(",", dissolveRouteOidsNotUnsplitted.ToArray()) + ")";

                    actuallyUnsplittedCandidateRoutesMonotonicityList = new MonotonicityList(candidateRoutesMonotonicityList, candidateRouteOidsUnsplitted);
                    // The selection is written to the _without_untouched path, which later feeds
                    // TransformRouteEvents and the final merge into the route feature class.
                    treatedSelection = baseline.GeoProcessor.Select(outUnsplit, treatedOutUnsplit, whereClause);
                }
                else
                {
                    // Every dissolve output merged two or more records, so the dissolve output is
                    // used as is under its own path.
                    actuallyUnsplittedCandidateRoutesMonotonicityList = candidateRoutesMonotonicityList;
                    treatedOutUnsplit = outUnsplit;
                    treatedSelection = unsplit;
                }

                // Dissolve adds double (identical) points to moved lines (bug in arcgis?)
                // If no second input field is used in the dissolve tool, then NoDataValues in the first input field are overwritten  
                // -> error double lines should be avoided in the geoprocessing tool!
                FixArcGisDoubleLinesBug(treatedSelection);

                // Create new measures for merged lines
                SetAndInterpolateMeasures(treatedSelection, featureClassName, candidateRoutesMonotonicityList.MaxMeasure + 1, candidateRoutesMonotonicityList.MaxMeasure + 101);

                string eventTableInWorkspace = workspace.PathName + "\\" + datasetProperties.EventDatasetProperties.Name;

                // Select events specific for the candidate routes, 
                // and copy to in_memory table (because the whereClause also used to delete the actual events sometime doesn't work when using the existing table)
                string eventsToKeepWhereClause = candidateRouteOidsNotUnsplitted.Count == 0 ? whereclauseCandidateRoutesForMerging : BuildEventsToKeepWhereclause(candidateRoutesMonotonicityList, candidateRouteOidsNotUnsplitted);
                // When no candidate stayed single, events of all candidate numbers are copied;
                // otherwise only events matched by the merged records' monotonicity clauses.
                // AddDummyEvents and TransformRouteEvents then read this copy as
                // IN_MEMORY\<EventName>_in_memory, and the same clause later deletes these events
                // from the on-disk table.
                ITable eventTableSelection = baseline.GeoProcessor.CopyTableToMemory(eventTableInWorkspace, eventsToKeepWhereClause);

                // For the three route types checked below, adds an oldmeas copy of each measure
                // and a dummy event where a merged record has events on one measure only; returns
                // the number of dummies, zero for other types.
                int dummyCount = AddDummyEvents(datasetProperties, eventTableSelection, actuallyUnsplittedCandidateRoutesMonotonicityList);

                // Transform events to output with correct new measure
                ITable outEvents = baseline.GeoProcessor.TransformRouteEvents(string.Format(@"IN_MEMORY\{0}_in_memory", datasetProperties.EventDatasetProperties.Name), workspace.PathName + "\\" + datasetProperties.RouteDatasetProperties.FeatureDatasetName + "\\" + datasetProperties.RouteDatasetProperties.Name, treatedOutUnsplit, @"IN_MEMORY\" + memoryFeatureClass.AliasName + "_newEvents");

                // For HoogteverschilLijnenRoutes, KadesRoutes and KribbenRoutes the events carry
                // left and right values, which are swapped on merged lines that now run against
                // the source record's direction; the same three names gate AddDummyEvents.
                bool flipLinkerEnRechterZijde = datasetProperties.RouteDatasetProperties.Name.Equals(GeoDatabaseHelper.DataProtocol.HoogteverschilLijnenRoutes.Name, StringComparison.OrdinalIgnoreCase) || datasetProperties.RouteDatasetProperties.Name.Equals(GeoDatabaseHelper.DataProtocol.KadesRoutes.Name, StringComparison.OrdinalIgnoreCase) || datasetProperties.RouteDatasetProperties.Name.Equals(GeoDatabaseHelper.DataProtocol.KribbenRoutes.Name, StringComparison.OrdinalIgnoreCase);
                if (flipLinkerEnRechterZijde)
                {
                    // For each dissolved # route, get min/max m of the (#) UNSPLITTED input route to compare with output event (calculate if we need to flip links/rechts)
                    // Only at these routes the oid changes       
                    List<int> actuallyUnsplittedCandidateRouteOidsToFlip = DetermineEventsToFlip(actuallyUnsplittedCandidateRoutesMonotonicityList, outEvents);

                    // Renaming links/rechts at output, based on events on actual unsplitted candidate routes
                    if (dummyCount > 0)
                    {
                        // Dummies are removed only after DetermineEventsToFlip has used them as a
                        // second measure on records whose events sit on one measure; deleting them
                        // here keeps them out of the events merged into the event table below.
                        TableHelper.DeleteRows(outEvents, "KENMERK = 'dummy_by-code'");
                    }
                    if (actuallyUnsplittedCandidateRouteOidsToFlip.Count > 0)
                    {
                        // Swaps left and right values only on output events of merged records
                        // whose measure order the merge reversed.
                        FlipEvents(actuallyUnsplittedCandidateRoutesMonotonicityList, outEvents, actuallyUnsplittedCandidateRouteOidsToFlip);
                    }
                }               

                // Delete Routes that were used for Dissolve, but are not unsplit
                string whereClauseOriginalRoutes = candidateRouteOidsNotUnsplitted.Count > 0 ? (candidateRouteOidsUnsplitted.Count == 0 ? null : "CLONEDOID in (" + String.Join(",", candidateRouteOidsUnsplitted.ToArray()) + ")") : whereclauseCandidateRoutesForMerging;
                // If some candidates stayed single, only merged source records are deleted,
                // selected by CLONEDOID; if all merged, every record with a candidate number is
                // deleted. Example: with 10 and 11 merged and 12 and 13 single the clause is
                // "CLONEDOID in (10,11)", leaving 12 and 13 in place. This must run before the
                // CLONEDOID field is dropped on the next line; the merged lines and transformed
                // events are appended afterwards under the original dataset names.
                TableHelper.DeleteRows(featureClass as ITable, whereClauseOriginalRoutes);

                // Remove temporary field
                FeatureClassHelper.DeleteField(featureClass, featureClass.FindField("CLONEDOID"));

                // Merge new split line to original layer 
                baseline.GeoProcessor.MergeDatasets(new List<string> { treatedOutUnsplit }, workspace.PathName + "\\" + datasetProperties.RouteDatasetProperties.FeatureDatasetName + "\\" + datasetProperties.RouteDatasetProperties.Name, false);

                // Delete original events
                TableHelper.DeleteRows(TableHelper.OpenTable(workspace, datasetProperties.EventDatasetProperties.Name), eventsToKeepWhereClause);

                // Merge new events to original event table
                baseline.GeoProcessor.MergeDatasets(new List<string> { @"IN_MEMORY\" + memoryFeatureClass.AliasName + "_newEvents" }, workspace.PathName + "\\" + datasetProperties.EventDatasetProperties.Name, false);
            }
        }

        /// <summary>
        /// Rebuilds each feature's shape from the X and Y of all its vertices, in order, as one
        /// path and simplifies it, which removes repeated identical points. Z and M values are not
        /// carried over, so the caller sets new measures right afterwards. Returns the same feature
        /// class it was given.
        /// </summary>
        private IFeatureClass FixArcGisDoubleLinesBug(IFeatureClass unsplitFeatureClass)
        {
            // Non-recycling update cursor, so each returned feature is its own object that can be
            // edited and written back.
            IFeatureCursor cursor = unsplitFeatureClass.Update(null, false);
            try
            {
                IFeature feature = cursor.NextFeature();
                while (feature != null)
                {
                    // ShapeCopy gives a separate geometry; the feature's stored shape changes only
                    // when a new one is assigned and the row is updated.
                    IPointCollection pointCollection = feature.ShapeCopy as IPointCollection;
                    // Geometries that are not point collections are left unchanged.
                    if (pointCollection != null)
                    {
                        IPath path = new PathClass();
                        IPointCollection pointCollection2 = path as IPointCollection;

                        // Type.Missing for the before and after arguments appends each point at
                        // the end.
                        object missing = Type.Missing;
                        for (int i = 0; i < pointCollection.PointCount; i++)
                        {
                            IPoint point = new PointClass();
                            point.X = pointCollection.get_Point(i).X;
                            point.Y = pointCollection.get_Point(i).Y;
                            pointCollection2.AddPoint(point, ref missing, ref missing);
                        }

                        IPolyline polyline = new PolylineClass();
                        (polyline as IGeometryCollection).AddGeometry(path, ref missing, ref missing);

                        // Remove duplicate points
                        (polyline as ITopologicalOperator).Simplify();
                        feature.Shape = polyline;
                        cursor.UpdateFeature(feature);
                    }
                    feature = cursor.NextFeature();
                }
            }
            finally
            {
                // Releases the COM cursor even when an edit throws.
                if (cursor != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cursor);
            }

            return unsplitFeatureClass;
        }

        /// <summary>
        /// Returns, as culture-formatted strings, every NUMMER met on a record after it was already
        /// seen on an earlier one; e.g. numbers 3, 5, 3, 3 lead to Add("3") on the third and fourth
        /// records, and numbers that occur once are never added. NUMMER must be non-null on every
        /// record, since Convert.ToInt32 throws on DBNull.
        /// </summary>
        private List<string> BuildCandidateRouteIdList(IFeatureClass routeFeatureClass)
        {
            UniqueList<string> candidateList = new UniqueList<string>();
            IFeatureCursor featureCursor = null;

            try
            {
                List<int> allRouteIds = new List<int>();                
                int maxRouteId = 0;

                // Recycling cursor: the feature object is reused per row, which is enough because
                // only NUMMER is read before moving on.
                featureCursor = routeFeatureClass.Search(null, true);
                IFeature feature = featureCursor.NextFeature();

                while (feature != null)
                {
                    int routeId = Convert.ToInt32(feature.get_Value(feature.Fields.FindField("NUMMER")));
                    maxRouteId = maxRouteId < routeId ? routeId : maxRouteId;
                    if (allRouteIds.Contains(routeId))
                    {
                        candidateList.Add(routeId.ToString(baseline.CustomCultureInfo));
                    }
                    else
                    {
                        allRouteIds.Add(routeId);
                    }                  
                    feature = featureCursor.NextFeature();
                }
            }
            finally
            {
                if (featureCursor != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(featureCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(featureCursor);
            }

            return candidateList;
        }
		
		
		/// <summary>
		/// Determine candidates that don't have 1 to 1 match between unsplitted and candidate
		/// </summary>
		/// <param name="unsplitFeatureClass"></param>
		/// <param name="candidateRoutesMonotonicityList"></param>
		/// <param name="dissolveRouteOidsNotUnsplitted"></param>
		/// <param name="candidateRouteOidsNotUnsplitted"></param>
		/// <param name="candidateRouteOidsUnsplitted"></param>
		private void DetermineRouteOidsNotUnsplitted(IFeatureClass unsplitFeatureClass, MonotonicityList candidateRoutesMonotonicityList, out List<string> dissolveRouteOidsNotUnsplitted, out List<string> candidateRouteOidsNotUnsplitted, out List<string> candidateRouteOidsUnsplitted)
		{
			// Walks the dissolve output: an output with COUNT_NUMMER 1 was built from one record,
			// so its own OID goes to the first list and its FIRST_CLONEDOID, the source OID, to
			// the second. Every candidate record whose OID is not in the second list was merged
			// and goes to the third. All three lists hold culture-formatted strings for use in IN
			// clauses.
			dissolveRouteOidsNotUnsplitted = new List<string> ();            
			candidateRouteOidsNotUnsplitted = new List<string> (); // original Oids
			candidateRouteOidsUnsplitted = new List<string> ();
			IFeatureCursor featureCursor = null;
			try
			{
				featureCursor = unsplitFeatureClass.Search (null, true);
				IFeature feature = featureCursor.NextFeature ();
				while (feature != null)
				{
					// COUNT_NUMMER and FIRST_CLONEDOID are the fields created by the dissolve
					// statistics "NUMMER COUNT;CLONEDOID FIRST".
					if (Convert.ToInt32 (feature.get_Value (feature.Fields.FindField ("COUNT_NUMMER"))) == 1)
					{
						dissolveRouteOidsNotUnsplitted.Add (feature.OID.ToString (baseline.CustomCultureInfo));
						candidateRouteOidsNotUnsplitted.Add (Convert.ToInt32 (feature.get_Value (feature.Fields.FindField ("FIRST_CLONEDOID"))).ToString (baseline.CustomCultureInfo));
					}
					feature = featureCursor.NextFeature ();
				}

				// Monotonicity.Oid is compared as text, so both sides are formatted with the same
				// culture.
				foreach (Monotonicity monotonicity in candidateRoutesMonotonicityList)
				{
					if (!candidateRouteOidsNotUnsplitted.Contains (monotonicity.Oid.ToString (baseline.CustomCultureInfo)))
					{
						candidateRouteOidsUnsplitted.Add (monotonicity.Oid.ToString (baseline.CustomCultureInfo));
					}
				}
			}
			finally
			{
				if (featureCursor != null)
					if (System.Runtime.InteropServices.Marshal.IsComObject(featureCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(featureCursor);
			}
		}

        /// <summary>
        /// Set dummy m-values on all routes on input and interpolate.
        /// </summary>
        /// <param name="unsplitFeatureClass"></param>
        /// <param name="featureClassName"></param>
        /// <param name="fromM"></param>
        /// <param name="toM"></param>
        private void SetAndInterpolateMeasures(IFeatureClass unsplitFeatureClass, string featureClassName, double fromM, double toM)
        {
            // Makes each line M-aware, drops its old measures and spreads new ones linearly from
            // fromM to toM along its length. The merge step passes the candidates' MaxMeasure + 1
            // and + 101, so every merged line spans 100 units whatever its length: with a largest
            // old measure of 250 a line gets 251 at its start and 351 at its end, above every old
            // candidate measure. Geometries without measure support are logged and left as they
            // are.
            IFeatureCursor cursor = unsplitFeatureClass.Update(null, false);
            IFeature feature = cursor.NextFeature();
            while (feature != null)
            {
                IMSegmentation mseg = feature.ShapeCopy as IMSegmentation;
                if (mseg != null)
                {
                    IMAware maware = mseg as IMAware;
                    maware.MAware = true;
                    maware.DropMs();
                    mseg.SetAndInterpolateMsBetween(fromM, toM);
                    feature.Shape = maware as IGeometry;
                    cursor.UpdateFeature(feature);
                }
                else
                {
                    baseline.Log.Error(EnumLogType.Function, "Failed to update measures for " + featureClassName + " " + feature.OID.ToString(baseline.CustomCultureInfo));
                }
                feature = cursor.NextFeature();
            }
            // Writes the buffered updates before the cursor is released.
            cursor.Flush();
            if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cursor);
        }

        /// <summary>
        /// Builds an OR of the where clauses of every candidate record that was merged, each clause
        /// being the record's Monotonicity in string form; e.g. two merged records give "&lt;clause
        /// A&gt; OR &lt;clause B&gt;". Returns null for an empty single-record list; the caller
        /// only calls it when that list has items.
        /// </summary>
        private string BuildEventsToKeepWhereclause(IEnumerable<Monotonicity> candidateRoutesMonotonicityList, List<string> candidateRouteOidsNotUnsplitted)
        {
            if (candidateRouteOidsNotUnsplitted.Count == 0) { return null; }

            List<string> eventsToKeepWhereClause = new List<string>();
            foreach (Monotonicity monotonicity in candidateRoutesMonotonicityList)
            {
                if (!candidateRouteOidsNotUnsplitted.Contains(monotonicity.Oid.ToString(baseline.CustomCultureInfo)))
                {
                    eventsToKeepWhereClause.Add(monotonicity.ToString());                       
                }
            }
            return String.Join(" OR ", eventsToKeepWhereClause.ToArray());
        }

        /// <summary>
        /// Hack to avoid ridiculous monotonicity filter for transform route events tool in case of hdl and kade (routes always ascend in m value)
        /// No fancy code, because the whole monotonicity filter should be avoided instead of a better solution for this bug
        /// </summary>
        /// <param name="datasetProperties"></param>
        /// <param name="eventTableSelection"></param>
        /// <param name="monotonicityList"></param>
        private int AddDummyEvents(ConversionLinePointDatasetProperties datasetProperties, ITable eventTableSelection, MonotonicityList monotonicityList)
        {
            // Only for HoogteverschilLijnenRoutes, KadesRoutes and KribbenRoutes: clones the
            // in-memory table's measure field definition under the name oldmeas, fills it with the
            // current measure, then adds dummy events. Since TransformRouteEvents writes new
            // measures, oldmeas is what lets DetermineEventsToFlip and FlipEvents find output
            // events by their pre-merge measure. Returns 0 for other datasets.
            int countDummyEvents = 0;
            if (datasetProperties.RouteDatasetProperties.Name.Equals(GeoDatabaseHelper.DataProtocol.HoogteverschilLijnenRoutes.Name, StringComparison.OrdinalIgnoreCase) || datasetProperties.RouteDatasetProperties.Name.Equals(GeoDatabaseHelper.DataProtocol.KadesRoutes.Name, StringComparison.OrdinalIgnoreCase) || datasetProperties.RouteDatasetProperties.Name.Equals(GeoDatabaseHelper.DataProtocol.KribbenRoutes.Name, StringComparison.OrdinalIgnoreCase))
            {
                // Cloning the existing field keeps its type and size for the new column.
                IFieldEdit fieldEdit = (eventTableSelection.Fields.get_Field(eventTableSelection.FindField("measure")) as IClone).Clone() as IFieldEdit;
                fieldEdit.Name_2 = "oldmeas";
                eventTableSelection.AddField(fieldEdit);
                // The field is calculated through the geoprocessor on the in-memory path, the same
                // one TransformRouteEvents reads.
                baseline.GeoProcessor.CalculateField(string.Format(@"IN_MEMORY\{0}_in_memory", datasetProperties.EventDatasetProperties.Name), "oldmeas", "[measure]");
                countDummyEvents = AddDummyEvents(eventTableSelection, monotonicityList);
            }
            return countDummyEvents;
        }

        /// <summary>
        /// For each merged record, reads its events through the record's where clause; if every
        /// event lies on one measure within Resolution, it queues one dummy event at the record's
        /// opposite end. Example: a record with measures 0 to 50 and events only at 50 gets a dummy
        /// at 0; events only at 0 give a dummy at 50. Records with no events, or with two or more
        /// distinct measures, get none. Dummies are inserted in one buffered batch and their count
        /// is returned.
        /// </summary>
        private int AddDummyEvents(ITable eventTableSelection, List<Monotonicity> monotonicityList)
        {
            // Keyed by the OID of the first event found for a record; the value holds the record's
            // route number and the dummy measure.
            Dictionary<int, double[]> addDummyEventOids = new Dictionary<int, double[]>();
            foreach (Monotonicity monotonicity in monotonicityList)
            {
                ICursor eventCursor = null;
                IRow eventRow = null;
                try
                {
                    IQueryFilter queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = monotonicity.ToString();
                    eventCursor = eventTableSelection.Search(queryFilter, true);
                    eventRow = eventCursor.NextRow();
                    if (eventRow != null)
                    {
                        int oid = eventRow.OID;
                        double measure = Convert.ToDouble(eventRow.get_Value(eventCursor.FindField("measure")));
                        // measure > MinM means the events sit above the start, so the dummy goes
                        // at MinM; otherwise, at or below MinM, it goes at MaxM.
                        double addMeasure = measure > monotonicity.MinM ? monotonicity.MinM : monotonicity.MaxM;
                        eventRow = eventCursor.NextRow();
                        while (eventRow != null)
                        {
                            // The first event whose measure differs by Resolution or more ends the
                            // scan with eventRow non-null, which means no dummy is needed.
                            if (Math.Abs(measure - Convert.ToDouble(eventRow.get_Value(eventCursor.FindField("measure")))) >= Resolution)
                            {
                                break;
                            }
                            eventRow = eventCursor.NextRow();
                        }
                        // Only when the cursor ran out did all events share the first measure.
                        if (eventRow == null)
                        {
                            addDummyEventOids.Add(oid, new double[] { monotonicity.Nummer, addMeasure });
                        }
                    }
                }
                finally
                {
                    if (eventCursor != null)
                        if (System.Runtime.InteropServices.Marshal.IsComObject(eventCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(eventCursor);
                    if (eventRow != null)
                        if (System.Runtime.InteropServices.Marshal.IsComObject(eventRow)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(eventRow);
                }
            }
            if (addDummyEventOids.Count > 0)
            {
                ICursor cursorInsert = null;
                IRowBuffer rowBufferInsert = null;
                try
                {
                    // Buffered insert cursor; rows reach the table on Flush.
                    cursorInsert = eventTableSelection.Insert(true);
                    rowBufferInsert = eventTableSelection.CreateRowBuffer();

                    foreach (KeyValuePair<int, double[]> pair in addDummyEventOids)
                    {
                        // The route number was stored as a double in the array and is converted
                        // back to an integer here.
                        rowBufferInsert.set_Value(cursorInsert.FindField("nummer"), Convert.ToInt32(pair.Value[0]));
                        rowBufferInsert.set_Value(cursorInsert.FindField("measure"), pair.Value[1]);
                        // oldmeas equals measure, so the dummy is found by the same oldmeas
                        // clauses as real events after the transform.
                        rowBufferInsert.set_Value(cursorInsert.FindField("oldmeas"), pair.Value[1]);
                        // This marker is what the merge step's DeleteRows on "KENMERK =
                        // 'dummy_by-code'" removes from the transformed output.
                        rowBufferInsert.set_Value(cursorInsert.FindField("kenmerk"), "dummy_by-code");
                        cursorInsert.InsertRow(rowBufferInsert);
                    }
                    cursorInsert.Flush();
                }
                finally
                {
                    if (cursorInsert != null)
                        if (System.Runtime.InteropServices.Marshal.IsComObject(cursorInsert)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cursorInsert);
                    if (rowBufferInsert != null)
                        if (System.Runtime.InteropServices.Marshal.IsComObject(rowBufferInsert)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(rowBufferInsert);
                }
            }

            return addDummyEventOids.Count;
        }

        /// <summary>
        /// Events only need to be flipped if the original measurement pattern differs from the measurement pattern from the output events.
        /// DissolveHelper has renumbered all the candidate routes, but we should pay extra attention to routes that were actually merged.
        /// </summary>
        /// <param name="actuallyUnsplittedCandidateRoutesMonotonicityList"></param>
        /// <param name="newEventsTable"></param>
        /// <returns></returns>
        private List<int> DetermineEventsToFlip(MonotonicityList actuallyUnsplittedCandidateRoutesMonotonicityList, ITable newEventsTable)
        {
            // For each merged record, reads the transformed events whose old measure falls in the
            // record's range, sorted by NUMMER and oldmeas. It compares the first row with a later
            // row whose old measure differs by at least Resolution: if new measures run the
            // opposite way to the old ones, the merged line runs against the record's direction
            // and the record's OID is returned. Example: old 10 becomes new 340 and old 20 becomes
            // new 330, so new measures fall while old ones rise, and the record is flipped.
            List<int> originalRouteOidsToFlip = new List<int>();
            foreach (Monotonicity actuallyMergedCandidateRoutesMonotonicity in actuallyUnsplittedCandidateRoutesMonotonicityList)
            {
                ICursor cursor = null;
                IRow row = null;
                try
                {
                    // The clause is the record's Monotonicity text with MEASURE renamed to
                    // oldmeas, so it selects by pre-merge measure; String.Replace is
                    // case-sensitive, so only the upper-case token is swapped.
                    string orderByClause = actuallyMergedCandidateRoutesMonotonicity.ToString().Replace("MEASURE", "oldmeas");
                    cursor = TableHelper.SortTable(newEventsTable, "NUMMER,oldmeas", true, orderByClause);

                    row = cursor.NextRow();
                    if (row != null)
                    {
                        double newEventMeasureFirstHitRangeLocationCenter = Convert.ToDouble(row.get_Value(row.Fields.FindField("measure")));
                        double oldEventMeasure = Convert.ToDouble(row.get_Value(row.Fields.FindField("oldmeas")));

                        // IRow only makes sense if we have two hits, the original one, this is the only one we calculated, then we need a new one to determine the difference
                        row = cursor.NextRow();
                        if (row != null)
                        {
                            double newEventMeasureLastHitRangeLocationCenter = Convert.ToDouble(row.get_Value(row.Fields.FindField("measure")));
                            double oldEventMeasure2 = Convert.ToDouble(row.get_Value(row.Fields.FindField("oldmeas")));
                            // Walks on until the held values come from a row whose old measure
                            // differs from the first by Resolution or more; rows with the same old
                            // measure as the first are passed over.
                            while (row != null)
                            {    
                                // Only get the last 'distance' sorted by oldmeas (original eventmeasure)
                                if (Math.Abs(oldEventMeasure - oldEventMeasure2) >= Resolution)
                                    break;

                                newEventMeasureLastHitRangeLocationCenter = Convert.ToDouble(row.get_Value(row.Fields.FindField("measure")));
                                oldEventMeasure2 = Convert.ToDouble(row.get_Value(row.Fields.FindField("oldmeas")));
                                row = cursor.NextRow();
                            }

                            // Comparing OLD measure with NEW measure; if original hit(1st eventtable row) is lower than last hit (2nd eventtable row) 
                            // then both OLD measure should be lower than NEW measure, and vv.
                            if ((newEventMeasureFirstHitRangeLocationCenter < newEventMeasureLastHitRangeLocationCenter && oldEventMeasure > oldEventMeasure2) || (newEventMeasureFirstHitRangeLocationCenter > newEventMeasureLastHitRangeLocationCenter && oldEventMeasure < oldEventMeasure2))
                            {
                                originalRouteOidsToFlip.Add(actuallyMergedCandidateRoutesMonotonicity.Oid);
                            }
                        }
                        else
                        {
                            // With one output event there is nothing to compare, so the record is
                            // left unflipped and only a warning is logged.
                            baseline.Log.Warn(EnumLogType.Function, String.Format("Can not determine if links/rechts have to be flipped because there is only 1 event on this route (original OID = {0}, routenumber = {1}, minMeas = {2}, maxMeas = {3} ", actuallyMergedCandidateRoutesMonotonicity.Oid, actuallyMergedCandidateRoutesMonotonicity.Nummer, actuallyMergedCandidateRoutesMonotonicity.MinM, actuallyMergedCandidateRoutesMonotonicity.MaxM));
                        }                       
                    }
                }
                finally
                {
                    if (cursor != null)
                        if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cursor);
                    if (row != null)
                        if (System.Runtime.InteropServices.Marshal.IsComObject(row)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(row);
                }
            }

            return originalRouteOidsToFlip;
        }

        private void FlipEvents(MonotonicityList actuallyUnsplittedCandidateRoutesMonotonicityList, ITable newEventsTable, IEnumerable<int> originalRouteOidsToFlip)
        {
            foreach (int originalRouteOidToFlip in originalRouteOidsToFlip)
            {
                baseline.Log.Info(EnumLogType.Function, "Flipping links/rechts fields for events on original route with OID " + originalRouteOidToFlip);
                ICursor cursor = null;
                IRow row = null;
                try
                {
                    IQueryFilter queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = actuallyUnsplittedCandidateRoutesMonotonicityList.GetByOid(originalRouteOidToFlip).ToString().Replace("MEASURE", "oldmeas");
                    cursor = newEventsTable.Update(queryFilter, false);
                    row = cursor.NextRow();
                    while (row != null)
                    {
                        // The right values are held in locals before being overwritten with the
                        // left ones, so both sides survive the swap.
                        double hr = Convert.ToDouble(row.get_Value(cursor.FindField("rechterhoogte")));
                        double trh = Convert.ToDouble(row.get_Value(cursor.FindField("taludhellingrechts")));
                        row.set_Value(cursor.FindField("rechterhoogte"), row.get_Value(cursor.FindField("linkerhoogte")));
                        row.set_Value(cursor.FindField("linkerhoogte"), hr);
                        row.set_Value(cursor.FindField("taludhellingrechts"), row.get_Value(cursor.FindField("taludhellinglinks")));
                        row.set_Value(cursor.FindField("taludhellinglinks"), trh);                        
                        cursor.UpdateRow(row);
                        row = cursor.NextRow();
                    }
                    cursor.Flush();
                }
                finally
                {
                    if (cursor != null)
                        if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cursor);
                    if (row != null)
                        if (System.Runtime.InteropServices.Marshal.IsComObject(row)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(row);
                }
            }
        }
        #region Renumber

        /// <summary>
        /// Gives routes new consecutive numbers from 1 in cursor order and carries the change over
        /// to the events. With uniqueNumbers false, as Execute calls it, every record with the same
        /// old number gets the same new number: old 7, 3, 7 become 1, 2, 1; with true they become
        /// 1, 2, 3. Each record's old number, new number and measure range are kept, and each event
        /// takes the new number of the first record with its old number whose range holds its
        /// measure. An event that matches none is logged and set to 0.
        /// </summary>
        private void RenumberLinesPoints(IWorkspace workspace, bool uniqueNumbers)
        {
            // Renumber routes
            // Renumber events from e_renumber table, based om match on m-values
            // ISpatialReferenceResolution interface does not work correctly (bug in ArcGIS) so we have to do it manualy...
            // Step 1: renumber the routes on ascending m-value. Store a list of new routenumbers and m-values
            // Step 2: renumber the events based the old routenumbers and there m-values using the list of step 1
            foreach (ConversionLinePointDatasetProperties datasetProperties in datasetPropertiesList)
            {
                string logLine = uniqueNumbers ? "Each route record receives a unique consecutive number" : "Route records with the same number all receive the same new consecutive number";
                baseline.Log.Info(EnumLogType.Function, "Renumber " + datasetProperties.RouteDatasetProperties.Name + ". " + logLine);
                List<RenumberRoute> renumberRoutes = new List<RenumberRoute>();
                IFeatureClass lineFeatureClass = FeatureClassHelper.OpenFeatureClass(workspace, datasetProperties.RouteDatasetProperties.Name);
                if (lineFeatureClass == null)
                {
                    baseline.Log.Error(EnumLogType.Function, String.Format(Localization.Baseline_Core.ErrorOpenDataset, datasetProperties.RouteDatasetProperties.Name));                    
                    continue;
                }
                IFeatureCursor cursor = lineFeatureClass.Update(null, false);
                IFeature feature = cursor.NextFeature();
                int newRouteId;
                int nextRouteId = 1;
                while (feature != null)
                {
                    int oldRouteId = Convert.ToInt32(feature.get_Value(feature.Fields.FindField("NUMMER")));
                    if (uniqueNumbers)
                    {
                        newRouteId = nextRouteId;
                        nextRouteId += 1;
                    }
                    else
                    {
                        // Looks up an earlier record with this old number to reuse its new number.
                        SearchRenumberRoutePredicate searchRenumberRoute = new SearchRenumberRoutePredicate(oldRouteId);
                        if (renumberRoutes.Exists(searchRenumberRoute.Search))
                        {
                            newRouteId = renumberRoutes.Find(searchRenumberRoute.Search).NewRouteId;
                        }
                        else
                        {
                            newRouteId = nextRouteId;
                            nextRouteId += 1;
                        }
                    }
                    // Measure range of this record, used to match events in the second pass; the
                    // shape must support measures.
                    IMCollection lineMCollection = feature.ShapeCopy as IMCollection;
                    RenumberRoute renumberRoute = new RenumberRoute(oldRouteId, newRouteId, lineMCollection.MMin, lineMCollection.MMax);
                    renumberRoutes.Add(renumberRoute);
                    feature.set_Value(feature.Fields.FindField("NUMMER"), newRouteId);
                    cursor.UpdateFeature(feature);
                    feature = cursor.NextFeature();
                }
                if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cursor);
                ITable table = TableHelper.OpenTable(workspace, datasetProperties.EventDatasetProperties.Name);
                ICursor eventCursor = table.Update(null, false);
                IRow eventRow = eventCursor.NextRow();
                while (eventRow != null)
                {
                    int oldRouteId = Convert.ToInt32(eventRow.get_Value(eventRow.Fields.FindField("NUMMER")));
                    double measure = Convert.ToDouble(eventRow.get_Value(eventRow.Fields.FindField("MEASURE")));
                    newRouteId = 0;
                    SearchRenumberRoutePredicate searchRenumberRoute = new SearchRenumberRoutePredicate(oldRouteId);
                    foreach (RenumberRoute route in renumberRoutes.FindAll(searchRenumberRoute.Search))
                    {
                        // Inclusive range with Tolerance at both ends: for a record with measures
                        // 0 to 100, an event at 100.0005 matches and one at 100.002 does not. When
                        // two records of the same old number share an end measure, the record
                        // found first wins.
                        if ((measure > route.MinMeasure || (Math.Abs(measure - route.MinMeasure) <= Tolerance)) && (measure < route.MaxMeasure || (Math.Abs(measure - route.MaxMeasure) <= Tolerance)))
                        {
                            newRouteId = route.NewRouteId;
                            break;
                        }
                    }
                    // 0 can only mean no match, because new numbers start at 1.
                    if (newRouteId == 0)
                    {
                        baseline.Log.Error(EnumLogType.Function, String.Format("Event table route id {0} and measure {1} don't match any route.", oldRouteId, measure));
                    }
                    eventRow.set_Value(eventRow.Fields.FindField("NUMMER"), newRouteId);
                    eventCursor.UpdateRow(eventRow);
                    eventRow = eventCursor.NextRow();
                }
                if (System.Runtime.InteropServices.Marshal.IsComObject(eventCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(eventCursor);
                if (eventRow != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(eventRow)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(eventRow);
            }
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Per dataset: reads events into ElevationRoute objects keyed by NUMMER, folding any event
        /// within Tolerance of an existing event's measure into that event and queuing its row for
        /// deletion. Then walks every route vertex, marking events that sit on a vertex and adding
        /// a vertex event with dummy values where none does, and flags each route's first and last
        /// events by measure. After AddVertices puts vertices under the remaining events, the table
        /// is edited: folded rows deleted, merged values written back, vertex events inserted with
        /// filled values, duplicates copied and routes with -999 values moved out.
        /// </summary>
        private void ConversionLinesPoints(IWorkspace workspace)
        {

            foreach (ConversionLinePointDatasetProperties datasetProperties in datasetPropertiesList)
            {
                // OIDs of event rows folded into an earlier event on the same measure; they are
                // deleted from the table later.
                List<int> deleteOIDs = new List<int>();
                // One progress tick per dataset.
                if (ProgressUpdate != null)
                    ProgressUpdate(Progress++);
                baseline.Log.Info(EnumLogType.Function, "Conversion of " + datasetProperties.RouteDatasetProperties.Name + "...");
                if (!FeatureClassHelper.ExistsFeatureClass(workspace, datasetProperties.RouteDatasetProperties.Name))
                {
                    baseline.Log.Error(EnumLogType.Function, String.Format(Localization.Baseline_Core.ErrorOpenDataset, datasetProperties.RouteDatasetProperties.Name));
                    continue;
                }
                IFeatureClass routeFeatureClass = FeatureClassHelper.OpenFeatureClass(workspace, datasetProperties.RouteDatasetProperties.Name);
                // The route event layer gives each event a point on its route, read below for X
                // and Y.
                IFeatureClass eventFeatureClass = FeatureClassHelper.OpenRoutePointEventFeatureClass(workspace, datasetProperties.RouteDatasetProperties.Name, workspace, datasetProperties.EventDatasetProperties.Name);
                List<ElevationRoute> routeList = new List<ElevationRoute>();
                // OIDs of event pairs whose values changed when folded; they are copied to the
                // _Duplicate table at the end.
                CommaDelimitedStringCollection errorList = new CommaDelimitedStringCollection();

                // Retrieve data from events
                // Add vertices if needed
				IFeatureCursor eventCursor = eventFeatureClass.Search(null, true);
				IFeature eventFeature = eventCursor.NextFeature();
				while (eventFeature != null)
				{
					IPoint eventFeatureGeometry = eventFeature.ShapeCopy as IPoint;
					// An event the layer could not place has an empty point and is left out of the
					// in-memory routes.
					if (eventFeatureGeometry.IsEmpty)
					{
						eventFeature = eventCursor.NextFeature();
						continue;
					}

					int routeId = Convert.ToInt32 (eventFeature.get_Value (eventFeature.Fields.FindField ("NUMMER")));
					SearchElevationRoutePredicate searchRoute = new SearchElevationRoutePredicate (routeId);
					// Routes are created on first sight of their NUMMER, so all events of one
					// number end up in one ElevationRoute even across several route records.
					if (!routeList.Exists (searchRoute.Search))
					{
						routeList.Add (new ElevationRoute (routeId, datasetProperties));
					}
					ElevationRoute route = routeList.Find (searchRoute.Search);

					double measure = Convert.ToDouble (eventFeature.get_Value (eventFeature.Fields.FindField ("MEASURE")));

					// An attribute the dataset does not have stays DummyValue; roughness falls
					// back to the dataset default instead.
					double crest = DummyValue;
					if (datasetProperties.Fields["KRUINHOOGTE"])
						crest = Convert.ToDouble (eventFeature.get_Value (eventFeature.Fields.FindField ("KRUINHOOGTE")));
					double toe = DummyValue;
					if (datasetProperties.Fields["TEENHOOGTE"])
						toe = Convert.ToDouble (eventFeature.get_Value (eventFeature.Fields.FindField ("TEENHOOGTE")));
					double left = DummyValue;
					if (datasetProperties.Fields["LINKERHOOGTE"])
						left = Convert.ToDouble (eventFeature.get_Value (eventFeature.Fields.FindField ("LINKERHOOGTE")));
					double right = DummyValue;
					if (datasetProperties.Fields["RECHTERHOOGTE"])
						right = Convert.ToDouble (eventFeature.get_Value (eventFeature.Fields.FindField ("RECHTERHOOGTE")));
					double crestWidth = DummyValue;
					if (datasetProperties.Fields["KRUINBREEDTE"])
						crestWidth = Convert.ToDouble (eventFeature.get_Value (eventFeature.Fields.FindField ("KRUINBREEDTE")));
					double leftSlope = DummyValue;
					if (datasetProperties.Fields["TALUDHELLINGLINKS"])
						leftSlope = Convert.ToDouble (eventFeature.get_Value (eventFeature.Fields.FindField ("TALUDHELLINGLINKS")));
					double rightSlope = DummyValue;
					if (datasetProperties.Fields["TALUDHELLINGRECHTS"])
						rightSlope = Convert.ToDouble (eventFeature.get_Value (eventFeature.Fields.FindField ("TALUDHELLINGRECHTS")));
					int roughness = datasetProperties.RuwheidscodeDefaultValue;
					if (datasetProperties.Fields["RUWHEIDSCODE"])
						roughness = Convert.ToInt32(eventFeature.get_Value(eventFeature.Fields.FindField("RUWHEIDSCODE")));

					ElevationEvent eEvent = new ElevationEvent (eventFeature.OID, measure, crest, toe, left, right, crestWidth, leftSlope, rightSlope, roughness, eventFeatureGeometry.X, eventFeatureGeometry.Y, true, false, false);

					// Matches an event already held within Tolerance of this measure, e.g. 12.0004
					// matches an event at 12.0.
					SearchElevationEventPredicate searchEvent = new SearchElevationEventPredicate (measure, Tolerance);
					if (route.Events.Exists (searchEvent.SearchByMeasure))
					{
						ElevationEvent existingEvent = route.Events.Find (searchEvent.SearchByMeasure);
                        // CorrectDoubleMeasure folds the new event's values into the existing one
                        // and returns true when any value changed; only then are both OIDs listed
                        // as duplicates.
                        if (CorrectDoubleMeasure(existingEvent, eEvent))
                        {
                            errorList.Add(existingEvent.OID.ToString(baseline.CustomCultureInfo));
                            errorList.Add(eEvent.OID.ToString(baseline.CustomCultureInfo));
                        }
                        // The kept row is rewritten by UpdateEvents and this row is removed by
                        // DeleteRedundantEvents.
                        existingEvent.NeedsUpdate = true;
                        deleteOIDs.Add(eventFeature.OID);
					}
					else
					{
						route.AddEvent(eEvent);
					}
					eventFeature = eventCursor.NextFeature();
				}
				if (System.Runtime.InteropServices.Marshal.IsComObject(eventCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(eventCursor);
				
				IFeatureCursor routeCursor = routeFeatureClass.Search (null, true);
				IFeature routeFeature = routeCursor.NextFeature();
				while (routeFeature!= null)
				{
					// A route with no events gets its ElevationRoute here, so its vertices still
					// become events.
					int routeId = Convert.ToInt32 (routeFeature.get_Value (routeFeature.Fields.FindField ("NUMMER")));
					SearchElevationRoutePredicate searchRoute = new SearchElevationRoutePredicate (routeId);
					if (!routeList.Exists (searchRoute.Search))
					{
						routeList.Add (new ElevationRoute (routeId, datasetProperties));
					}
					ElevationRoute route = routeList.Find (searchRoute.Search);

					// All vertices of the route record, whose M values are compared with event
					// measures.
					IPointCollection routeGeometry = routeFeature.ShapeCopy as IPointCollection;
					bool eventOnStartPoint = false;
					for (int i = 0; i < routeGeometry.PointCount; i++)
					{
						IPoint p = routeGeometry.get_Point (i);
						double m = p.M;
						SearchElevationEventPredicate searchEvent = new SearchElevationEventPredicate (m, Tolerance);
						// A vertex on an existing event's measure marks that event as having a
						// vertex; otherwise a new event with OID 0 and dummy values is made at the
						// vertex, to be filled and inserted later.
						if (route.Events.Exists (searchEvent.SearchByMeasure))
						{
                            ElevationEvent routeEvent = route.Events.Find(searchEvent.SearchByMeasure);
                            if (routeEvent.ExistsInDatabase)
							{
								eventOnStartPoint = true;
							}
							routeEvent.HasVertex = true;
						}
						else
						{
							ElevationEvent eEvent = new ElevationEvent (0, m, DummyValue, DummyValue, DummyValue, DummyValue, DummyValue, DummyValue, DummyValue, datasetProperties.RuwheidscodeDefaultValue, p.X, p.Y, false, true, false);
							route.AddEvent (eEvent);
						}
					}

                    // Detect start and endpoints, considering resolution
					double firstMeasure = route.Events[0].Measure;
					// Smallest and largest measure among all events of this route so far,
					// including events from earlier records with the same number; Events[0] exists
					// here whenever the record has at least one vertex.
					double lastMeasure = route.Events[0].Measure;
					bool hasFirstMeasure = false;
					bool hasLastMeasure = false;
					foreach (ElevationEvent eEvent in route.Events)
					{
						if (eEvent.Measure > lastMeasure)
						{
							lastMeasure = eEvent.Measure;
						}
						if (eEvent.Measure < firstMeasure)
						{
							firstMeasure = eEvent.Measure;
						}
					}
					// Every event within Resolution of either end is flagged, so several
					// near-equal events can share a flag; flags are only set here, never cleared.
					int counter = 0;
					foreach (ElevationEvent eEvent in route.Events)
					{
                        if (Math.Abs(eEvent.Measure - lastMeasure) <= Resolution)
						{
						    route.Events[counter].IsLastPointOnLine = true;
                            hasLastMeasure = true;
                        }
                        if (Math.Abs(eEvent.Measure - firstMeasure) <= Resolution)
						{
						    route.Events[counter].IsFirstPointOnLine = true;
                            hasFirstMeasure = true;
                        }
						counter++;
					}
					// Logged when no event landed on the computed start or end; processing of the
					// route continues.
					if (!hasFirstMeasure || !hasLastMeasure)
					{
						baseline.Log.Error(EnumLogType.Function, "Startpoint and/or endpoint could not be determined. Unhandled situation.");
					}

					routeFeature = routeCursor.NextFeature();
				}
				if (System.Runtime.InteropServices.Marshal.IsComObject(routeCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(routeCursor);

				baseline.Log.Debug(EnumLogType.Function, "Start AddVertices");
				// Adds vertices to route lines at event points that have none yet, where the
				// event's measure fits the line.
				AddVertices(routeList, routeFeatureClass);
				baseline.Log.Debug(EnumLogType.Function, "Start AddEvents");

				// Add events to eventtable
				// Calculate interpolated elevations
				// Flip left and right if that is needed
				ITable eventTable = TableHelper.OpenTable(workspace, datasetProperties.EventDatasetProperties.Name);
				// Without the event table no edits, duplicate copy or result check happen for this
				// dataset, but the layers are still reassigned below.
				if (eventTable == null)
				{
					baseline.Log.Error(EnumLogType.Function, String.Format("Could not open table: {0}", datasetProperties.EventDatasetProperties.Name));
				}
				else
				{
                    // Folded duplicate rows are deleted first, then the kept rows get their merged
                    // values, then vertex events are inserted; CheckResults runs last so it also
                    // sees the inserted rows.
                    DeleteRedundantEvents(deleteOIDs, eventTable);
			
                    UpdateEvents(routeList, eventTable);
                    AddEventsAndSetElevation(routeList, eventTable);

                    CopyDuplicateEventsToEventTable(workspace, datasetProperties, errorList);
                    CheckResults(eventTable, routeFeatureClass, datasetProperties);
				}

                // Reopened so the layer handed to the map reflects the edited tables.
                eventFeatureClass = FeatureClassHelper.OpenRoutePointEventFeatureClass(workspace, datasetProperties.RouteDatasetProperties.Name, workspace, datasetProperties.EventDatasetProperties.Name);

                baseline.MapHelper.AssignDatasourceToLayer(settings.ActiveVariant, routeFeatureClass);
                baseline.MapHelper.AssignDatasourceToLayer(settings.ActiveVariant, eventFeatureClass);
            }
        }

        /// <summary>
        /// Copies unique duplicate events after conversion to the event table
        /// For example HDL-lines that have two parallel lines with same end/startpoints and endpoints one creates points that share the same location, but with the same location and different measure in the attribute table
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="datasetProperties"></param>
        /// <param name="errorList"></param>
        private void CopyDuplicateEventsToEventTable(IWorkspace workspace, ConversionLinePointDatasetProperties datasetProperties, CommaDelimitedStringCollection errorList)
        {
            // Copies the rows of the listed OIDs, e.g. "OBJECTID in (5,8)", to
            // <EventName>_Duplicate at the workspace root; with no listed OIDs nothing is written.
            if (errorList.Count == 0) { return; }

            string whereclause = string.Format("{0} in ({1})", "OBJECTID", errorList);
            baseline.GeoProcessor.CopyRows(workspace.PathName + "\\" + datasetProperties.EventDatasetProperties.Name, workspace.PathName + "\\", datasetProperties.EventDatasetProperties.Name + "_Duplicate", whereclause);
        }

        /// <summary>
        /// Tool users should always check the results manually for any -999 values
        /// Extract the hits from the event table and add, together with the corresponding route geometry to the GDB
        /// Capture undefined routes in attribute table and geometry
        /// </summary>
        /// <param name="onDiskEventTable"></param>
        /// <param name="routeFeatureClass"></param>
        /// <param name="datasetProperties"></param>
        private void CheckResults(ITable onDiskEventTable, IFeatureClass routeFeatureClass, ConversionLinePointDatasetProperties datasetProperties)
        {
            // Builds "FIELD = -999" for every value field the dataset has and joins them with OR,
            // e.g. "KRUINHOOGTE = -999 OR TEENHOOGTE = -999". Every NUMMER with a matching event
            // is collected once; those routes and all their events are copied to
            // *_IncorrectElevation copies and then deleted from the event table and the route
            // feature class.
            IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant);

            List<string> undefinedFields = new List<string>();

            string whereClause = string.Empty;

            if (datasetProperties.Fields["KRUINHOOGTE"])
            {
                undefinedFields.Add("KRUINHOOGTE = " + DummyValue.ToString(baseline.CustomCultureInfo)); ;
            }
            if (datasetProperties.Fields["TEENHOOGTE"])
            {
                undefinedFields.Add("TEENHOOGTE = " + DummyValue.ToString(baseline.CustomCultureInfo));
            }
            if (datasetProperties.Fields["LINKERHOOGTE"])
            {
                undefinedFields.Add("LINKERHOOGTE = " + DummyValue.ToString(baseline.CustomCultureInfo));
            }
            if (datasetProperties.Fields["RECHTERHOOGTE"])
            {
                undefinedFields.Add("RECHTERHOOGTE = " + DummyValue.ToString(baseline.CustomCultureInfo));
            }
            if (datasetProperties.Fields["KRUINBREEDTE"])
            {
                undefinedFields.Add("KRUINBREEDTE = " + DummyValue.ToString(baseline.CustomCultureInfo));
            }
            if (datasetProperties.Fields["TALUDHELLINGLINKS"])
            {
                undefinedFields.Add("TALUDHELLINGLINKS = " + DummyValue.ToString(baseline.CustomCultureInfo));
            }
            if (datasetProperties.Fields["TALUDHELLINGRECHTS"])
            {
                undefinedFields.Add("TALUDHELLINGRECHTS = " + DummyValue.ToString(baseline.CustomCultureInfo));
            }
            foreach (string undefinedField in undefinedFields)
            {
                // Conditions are joined with OR, so a row with any undefined value matches.
                if (whereClause != String.Empty)
                {
                    whereClause += " OR ";
                }
                whereClause += undefinedField;
            }

            CommaDelimitedStringCollection errorList = new CommaDelimitedStringCollection();

            IQueryFilter eventQueryFilter = new QueryFilterClass();
            eventQueryFilter.WhereClause = whereClause;
            ICursor eventCursor = onDiskEventTable.Search(eventQueryFilter, true);
            IRow eventRow = eventCursor.NextRow();
            while (eventRow != null)
            {
                string resultNummer = Convert.ToInt32(eventRow.get_Value(eventRow.Fields.FindField("NUMMER"))).ToString(baseline.CustomCultureInfo);
                // Each route number is listed once, however many of its events match.
                if (!errorList.Contains(resultNummer)) { errorList.Add(resultNummer); }
                eventRow = eventCursor.NextRow();
            }
            if (eventCursor != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(eventCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(eventCursor);
            if (eventRow != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(eventRow)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(eventRow);

            if (errorList.Count > 0)
            {
                baseline.Log.Warn(EnumLogType.Function, string.Format("Routes with -999 values are deleted from {0}: Routes with NUMMER: {1} ", datasetProperties.RouteDatasetProperties.Name, errorList));
                // e.g. "NUMMER in (3,17)"; the same clause selects the route copies, the event
                // copies and the rows to delete.
                whereClause = string.Format("NUMMER in ({0})", errorList);
                baseline.GeoProcessor.CopyFeatures(workspace.PathName + "\\" + datasetProperties.RouteDatasetProperties.FeatureDatasetName + "\\" + datasetProperties.RouteDatasetProperties.Name, workspace.PathName + "\\" + datasetProperties.RouteDatasetProperties.FeatureDatasetName, datasetProperties.RouteDatasetProperties.Name + "_IncorrectElevation", whereClause);
                baseline.GeoProcessor.CopyRows(workspace.PathName + "\\" + datasetProperties.EventDatasetProperties.Name, workspace.PathName + "\\", datasetProperties.EventDatasetProperties.Name + "_IncorrectElevation", whereClause);
                IQueryFilter queryFilter = new QueryFilterClass();
                queryFilter.WhereClause = whereClause;
                // Events are deleted first, then the routes with the same numbers.
                onDiskEventTable.DeleteSearchedRows(queryFilter);
                (routeFeatureClass as ITable).DeleteSearchedRows(queryFilter);
            }
        }

        /// <summary>
        /// Updates the z-value of an ElevationEvent if other features are already located at the same location(x,y)
        /// This situation mostly occurs if there are parallel tracks where endpoints overlap
        /// For example HDL-lines that have two parallel lines with same end/startpoints and endpoints one creates points that share the same location, but with the same location and different measure in the attribute table
        /// </summary>
        /// <param name="routes"></param>
        /// <param name="currentEvent"></param>
        private void UpdateEventIfOtherEventOnSameLocation(List<ElevationRoute> routes, ElevationEvent currentEvent)
        {
	        // Searches every route for another event at exactly the same X and Y (plain double
	        // equality) and, for the first found, copies each of its values that is not the dummy
	        // onto the current event, then stops. Coordinates that differ even slightly do not
	        // match, and the current event itself is excluded by reference.
	        foreach (ElevationRoute route in routes)
	        {
	            List<ElevationEvent> events = route.Events.FindAll(e => e.X == currentEvent.X);
	            if (events.Count != 0)
	            {
	                ElevationEvent eEvent = events.Find(e => e.Y == currentEvent.Y && e != currentEvent);
	                if (eEvent != null)
	                {
	                    if (eEvent.Kruinhoogte != DummyValue && eEvent.Kruinhoogte != -999) currentEvent.Kruinhoogte = eEvent.Kruinhoogte;
	                    if (eEvent.Teenhoogte != DummyValue && eEvent.Teenhoogte != -999) currentEvent.Teenhoogte = eEvent.Teenhoogte;
	                    if (eEvent.Linkerhoogte != DummyValue && eEvent.Linkerhoogte != -999) currentEvent.Linkerhoogte = eEvent.Linkerhoogte;
	                    if (eEvent.Rechterhoogte != DummyValue && eEvent.Rechterhoogte != -999) currentEvent.Rechterhoogte = eEvent.Rechterhoogte;
	                    if (eEvent.Kruinbreedte != DummyValue && eEvent.Kruinbreedte != -999) currentEvent.Kruinbreedte = eEvent.Kruinbreedte;
	                    if (eEvent.Taludhellinglinks != DummyValue && eEvent.Taludhellinglinks != -999) currentEvent.Taludhellinglinks = eEvent.Taludhellinglinks;
	                    if (eEvent.Taludhellingrechts != DummyValue && eEvent.Taludhellingrechts != -999) currentEvent.Taludhellingrechts = eEvent.Taludhellingrechts;
	                    if (eEvent.Ruwheidscode != -999) currentEvent.Ruwheidscode = eEvent.Ruwheidscode;
	                    return;
	                }
	            }
	        }
		}

		/// <summary>
		/// Combines the values of two events on the same measure into the existing event
		/// </summary>
		/// <param name="existingEvent"></param>
		/// <param name="newEvent"></param>
		private bool CorrectDoubleMeasure(ElevationEvent existingEvent, ElevationEvent newEvent)
		{
			// Folds two events on one measure into the existing one. The higher crest is kept; if
			// it equals either left height within Tolerance it also becomes the left height and
			// the right takes the lower of the two, otherwise it becomes the right height and the
			// left takes the lower. Toe, crest width, slopes and roughness take the lower value.
			// Example: existing crest 5.2, left 5.2, right 3.0 and new crest 5.0, left 4.0, right
			// 2.5 give crest 5.2, left 5.2, right 2.5 and return true. A -999 in either event wins
			// every minimum.
			bool changed = false;
			double newHe, newLi;
			double newHw = existingEvent.Kruinhoogte > newEvent.Kruinhoogte ? existingEvent.Kruinhoogte : newEvent.Kruinhoogte;
			if (Math.Abs(newHw - existingEvent.Linkerhoogte) < Tolerance || Math.Abs(newHw - newEvent.Linkerhoogte) < Tolerance)
			{
				// somewhere else du dyke
				newLi = newHw;
				newHe = existingEvent.Rechterhoogte < newEvent.Rechterhoogte ? existingEvent.Rechterhoogte : newEvent.Rechterhoogte;
			}
			else
			{
				// somewhere in the dyke
				newHe = newHw;
				newLi = existingEvent.Linkerhoogte < newEvent.Linkerhoogte ? existingEvent.Linkerhoogte : newEvent.Linkerhoogte;
			}
			double newHt = existingEvent.Teenhoogte < newEvent.Teenhoogte ? existingEvent.Teenhoogte : newEvent.Teenhoogte;

			// Changes to the four heights count only beyond Tolerance; the lower values below
			// count as a change whenever they replace anything.
			if (Math.Abs(existingEvent.Kruinhoogte - newHw) >= Tolerance || Math.Abs(existingEvent.Linkerhoogte - newLi) >= Tolerance || Math.Abs(existingEvent.Rechterhoogte - newHe) >= Tolerance || Math.Abs(existingEvent.Teenhoogte - newHt) >= Tolerance)
			{
				changed = true;
			}
			existingEvent.Kruinhoogte = newHw;
			existingEvent.Linkerhoogte = newLi;
			existingEvent.Rechterhoogte = newHe;
			existingEvent.Teenhoogte = newHt;

			// Each lower value replaces the existing one and marks the event as changed.
			if (existingEvent.Kruinbreedte > newEvent.Kruinbreedte)
			{
				existingEvent.Kruinbreedte = newEvent.Kruinbreedte;
				changed = true;
			}
			if (existingEvent.Taludhellinglinks > newEvent.Taludhellinglinks)
			{
				existingEvent.Taludhellinglinks = newEvent.Taludhellinglinks;
				changed = true;
			}
			if (existingEvent.Taludhellingrechts > newEvent.Taludhellingrechts)
			{
				existingEvent.Taludhellingrechts = newEvent.Taludhellingrechts;
				changed = true;
			}
			if (existingEvent.Ruwheidscode > newEvent.Ruwheidscode)
			{
				existingEvent.Ruwheidscode = newEvent.Ruwheidscode;
				changed = true;
			}
			return changed;
		}

		/// <summary>
		/// For each route, writes the in-memory values of events flagged NeedsUpdate back to their
		/// rows, selected by an OID IN clause. Only fields the dataset has are written, and each
		/// row is matched to its event by OID.
		/// </summary>
		private void UpdateEvents(List<ElevationRoute> routeList, ITable eventTable)
		{
            // Update bug fix
            foreach (ElevationRoute elevationRoute in routeList)
            {
                List<ElevationEvent> eventsRequiringUpdate = elevationRoute.Events.FindAll(eEvent => eEvent.NeedsUpdate);

                CommaDelimitedStringCollection eventOIDs = new CommaDelimitedStringCollection();
                foreach (ElevationEvent eEvent in eventsRequiringUpdate)
                {
                    eventOIDs.Add(eEvent.OID.ToString(baseline.CustomCultureInfo));
                }
                if (eventOIDs.Count != 0)
                {
                    IQueryFilter queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = string.Format("{0} in ({1})", eventTable.OIDFieldName, eventOIDs);
                    // Recycling update cursor: the row object is reused, so it is written back
                    // with UpdateRow before the next row is fetched.
                    ICursor cursor = eventTable.Update(queryFilter, true);
                    IRow eventRow = cursor.NextRow();
                    while (eventRow != null)
                    {
                        ElevationEvent eEvent = eventsRequiringUpdate.Find(e => e.OID == eventRow.OID);
                        if (elevationRoute.DatasetProperties.Fields["KRUINHOOGTE"])
                            eventRow.set_Value(eventRow.Fields.FindField("KRUINHOOGTE"), eEvent.Kruinhoogte);
                        if (elevationRoute.DatasetProperties.Fields["TEENHOOGTE"])
                            eventRow.set_Value(eventRow.Fields.FindField("TEENHOOGTE"), eEvent.Teenhoogte);
                        if (elevationRoute.DatasetProperties.Fields["LINKERHOOGTE"])
                            eventRow.set_Value(eventRow.Fields.FindField("LINKERHOOGTE"), eEvent.Linkerhoogte);
                        if (elevationRoute.DatasetProperties.Fields["RECHTERHOOGTE"])
                            eventRow.set_Value(eventRow.Fields.FindField("RECHTERHOOGTE"), eEvent.Rechterhoogte);
                        if (elevationRoute.DatasetProperties.Fields["KRUINBREEDTE"])
                            eventRow.set_Value(eventRow.Fields.FindField("KRUINBREEDTE"), eEvent.Kruinbreedte);
                        if (elevationRoute.DatasetProperties.Fields["TALUDHELLINGRECHTS"])
                            eventRow.set_Value(eventRow.Fields.FindField("TALUDHELLINGRECHTS"), eEvent.Taludhellingrechts);
                        if (elevationRoute.DatasetProperties.Fields["TALUDHELLINGLINKS"])
                            eventRow.set_Value(eventRow.Fields.FindField("TALUDHELLINGLINKS"), eEvent.Taludhellinglinks);
                        if (elevationRoute.DatasetProperties.Fields["RUWHEIDSCODE"])
                            eventRow.set_Value(eventRow.Fields.FindField("RUWHEIDSCODE"), eEvent.Ruwheidscode);
                        cursor.UpdateRow(eventRow);
                        eventRow = cursor.NextRow();
                    }
                    if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cursor);
                    if (eventRow != null)
                        if (System.Runtime.InteropServices.Marshal.IsComObject(eventRow)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(eventRow);
                }
            }
        }

        /// <summary>
        /// Deletes the folded duplicate rows by OID in one statement; a failure is logged and the
        /// conversion goes on with those rows still present.
        /// </summary>
        private void DeleteRedundantEvents(List<int> eventsToDelete, ITable eventTable)
        {
            try
            {
                CommaDelimitedStringCollection deleteOIDsList = new CommaDelimitedStringCollection();
                foreach (int deleteOID in eventsToDelete)
                {
                    deleteOIDsList.Add(deleteOID.ToString(baseline.CustomCultureInfo));
                }
                if (deleteOIDsList.Count > 0)
                {
                    IQueryFilter queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = string.Format("{0} in ({1})", eventTable.OIDFieldName, deleteOIDsList);
                    eventTable.DeleteSearchedRows(queryFilter);
                }
            }
            catch (Exception ex)
            {
                baseline.Log.Error(EnumLogType.Function, string.Format("Error deleting redundant points: {0}", ex.Message));
            }
        }

        #region DatasetProperties

        /// <summary>
        /// Maps each dataset key set to true to its route feature class, event table and field
        /// flags; keys not listed, including "conversion" and "renumber", are ignored. The
        /// resulting order follows the dictionary's enumeration order.
        /// </summary>
        List<ConversionLinePointDatasetProperties> GetConversionLinePointDatasetPropertiesList(Dictionary<string, bool> paramDict)
        {
            List<ConversionLinePointDatasetProperties> datasetPropertiesList = new List<ConversionLinePointDatasetProperties>();
            foreach (KeyValuePair<string, bool> pair in paramDict)
            {
                if (pair.Value)
                {
                    switch (pair.Key)
                    {
                        case "kade":
                            ConversionLinePointDatasetProperties dp = new ConversionLinePointDatasetProperties(GeoDatabaseHelper.DataProtocol.KadesRoutes, GeoDatabaseHelper.DataProtocol.KadesEvents, new bool[] { true, false, true, true, true, true, true, true });
                            datasetPropertiesList.Add(dp);
                            break;
                        case "krib":
                            ConversionLinePointDatasetProperties dp2 = new ConversionLinePointDatasetProperties(GeoDatabaseHelper.DataProtocol.KribbenRoutes, GeoDatabaseHelper.DataProtocol.KribbenEvents, new bool[] { true, false, true, true, true, true, true, true });
                            datasetPropertiesList.Add(dp2);
                            break;
                        case "hverschil":
                            ConversionLinePointDatasetProperties dp3 = new ConversionLinePointDatasetProperties(GeoDatabaseHelper.DataProtocol.HoogteverschilLijnenRoutes, GeoDatabaseHelper.DataProtocol.HoogteverschilLijnenEvents, new bool[] { true, false, true, true, true, true, true, true });
                            datasetPropertiesList.Add(dp3);
                            break;
                        case "ban":
                            ConversionLinePointDatasetProperties dp4 = new ConversionLinePointDatasetProperties(GeoDatabaseHelper.DataProtocol.BandijkenRoutes, GeoDatabaseHelper.DataProtocol.BandijkenEvents, new bool[] { true, true, false, false, false, false, false, false });
                            datasetPropertiesList.Add(dp4);
                            break;
                        case "breuk":
                            ConversionLinePointDatasetProperties dp5 = new ConversionLinePointDatasetProperties(GeoDatabaseHelper.DataProtocol.BreuklijnenRoutes, GeoDatabaseHelper.DataProtocol.BreuklijnenEvents, new bool[] { true, false, false, false, false, false, false, false });
                            datasetPropertiesList.Add(dp5);
                            break;
                    }
                }
            }
            return datasetPropertiesList;
        }

        #endregion

        /// <summary>
        /// For each event without a vertex, finds route records with its NUMMER that the event
        /// point intersects. If a record already has a vertex within Tolerance of the point, the
        /// event is marked and the search stops; otherwise, when the event's measure lies within
        /// the record's measure range with Tolerance, the line is split at the point to add a
        /// vertex and stored. Events whose point touches no record keep HasVertex false.
        /// </summary>
        private void AddVertices(List<ElevationRoute> routeList, IFeatureClass routeFeatureClass)
        {
            foreach (ElevationRoute route in routeList)
            {
                List<ElevationEvent> eventsWithoutRoutePoints = route.Events.FindAll(eEvent => !eEvent.HasVertex);
                foreach (ElevationEvent eEvent in eventsWithoutRoutePoints)
                {
                    IPolyline line = null;
                    IPoint p = new PointClass();
                    p.PutCoords(eEvent.X, eEvent.Y);
                    ISpatialFilter spatialFilter = new SpatialFilterClass();
                    string routeId = route.RouteId.ToString(baseline.CustomCultureInfo);
                    spatialFilter.WhereClause = "NUMMER = " + routeId;
                    spatialFilter.Geometry = (IGeometry)p;
                    spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    IFeatureCursor cursor = routeFeatureClass.Update(spatialFilter, false);
                    IFeature feature = cursor.NextFeature();
                    while (feature != null)
                    {
                        line = feature.ShapeCopy as IPolyline;
                        IHitTest lineHitTest = line as IHitTest;
                        double dist = 0;
                        int partIndex = 0, segmentIndex = 0;
                        bool rightSide = false;
                        IPoint hit = new PointClass();
                        // Hit test against vertices only, within Tolerance of the event point.
                        if (lineHitTest.HitTest(p, Tolerance, esriGeometryHitPartType.esriGeometryPartVertex, hit, ref dist, ref partIndex, ref segmentIndex, ref rightSide))
                        {
                            eEvent.HasVertex = true;
                            break;
                        }
                        IMCollection lineMCollection = line as IMCollection;
                        // e.g. a record with measures 0 to 100 accepts measures from -0.001 to
                        // 100.001.
                        bool withinMaxMeasure = eEvent.Measure <= lineMCollection.MMax || Math.Abs(eEvent.Measure - lineMCollection.MMax) <= Tolerance;
                        bool withinMinMeasure = eEvent.Measure >= lineMCollection.MMin || Math.Abs(eEvent.Measure - lineMCollection.MMin) <= Tolerance;
                        if (withinMaxMeasure && withinMinMeasure)
                        {
                            int tmpIndex;
                            int newPointIndex;
                            bool hasNewVertex;
                            (line as IPolycurve).SplitAtPoint(p, true, false, out hasNewVertex, out tmpIndex, out newPointIndex);
                            // The split projects the point onto the line and inserts a vertex in
                            // the existing path instead of making a new part; the changed line is
                            // written with Store.
                            feature.Shape = line;
                            feature.Store();
                            if (hasNewVertex)
                            {
                                eEvent.HasVertex = true;
                            }
                            else
                            {
                                baseline.Log.Warn(EnumLogType.Function, "Failed to create vertex at " + p.X.ToString(baseline.CustomCultureInfo) + ", " + p.Y.ToString(baseline.CustomCultureInfo));
                            }
                        }
                        feature = cursor.NextFeature();
                    }
                    if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cursor);
                }
            }
        }

        /// <summary>
        /// Inserts every event not yet in the table, in measure order per route, after filling its
        /// values: a first point copies from the next event already in the table, a last point
        /// copies from the event before it, and a point in between interpolates between the event
        /// before it and the next table event, or copies the event before it when none follows.
        /// Since events are handled in ascending order, the event before may itself be a new one
        /// filled just earlier. Values from an event at the same X and Y on any route then override
        /// the filled ones.
        /// </summary>
        private void AddEventsAndSetElevation(List<ElevationRoute> routeList, ITable eventTable)
        {
            ICursor insertCursor = eventTable.Insert(true);
            IRowBuffer insertRowBuffer = eventTable.CreateRowBuffer();

            List<int> routesWithUndefinedPoints = new List<int>();

            foreach (ElevationRoute route in routeList)
            {
                ConversionLinePointDatasetProperties datasetProperties = route.DatasetProperties;
                // Sorting makes list neighbours the neighbours along the route, which the index
                // arithmetic below relies on.
                route.Events.Sort(CompareByMeasures);

                // FindAll keeps the sorted order, so new events are filled from start to end.
                List<ElevationEvent> eventsRequriningInsert = route.Events.FindAll(eEvent => !eEvent.ExistsInDatabase);

                if (eventsRequriningInsert.Count > 0)
                {
                    // Only issue warning if it really matters
                    bool hasNonElevationPoint = false;
                    // A route is reported only if one of its new events already holds a non-dummy
                    // value.
                    foreach (ElevationEvent elevationEvent in eventsRequriningInsert)
                    {
                        if (elevationEvent.Kruinhoogte != DummyValue || elevationEvent.Linkerhoogte != DummyValue || elevationEvent.Rechterhoogte != DummyValue || elevationEvent.Teenhoogte != DummyValue || elevationEvent.Kruinbreedte != DummyValue || elevationEvent.Taludhellinglinks != DummyValue || elevationEvent.Taludhellingrechts != DummyValue)
                        {
                            hasNonElevationPoint = true;
                            break;
                        }
                    }
                    if (hasNonElevationPoint)
                    {
                        routesWithUndefinedPoints.Add(route.RouteId);
                    }
                }

                foreach (ElevationEvent eEvent in eventsRequriningInsert)
                {
                    int index = route.Events.IndexOf(eEvent);

                    // Eerste Event? afgehandeld in die van laatste is afgehandeld
                    if (eEvent.IsFirstPointOnLine)
                    {
                        // Finds the first event after this one that exists in the table; e.g. new
                        // events at indexes 0 and 1 and a table event at 2 give offset 2.
                        int offset = 1;
                        while (index + offset < route.Events.Count && !route.Events[index + offset].ExistsInDatabase)
                        {
                            offset++;
                        }
                        // Alleen bestaande events (in factoryklasie ivm Kruinbreedte)
                        if (index + offset == route.Events.Count || !route.Events[index + offset].ExistsInDatabase)
                        {
                            // Niet bij LOC_DIVIDE_AND_MERGE
                            if (route.Events[index].Kruinhoogte == DummyValue &&
                                route.Events[index].Linkerhoogte == DummyValue &&
                                route.Events[index].Rechterhoogte == DummyValue &&
                                route.Events[index].Teenhoogte == DummyValue &&
                                route.Events[index].Kruinbreedte == DummyValue &&
                                route.Events[index].Taludhellinglinks == DummyValue &&
                                route.Events[index].Taludhellingrechts == DummyValue)
                            {
                                // No messages here, these are plain vertices
                            }
                        }
                        else
                        {
                            // The start point takes the values of the first table event after it.
                            CopyElevationValues(route.Events[index + offset], route.Events[index]);
                            // Warns when a field the dataset has was still -999 in the source
                            // event.
                            if ((datasetProperties.Fields["KRUINHOOGTE"] && route.Events[index + offset].Kruinhoogte == DummyValue) ||
                                 (datasetProperties.Fields["LINKERHOOGTE"] && route.Events[index + offset].Linkerhoogte == DummyValue) ||
                                 (datasetProperties.Fields["RECHTERHOOGTE"] && route.Events[index + offset].Rechterhoogte == DummyValue) ||
                                 (datasetProperties.Fields["TEENHOOGTE"] && route.Events[index + offset].Teenhoogte == DummyValue) ||
                                 (datasetProperties.Fields["KRUINBREEDTE"] && route.Events[index + offset].Kruinbreedte == DummyValue) ||
                                 (datasetProperties.Fields["TALUDHELLINGLINKS"] && route.Events[index + offset].Taludhellinglinks == DummyValue) ||
                                 (datasetProperties.Fields["TALUDHELLINGRECHTS"] && route.Events[index + offset].Taludhellingrechts == DummyValue))
                            {
                                baseline.Log.Warn(EnumLogType.Function, string.Format("Interpolation at start of line based on -999 values! measure {0} on route number {1}.", route.Events[index].Measure.ToString(baseline.CustomCultureInfo), route.RouteId.ToString(baseline.CustomCultureInfo)));
                            }
                        }
                    }

                    // laatste punt
                    else if (eEvent.IsLastPointOnLine)
                    {
                        // An event flagged as both first and last goes through the first-point
                        // branch instead.
                        CopyElevationValues(route.Events[index - 1], route.Events[index]);
                        // The warning needs both a defined value in this event and a -999 in the
                        // source for a field the dataset has.
                        if ((route.Events[index].Kruinhoogte != DummyValue || route.Events[index].Linkerhoogte != DummyValue ||
                             route.Events[index].Rechterhoogte != DummyValue || route.Events[index].Teenhoogte != DummyValue ||
                             route.Events[index].Kruinbreedte != DummyValue || route.Events[index].Taludhellinglinks != DummyValue ||
                             route.Events[index].Taludhellingrechts != DummyValue) &&
                            ((datasetProperties.Fields["KRUINHOOGTE"] && route.Events[index - 1].Kruinhoogte == DummyValue) ||
                             (datasetProperties.Fields["LINKERHOOGTE"] && route.Events[index - 1].Linkerhoogte == DummyValue) ||
                             (datasetProperties.Fields["RECHTERHOOGTE"] && route.Events[index - 1].Rechterhoogte == DummyValue) ||
                             (datasetProperties.Fields["TEENHOOGTE"] && route.Events[index - 1].Teenhoogte == DummyValue) ||
                             (datasetProperties.Fields["KRUINBREEDTE"] && route.Events[index - 1].Kruinbreedte == DummyValue) ||
                             (datasetProperties.Fields["TALUDHELLINGLINKS"] && route.Events[index - 1].Taludhellinglinks == DummyValue) ||
                             (datasetProperties.Fields["TALUDHELLINGRECHTS"] && route.Events[index - 1].Taludhellingrechts == DummyValue)))
                        {
                            baseline.Log.Warn(EnumLogType.Function, string.Format("Interpolation at end of line based on -999 values! measure {0} on route number {1}.", route.Events[index].Measure.ToString(baseline.CustomCultureInfo), route.RouteId.ToString(baseline.CustomCultureInfo)));
                        }
                    }

                    // tussenliggende punten
                    else
                    {
                        // Searches ahead for the next table event, passing over other new events.
                        int offset = 1;
                        while (index + offset < route.Events.Count && !route.Events[index + offset].ExistsInDatabase)
                        {
                            offset++;
                        }
                        // Never LOC_DIVIDE_AND_MERGE (except first and last point)
                        if (index + offset < route.Events.Count)
                        {
                            // Interpolation uses the event directly before, which may be a new one
                            // filled just earlier, and the next table event.
                            InterpolateElevation(route.Events[index], route.Events[index - 1], route.Events[index + offset]);
                            if ((datasetProperties.Fields["KRUINHOOGTE"] && route.Events[index + offset].Kruinhoogte == DummyValue) ||
                                (datasetProperties.Fields["LINKERHOOGTE"] && route.Events[index + offset].Linkerhoogte == DummyValue) ||
                                (datasetProperties.Fields["RECHTERHOOGTE"] && route.Events[index + offset].Rechterhoogte == DummyValue) ||
                                (datasetProperties.Fields["TEENHOOGTE"] && route.Events[index + offset].Teenhoogte == DummyValue) ||
                                (datasetProperties.Fields["KRUINBREEDTE"] && route.Events[index + offset].Kruinbreedte == DummyValue) ||
                                (datasetProperties.Fields["TALUDHELLINGLINKS"] && route.Events[index + offset].Taludhellinglinks == DummyValue) ||
                                (datasetProperties.Fields["TALUDHELLINGRECHTS"] && route.Events[index + offset].Taludhellingrechts == DummyValue))
                            {
                                baseline.Log.Warn(EnumLogType.Function, string.Format("Interpolation based on -999 values! measure {0} on route number {1}.", route.Events[index].Measure.ToString(baseline.CustomCultureInfo), route.RouteId.ToString(baseline.CustomCultureInfo)));
                            }
                        }
                        else
                        {
                            // No table event follows, so values are copied from the event before.
                            CopyElevationValues(route.Events[index - 1], route.Events[index]);
                            // Only log error if no update was done
                            if (route.Events[index].Kruinhoogte != DummyValue || route.Events[index].Linkerhoogte != DummyValue || route.Events[index].Rechterhoogte != DummyValue || route.Events[index].Teenhoogte != DummyValue || route.Events[index].Kruinbreedte != DummyValue || route.Events[index].Taludhellinglinks != DummyValue || route.Events[index].Taludhellingrechts != DummyValue)
                            {
                                if ((datasetProperties.Fields["KRUINHOOGTE"] && route.Events[index - 1].Kruinhoogte == DummyValue) ||
                                    (datasetProperties.Fields["LINKERHOOGTE"] && route.Events[index - 1].Linkerhoogte == DummyValue) ||
                                    (datasetProperties.Fields["RECHTERHOOGTE"] && route.Events[index - 1].Rechterhoogte == DummyValue) ||
                                    (datasetProperties.Fields["TEENHOOGTE"] && route.Events[index - 1].Teenhoogte == DummyValue) ||
                                    (datasetProperties.Fields["KRUINBREEDTE"] && route.Events[index - 1].Kruinbreedte == DummyValue) ||
                                    (datasetProperties.Fields["TALUDHELLINGLINKS"] && route.Events[index - 1].Taludhellinglinks == DummyValue) ||
                                    (datasetProperties.Fields["TALUDHELLINGRECHTS"] && route.Events[index - 1].Taludhellingrechts == DummyValue))
                                {
                                    baseline.Log.Warn(EnumLogType.Function, string.Format("-999 values copied! measure {0} on route number {1}.", route.Events[index].Measure.ToString(baseline.CustomCultureInfo), route.RouteId.ToString(baseline.CustomCultureInfo)));
                                }
                            }
                        }
                    }

                    // This function takes care of events with identical point x,y values
                    UpdateEventIfOtherEventOnSameLocation(routeList, route.Events[index]);

                    // Only fields the dataset has are set; MEASURE and NUMMER are always set.
                    if (datasetProperties.Fields["KRUINHOOGTE"])
                        insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("KRUINHOOGTE"), route.Events[index].Kruinhoogte);
                    if (datasetProperties.Fields["TEENHOOGTE"])
                        insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("TEENHOOGTE"), route.Events[index].Teenhoogte);
                    if (datasetProperties.Fields["LINKERHOOGTE"])
                        insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("LINKERHOOGTE"), route.Events[index].Linkerhoogte);
                    if (datasetProperties.Fields["RECHTERHOOGTE"])
                        insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("RECHTERHOOGTE"), route.Events[index].Rechterhoogte);
                    if (datasetProperties.Fields["KRUINBREEDTE"])
                        insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("KRUINBREEDTE"), route.Events[index].Kruinbreedte);
                    if (datasetProperties.Fields["TALUDHELLINGLINKS"])
                        insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("TALUDHELLINGLINKS"), route.Events[index].Taludhellinglinks);
                    if (datasetProperties.Fields["TALUDHELLINGRECHTS"])
                        insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("TALUDHELLINGRECHTS"), route.Events[index].Taludhellingrechts);
                    if (datasetProperties.Fields["RUWHEIDSCODE"])
                        insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("RUWHEIDSCODE"), route.Events[index].Ruwheidscode);

                    insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("MEASURE"), route.Events[index].Measure);
                    insertRowBuffer.set_Value(insertRowBuffer.Fields.FindField("NUMMER"), route.RouteId);
                    insertCursor.InsertRow(insertRowBuffer);
                }
            }
            // The route numbers are logged sorted, e.g. "3, 12, 40".
            if (routesWithUndefinedPoints.Count > 0)
            {
                baseline.Log.Warn(EnumLogType.Function, "Elevation points are added to the following routes (values are assigned by interpolation or by copying values from last available point at start or end of line):");
                routesWithUndefinedPoints.Sort();
                string routserString = string.Empty;
                foreach (int routeNumber in routesWithUndefinedPoints)
                {
                    routserString += routeNumber.ToString(baseline.CustomCultureInfo) + ", ";
                }
              baseline.Log.Warn(EnumLogType.Function, routserString.Trim().TrimEnd(','));                
            }
            // Flush sends the buffered inserts of every route at once, after the loop.
            insertCursor.Flush();
            if (System.Runtime.InteropServices.Marshal.IsComObject(insertCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(insertCursor);
            if (System.Runtime.InteropServices.Marshal.IsComObject(insertRowBuffer)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(insertRowBuffer);
        }

        /// <summary>
        /// Copies all eight attributes, roughness included, whereas InterpolateElevation leaves
        /// roughness as it was.
        /// </summary>
        private void CopyElevationValues(ElevationEvent fromEvent, ElevationEvent toEvent)
        {
            toEvent.Kruinhoogte = fromEvent.Kruinhoogte;
            toEvent.Teenhoogte = fromEvent.Teenhoogte;
            toEvent.Linkerhoogte = fromEvent.Linkerhoogte;
            toEvent.Rechterhoogte = fromEvent.Rechterhoogte;
            toEvent.Kruinbreedte = fromEvent.Kruinbreedte;
            toEvent.Taludhellinglinks = fromEvent.Taludhellinglinks;
            toEvent.Taludhellingrechts = fromEvent.Taludhellingrechts;
            toEvent.Ruwheidscode = fromEvent.Ruwheidscode;
        }

        /// <summary>
        /// Ascending order by measure for List.Sort; equal measures compare as 0, and List.Sort
        /// does not keep their original order.
        /// </summary>
        static int CompareByMeasures(ElevationEvent e1, ElevationEvent e2)
        {
            if (e1.Measure > e2.Measure)
            {
                return 1;
            }
            if (e1.Measure < e2.Measure)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Linear interpolation by straight-line distance in X and Y, not by measure. Example: prev
        /// at (0,0) with crest 4.0, current at (3,4) and next at (6,8) with crest 6.0 give lengths
        /// 5 and 5, ratio 0.5 and crest 5.0. When prev and next share a location, the next event's
        /// values are copied instead. Roughness is not touched.
        /// </summary>
        private void InterpolateElevation(ElevationEvent eCurrent, ElevationEvent ePrev, ElevationEvent eNext)
        {
            if (Math.Sqrt(Math.Pow(eNext.X - ePrev.X, 2) + Math.Pow(eNext.Y - ePrev.Y, 2)) == 0.0)
            {
                eCurrent.Kruinhoogte = eNext.Kruinhoogte;
                eCurrent.Teenhoogte = eNext.Teenhoogte;
                eCurrent.Linkerhoogte = eNext.Linkerhoogte;
                eCurrent.Rechterhoogte = eNext.Rechterhoogte;
                eCurrent.Kruinbreedte = eNext.Kruinbreedte;
                eCurrent.Taludhellinglinks = eNext.Taludhellinglinks;
                eCurrent.Taludhellingrechts = eNext.Taludhellingrechts;
                return;
            }
            double lengthPrev = Math.Sqrt(Math.Pow(eCurrent.X - ePrev.X, 2) + Math.Pow(eCurrent.Y - ePrev.Y, 2));
            double lengthNext = Math.Pow(eNext.X - eCurrent.X, 2) + Math.Pow(eNext.Y - eCurrent.Y, 2);
            lengthNext = Math.Sqrt(lengthNext);
            double ratio = 0;
            // Share of the way from prev to current: 0 at prev, 1 at next.
            ratio = (lengthPrev) / (lengthPrev + lengthNext);
            eCurrent.Kruinhoogte = ePrev.Kruinhoogte + ((eNext.Kruinhoogte - ePrev.Kruinhoogte) * ratio);
            eCurrent.Teenhoogte = ePrev.Teenhoogte + ((eNext.Teenhoogte - ePrev.Teenhoogte) * ratio);
            eCurrent.Linkerhoogte = ePrev.Linkerhoogte + ((eNext.Linkerhoogte - ePrev.Linkerhoogte) * ratio);
            eCurrent.Rechterhoogte = ePrev.Rechterhoogte + ((eNext.Rechterhoogte - ePrev.Rechterhoogte) * ratio);
            eCurrent.Kruinbreedte = ePrev.Kruinbreedte + ((eNext.Kruinbreedte - ePrev.Kruinbreedte) * ratio);
            eCurrent.Taludhellinglinks = ePrev.Taludhellinglinks + ((eNext.Taludhellinglinks - ePrev.Taludhellinglinks) * ratio);
            eCurrent.Taludhellingrechts = ePrev.Taludhellingrechts + ((eNext.Taludhellingrechts - ePrev.Taludhellingrechts) * ratio);
        }
		#endregion
	}
}
