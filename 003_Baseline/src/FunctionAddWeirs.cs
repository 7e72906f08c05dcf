/*
 * Merges the ticked weir types into one overlaten route feature class and one overlaten event
 * table in the active variant's baseline geodatabase. The constructor turns the UI's name-to-flag
 * dictionary into numbered Route entries and opens the workspace once. Validate checks that every
 * selected route feature class and event table exists and that no height field holds -999. Execute
 * copies each source pair into memory, stamps each route copy with its type number, and shifts
 * NUMMER so numbers from different types never collide, then merges everything into the targets,
 * copying the targets from the template first when they are missing. WriteToListFile works only
 * from the UI flags and is independent of the other methods.
 */
using Baseline.Localization;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Reflection;
using System.Text;

namespace Baseline
{
    public class FunctionAddWeirs : BatchFunction
    {
        #region Fields
        /// <summary>
        /// Keys are UI option names and values say whether each option was ticked; the constructor
        /// only acts on "Kribben", "Kades" and "Hoogteverschillijnen", but WriteToListFile writes
        /// every ticked key, including any others.
        /// </summary>
        private Dictionary<string, bool> paramDict;
        /// <summary>
        /// The key is the code written into the merged TYPE field: 1 for kribben, 2 for kades, 3
        /// for hoogteverschillijnen. Because the keys come from a dictionary, each code is added at
        /// most once and Add cannot hit a duplicate.
        /// </summary>
        private Dictionary<int, Route> routes;
        private IWorkspace workspace;
        #endregion

        #region Constructors
        public FunctionAddWeirs(Object uiResult) 
            : base("Add Weirs", -1)
        {
            // The cast throws if the UI result is not a Dictionary<string, bool>; a null result
            // leaves paramDict null, and the foreach below then throws.
            paramDict = (Dictionary<string, bool>)uiResult;

            routes = new Dictionary<int, Route>();
            foreach (KeyValuePair<string, bool> p in paramDict)
            {
                if (p.Key == "Kribben" && p.Value)
                    routes.Add(1, new Route(GeoDatabaseHelper.DataProtocol.KribbenRoutes.Name, GeoDatabaseHelper.DataProtocol.KribbenEvents.Name));
                else if (p.Key == "Kades" && p.Value)
                    routes.Add(2, new Route(GeoDatabaseHelper.DataProtocol.KadesRoutes.Name, GeoDatabaseHelper.DataProtocol.KadesEvents.Name));
                else if (p.Key == "Hoogteverschillijnen" && p.Value)
                    routes.Add(3, new Route(GeoDatabaseHelper.DataProtocol.HoogteverschilLijnenRoutes.Name, GeoDatabaseHelper.DataProtocol.HoogteverschilLijnenEvents.Name));
            }
            // This opens the workspace once for both Validate and Execute, so the variant that is
            // active at construction time is the one that gets processed.
            workspace = GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant);
            // Execute reports one tick before the loop, one per route and one after each merge;
            // each call posts Progress before incrementing it. With two routes it posts 0, 1, 2,
            // 3, 4, so the last value equals ProgressSteps (2 + 2).
            ProgressSteps = routes.Count + 2;
        }
        #endregion

        #region Overriden public function members
        /// <summary>
        /// Function validates that the source feature and event classes and the target workspaces exist.
        /// </summary>
        public override void Validate()
        {
            // All problems are collected first, so one exception lists every missing dataset and
            // every bad height field together.
            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<int, Route> r in routes)
            {
                if (!FeatureClassHelper.ExistsFeatureClass(workspace, r.Value.RouteFeatureClassName))
                    sb.AppendFormat(String.Format("Route feature class {0} not present in {1}\n", r.Value.RouteFeatureClassName, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB));

                if (!TableHelper.ExistsTable(workspace, r.Value.EventTableName))
                    sb.AppendFormat(String.Format("Route event table {0} not present in {1}\n", r.Value.EventTableName, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB));
                else
                {
                    // validate that tables do not have -999 heights in elevation
                    if (r.Value.EventTableName.ToLower().Contains("kribben"))
                    {
                        // The height fields to check are chosen by a case-insensitive substring
                        // match on the event table name; a name that matches several tokens is
                        // checked against each matching list.
                        foreach (string h in GeoDatabaseHelper.DataProtocol.KribbenEventsHeightFieldNames)
                        {
                            // The filter quotes the field name, e.g. "FIELD" = -999. Each field
                            // with at least one such row adds one error line.
                            if (TableHelper.ExistsSelect(workspace, r.Value.EventTableName, "\"" + h + "\" = -999"))
                                sb.AppendFormat(String.Format("Event table {0} has -999 elevation heights in field {1}\n", r.Value.EventTableName, h));
                        }
                    }

                    if (r.Value.EventTableName.ToLower().Contains("kades"))
                    {
                        foreach (string h in GeoDatabaseHelper.DataProtocol.KadesEventsHeightFieldNames)
                        {
                            if (TableHelper.ExistsSelect(workspace, r.Value.EventTableName, "\"" + h + "\" = -999"))
                                sb.AppendFormat(String.Format("Event table {0} has -999 elevation heights in field {1}\n", r.Value.EventTableName, h));
                        }
                    }

                    if (r.Value.EventTableName.ToLower().Contains("hoogteverschillijnen"))
                    {
                        foreach (string h in GeoDatabaseHelper.DataProtocol.HoogteverschillijnenEventsHeightFieldNames)
                        {
                            if (TableHelper.ExistsSelect(workspace, r.Value.EventTableName, "\"" + h + "\" = -999"))
                                sb.AppendFormat(String.Format("Event table {0} has -999 elevation heights in field {1}\n", r.Value.EventTableName, h));
                        }
                    }
                }
            }

            // On failure the header is prepended and the exception leaves ValidationResult
            // unchanged; it is set to true only when no errors were found.
            if (sb.Length > 0)
            {
                sb.Insert(0, "Validation resulted in the following errors:\n");
                throw new BaselineException(sb.ToString());
            }

            ValidationResult = true;
        }

        public override void Execute()
        {
            // If no weir type was ticked, Execute returns before activating the logger, so nothing
            // is logged and the target datasets are left as they are.
            if (routes.Count == 0) return;

            if (ProgressUpdate != null)
                ProgressUpdate(Progress++);
            baseline.Log.ActivateFunctionLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name, GeoDatabaseHelper.LogPath(settings.ActiveVariant));
            baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Function activated at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Using Baseline geodatabase stored at {0}", workspace.PathName));

            // merge all selected weirs to a single feature class and table
            baseline.Log.Info(EnumLogType.UserActionsDebugging, "Merging route featureclasses");
            // This is the running NUMMER offset. The first route gets offset 0, so its numbers
            // stay as they are.
            int startNummer = 0;
            List<string> inputFeatureClasses = new List<string>();
            List<string> inputEventTables = new List<string>();
            foreach (KeyValuePair<int, Route> r in routes)
            {
                // copy route feature class to in_memory
                string routeCopy = "IN_MEMORY\\fcMergeCandidate" + r.Key;
                // The route key is appended to the in-memory names, so each type gets its own
                // copies; the two lists keep the loop order for the merges below.
                string eventCopy = "IN_MEMORY\\tableMergeCandidate" + r.Key;
                inputFeatureClasses.Add(routeCopy);
                inputEventTables.Add(eventCopy);
                IFeatureClass fCopy = baseline.GeoProcessor.CopyFeatures(workspace.PathName + "\\" + r.Value.RouteFeatureClassName, routeCopy);
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Created in_memory version of route featureclass {0}", r.Value.RouteFeatureClassName));
                baseline.GeoProcessor.CopyRows(workspace.PathName + "\\" + r.Value.EventTableName, eventCopy, true);
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Created in_memory version of event table {0}", r.Value.EventTableName));
                // TYPE exists only on the in-memory copy, so the source route feature class is
                // never changed.
                FeatureClassHelper.AddField(fCopy, "TYPE", esriFieldType.esriFieldTypeSmallInteger, true);
                baseline.GeoProcessor.CalculateField(routeCopy, "TYPE", r.Key.ToString());
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Filled TYPE field with value {0} for in_memory version of route featureclass {1}", r.Key.ToString(), r.Value.RouteFeatureClassName));
                // The same offset is applied to the route copy and the event copy, so event rows
                // still match their route's NUMMER. Example: kribben numbered 1..37, then kades
                // 1..12 with offset 37 become 38..49.
                baseline.GeoProcessor.CalculateField(routeCopy, "NUMMER", startNummer.ToString() + " + [NUMMER]");
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("NUMMER field updated to '{0} + [NUMMER]' for in_memory version of route featureclass {1}", startNummer.ToString(), r.Value.RouteFeatureClassName));
                baseline.GeoProcessor.CalculateField(eventCopy, "NUMMER", startNummer.ToString() + " + [NUMMER]");
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("NUMMER field updated to '{0} + [NUMMER]' for in_memory version of event table {1}", startNummer.ToString(), r.Value.EventTableName));

                // start of next nummer is numeriek hoogste nummer van alle vorige + 1
                ITable t = baseline.GeoProcessor.CalcStatistics(routeCopy, "IN_MEMORY\\stats", "NUMMER max");
                // The statistics result is read from the row with object ID 1 at field index 2 and
                // taken as the new offset. In the example above it becomes 49, so a third type
                // starts at 50. An empty result resets the offset to 0.
                if (t.RowCount(null) > 0)
                {
                    IRow statsRow = t.GetRow(1);
                    // The max is taken after renumbering, so it already includes the offset.
                    startNummer = Convert.ToInt32(statsRow.Value[2]);
                }
                else
                    startNummer = 0;

                if (ProgressUpdate != null)
                    ProgressUpdate(Progress++);
            }

            // merge all in_memory features
            string newRouteName = workspace.PathName + "\\" + GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name;
            // The IWorkspace2 cast is needed only to ask whether a dataset name already exists.
            ESRI.ArcGIS.Geodatabase.IWorkspace2 w = (ESRI.ArcGIS.Geodatabase.IWorkspace2)workspace;
            // A missing OverlatenRoutes is copied from the template variant geodatabase into its
            // feature dataset, so the target exists with the template schema before the merge
            // runs.
            if (!w.get_NameExists(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureClass, GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name))
                baseline.GeoProcessor.CopyTable(baseline.Settings.TemplateVariantGeoDatabasePath + "\\" + GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name, workspace.PathName + "\\" + GeoDatabaseHelper.DataProtocol.OverlatenRoutes.FeatureDatasetName + "\\" + GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name);
            baseline.GeoProcessor.MergeDatasets(inputFeatureClasses, newRouteName, true);
            if (ProgressUpdate != null)
                ProgressUpdate(Progress++);
            // This string is built only for the log message and ends with a trailing "; ".
            String inputString = "";
            foreach(string s in inputFeatureClasses)
                 inputString = inputString + s + "; ";
            baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Merged route featureclasses {0} to featureclass {1}", inputString, GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name));
            // The merged feature class is reopened and set as the data source of the variant's map
            // layer.
            IFeatureClass newRoute = FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name);
            baseline.MapHelper.AssignDatasourceToLayer(settings.ActiveVariant, newRoute);

            String newEventName = workspace.PathName + "\\" + GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name;
            // The event table is copied from the template into the geodatabase root, not into a
            // feature dataset as the routes are.
            if (!w.get_NameExists(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTTable, GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name))
                baseline.GeoProcessor.CopyTable(baseline.Settings.TemplateVariantGeoDatabasePath + "\\" + GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name, workspace.PathName + "\\" + GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name);
            baseline.GeoProcessor.MergeDatasets(inputEventTables, newEventName, true);
            if (ProgressUpdate != null)
                ProgressUpdate(Progress++);
            inputString = "";
            foreach (string s in inputEventTables)
                inputString = inputString + s + "; ";
            baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Merged event tables {0} to event table {1}", inputString, GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name));

            // The event layer depends on the merged routes and the merged events, so it can only
            // be opened after both merges have finished.
            IFeatureClass newEvent = FeatureClassHelper.OpenRoutePointEventFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name, workspace, GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name);
            baseline.MapHelper.AssignDatasourceToLayer(settings.ActiveVariant, newEvent);
            baseline.MapHelper.RefreshContentsView();
            baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Function successfully finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            baseline.Log.FinishFunctionLogger();
        }
        #endregion

        /// <summary>
        /// Writes the names of all ticked options to the weirs list file of the active variant from
        /// baseline.Settings. It returns without writing when there are no flags.
        /// </summary>
        public void WriteToListFile()
        {
            if (paramDict == null || paramDict.Count == 0) return;

            List<string> wList = new List<string>();
            foreach (KeyValuePair<string, bool> p in paramDict)
            {
                if (p.Value)
                    wList.Add(p.Key);
            }
            GeoDatabaseHelper.WriteWeirsListFile(baseline.Settings.ActiveVariant, wList);
        }
    }
}
