/*
 * Shows the roughness-elements dialog for a variant and returns the variant name plus the chosen
 * polygon, line and point feature classes, or null. In batch mode the variant and class names come
 * from the variant's list file. Each name is sorted into a geometry group using the three public
 * lists, and the first flag per class marks whether the file named it. Otherwise both flags come
 * from which classes exist in the baseline geodatabase. The ecotope roughness class is assumed
 * present when clustering is active and must exist otherwise; a missing one throws
 * BaselineException before the dialog opens.
 */
namespace Baseline
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Forms.Progressor;
    using System;
    using ESRI.ArcGIS.Geodatabase;
    using Baseline.Localization;

    /// <summary> Opens a dialog window, where the user can change various import output settings. </summary>
    public class FunctionCreateRoughnessElementsUI
    {
        // Polygon feature classes
        public readonly List<string> PolygonFeatureClasses = new List<string> { GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name,
                                                         GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name,
                                                         GeoDatabaseHelper.DataProtocol.ZomerBed.Name,
                                                         GeoDatabaseHelper.DataProtocol.Plassen.Name,
                                                         GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name};
        // Polyline feature classes
        public readonly List<string> PolylineFeatureClasses = new List<string> { GeoDatabaseHelper.DataProtocol.Lanen.Name,
                                                         GeoDatabaseHelper.DataProtocol.Heggen.Name};
        // Point feature classes
        public readonly List<string> PointFeatureClasses = new List<string> { GeoDatabaseHelper.DataProtocol.Bomen.Name };
        
        /// <summary> Opens a dialog box where the user can change various import output settings. </summary>
        /// <returns>Returns a list with the parameter values.</returns>
        public object Execute(bool batch, bool clusterEcotopesFunctionActivated)
        {
            // Null unless the dialog is confirmed and any overwrite prompt is answered Yes.
            List<Object> batchValue = null;

            Settings settings = BaselineSystem.GetInstance().Settings;

            // Create lists with feature classes that contain the necessary features for the rouhgness elements, if available
            string activeVariant;
            
            string polygons = GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name;
            string polygonEcotopen = GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name;
            string polygonZomerbed = GeoDatabaseHelper.DataProtocol.ZomerBed.Name;
            string polygonPlassen = GeoDatabaseHelper.DataProtocol.Plassen.Name;
            string polygonHoogwatervrij = GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name;

            string polyLinesHedges = GeoDatabaseHelper.DataProtocol.Heggen.Name;
            string polyLinesLanes = GeoDatabaseHelper.DataProtocol.Lanen.Name;

            string pointsTrees = GeoDatabaseHelper.DataProtocol.Bomen.Name;

            // Maps each feature class name to the pair of flags passed to AddCheckBoxListControl.
            // In the batch branch the first flag is whether the list file named the class and the
            // second is whether it exists in the geodatabase. In the default branch both flags are
            // the existence result.
            Dictionary<string, KeyValuePair<bool, bool>> polygonFeatureClasses = new Dictionary<string, KeyValuePair<bool, bool>>();
            Dictionary<string, KeyValuePair<bool, bool>> polyLineFeatureClasses = new Dictionary<string, KeyValuePair<bool, bool>>();
            Dictionary<string, KeyValuePair<bool, bool>> pointFeatureClasses = new Dictionary<string, KeyValuePair<bool, bool>>();

            List<string> objectClasses;

            // Opened in either branch, and used again after the dialog to look for existing
            // roughness output classes.
            IWorkspace workspaceBaselineDatabase = null;

            
            //	- lees het bestand uit
            if (batch && GeoDatabaseHelper.ReadRoughnessElementsListFile(settings.ActiveVariant, out objectClasses))
            {
                // Overwrite correct variant information
                activeVariant = objectClasses[0];

                // check variant correctness
                GeoDatabaseHelper.CheckActiveVariant(activeVariant);

                // The variant read from the list file, not the active variant in Settings, decides
                // which geodatabase is opened and which name the dialog shows.
                workspaceBaselineDatabase = GeoDatabaseHelper.OpenBaselineGDB(activeVariant);

                // open BaselineDatabase and see what feature classes are available and valid
                // geometry type is known at this point
                // check existing feature classes and geometry type
                // only one ecotopenruwheid due to RME Wadden should be present

                List<string> polygonFeatureClassesToProcess = new List<string>();
                List<string> polyLineFeatureClassesToProcess = new List<string>();
                List<string> pointFeatureClassesToProcess = new List<string>();

                // order the list of feature classes
                for (int i = 1; i < objectClasses.Count; i++)
                {
                    // Index 0 holds the variant, so sorting starts at entry 1. Each name must
                    // appear in one of the three public lists. For example, a list file holding
                    // the variant, the Plassen name and the Bomen name puts Plassen in the polygon
                    // group and Bomen in the point group.
                    if (PolygonFeatureClasses.Contains(objectClasses[i]))
                    {
                        polygonFeatureClassesToProcess.Add(objectClasses[i]);
                    }
                    else if (PolylineFeatureClasses.Contains(objectClasses[i]))
                    {
                        polyLineFeatureClassesToProcess.Add(objectClasses[i]);
                    }
                    else if (PointFeatureClasses.Contains(objectClasses[i]))
                    {
                        pointFeatureClassesToProcess.Add(objectClasses[i]);
                    }
                    else
                    {
                        // Any name outside the three lists stops the method before the form is
                        // created. The roughness handler of the batch dialog catches this
                        // exception, shows it and logs it.
                        throw new BaselineException(string.Format(Baseline_UI.ErrorUnknownGeometryType, objectClasses[i], activeVariant));
                    }
                }

                //		controleer het aanwezig zijn van benodigde objectklassen		
                if (clusterEcotopesFunctionActivated)
                {
                    // With clustering active, the ecotope class is not looked up. It is added as
                    // (true, false) whether or not it exists yet.
                    polygonFeatureClasses.Add(polygonEcotopen, new KeyValuePair<bool, bool>(true, false));
                }
                else
                {
                    // check aanwezigheid
                    bool exists;
                    // Without clustering, the ecotope class must already exist in the variant;
                    // otherwise BaselineException is thrown.
                    exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polygonEcotopen);
                    if (!exists)
                    {
                        throw new BaselineException(string.Format(Baseline_UI.ErrorFeatureClassNotInVariant, polygonEcotopen, activeVariant));
                    }
                    else
                    {
                        // exists is always true on this path, so the pair is (true, false), the
                        // same pair as in the clustering case.
                        polygonFeatureClasses.Add(polygonEcotopen, new KeyValuePair<bool, bool>(exists, false));
                    }
                }

                bool existsZomerbed = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polygonZomerbed);
                // The first flag is whether the list file put this class in the polygon group; the
                // second is whether it exists. A class named in the file but missing from the
                // geodatabase gets (true, false).
                polygonFeatureClasses.Add(polygonZomerbed, new KeyValuePair<bool, bool>((polygonFeatureClassesToProcess.IndexOf(polygonZomerbed) != -1 ? true : false), existsZomerbed));

                bool existsPlassen = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polygonPlassen);
                polygonFeatureClasses.Add(polygonPlassen, new KeyValuePair<bool, bool>((polygonFeatureClassesToProcess.IndexOf(polygonPlassen) != -1 ? true : false), existsPlassen));

                bool existsHoogwatervrij = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polygonHoogwatervrij);
                polygonFeatureClasses.Add(polygonHoogwatervrij, new KeyValuePair<bool, bool>((polygonFeatureClassesToProcess.IndexOf(polygonHoogwatervrij) != -1 ? true : false), existsHoogwatervrij));

                bool existsHedges = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polyLinesHedges);
                // Same pattern for the line and point classes: membership in the group sorted from
                // the list file, then existence in the geodatabase.
                polyLineFeatureClasses.Add(polyLinesHedges, new KeyValuePair<bool, bool>((polyLineFeatureClassesToProcess.IndexOf(polyLinesHedges) != -1 ? true : false), existsHedges));

                bool existsLanes = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polyLinesLanes);
                polyLineFeatureClasses.Add(polyLinesLanes, new KeyValuePair<bool, bool>((polyLineFeatureClassesToProcess.IndexOf(polyLinesLanes) != -1 ? true : false), existsLanes));

                bool existsTrees = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, pointsTrees);
                pointFeatureClasses.Add(pointsTrees, new KeyValuePair<bool, bool>((pointFeatureClassesToProcess.IndexOf(pointsTrees) != -1 ? true : false), existsTrees));
            }
            else
            {
                // ga met defaults verder
                activeVariant = settings.ActiveVariant;
                // In the default branch, the active variant from Settings is checked and opened.
                GeoDatabaseHelper.CheckActiveVariant(activeVariant);

                workspaceBaselineDatabase = GeoDatabaseHelper.OpenBaselineGDB(activeVariant);

                if (clusterEcotopesFunctionActivated)
                {
                    // Same ecotope handling as the batch branch, so both paths treat clustering
                    // and a missing class alike.
                    polygonFeatureClasses.Add(polygonEcotopen, new KeyValuePair<bool, bool>(true, false));
                }
                else
                {
                    // check aanwezigheid
                    bool exists;
                    exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polygonEcotopen);
                    if (!exists)
                    {
                        throw new BaselineException(string.Format(Baseline_UI.ErrorFeatureClassNotInVariant, polygonEcotopen, activeVariant));
                    }
                    else
                    {
                        polygonFeatureClasses.Add(polygonEcotopen, new KeyValuePair<bool, bool>(exists, false));
                    }
                }

                bool existsZomerbed = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polygonZomerbed);
                // Without a list file, each class is preselected exactly when it exists.
                polygonFeatureClasses.Add(polygonZomerbed, new KeyValuePair<bool, bool>(existsZomerbed, existsZomerbed));

                bool existsPlassen = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polygonPlassen);
                polygonFeatureClasses.Add(polygonPlassen, new KeyValuePair<bool, bool>(existsPlassen, existsPlassen));

                bool existsHoogwatervrij = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polygonHoogwatervrij);
                polygonFeatureClasses.Add(polygonHoogwatervrij, new KeyValuePair<bool, bool>(existsHoogwatervrij, existsHoogwatervrij));

                bool existsHedges = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polyLinesHedges);
                polyLineFeatureClasses.Add(polyLinesHedges, new KeyValuePair<bool, bool>(existsHedges, existsHedges));

                bool existsLanes = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, polyLinesLanes);
                polyLineFeatureClasses.Add(polyLinesLanes, new KeyValuePair<bool, bool>(existsLanes, existsLanes));

                bool existsTrees = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, pointsTrees);
                pointFeatureClasses.Add(pointsTrees, new KeyValuePair<bool, bool>(existsTrees, existsTrees));
            }

            
            // Display a dialog window with the corresponding parameters
            ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline_UI.DlgCreateRoughnessElements_Title, buttonBarContents, "dest_4_4");
            StringControl activeVariantControl = form.AddStringControl(Baseline_UI.LblActiveVariant, activeVariant, true);

            form.AddLabelControl(Baseline_UI.DlgCreateRoughnessElements_Description);

            var polygonFeatureClassesControl = form.AddCheckBoxListControl(Baseline_UI.LblPolygons, polygonFeatureClasses);
            var polyLineFeatureClassesControl = form.AddCheckBoxListControl(Baseline_UI.LblLines, polyLineFeatureClasses);
            var pointFeatureClassesControl = form.AddCheckBoxListControl(Baseline_UI.LblPoints, pointFeatureClasses);

            form.ShowDialog();

            // Verander de defaults met de ontvangen waarden

            if (form.DialogResult == DialogResult.OK)
            {
                DialogResult overwrite = DialogResult.Yes;

                // The overwrite prompt appears if any of the three roughness output classes
                // already exists. The || operator stops at the first class found.
                if (FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name)
                    || FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name)
                    || FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name))
                {
                    overwrite = BaselineMessageBox.ShowYesNo(Baseline_UI.MessageRuwheidVlakkenLijnenPuntenExists);
                }

                // Declining leaves batchValue null, the same result as Cancel.
                if (overwrite == DialogResult.Yes)
                {
                    // Vorm de batchvalue

                    batchValue = new List<object>();
                    // Entries are positional: the variant name as a string, then the polygon, line
                    // and point selections.
                    batchValue.Add(activeVariantControl.ReturnValue.ToString());
                    batchValue.Add(polygonFeatureClassesControl.ReturnValue);
                    batchValue.Add(polyLineFeatureClassesControl.ReturnValue);
                    batchValue.Add(pointFeatureClassesControl.ReturnValue);
                }
            }

            // Disposed after the ReturnValues are read on every path that reaches it. The
            // exceptions above are thrown before the form exists, so no form is left undisposed by
            // them.
            form.Dispose();

            return batchValue;
        }
    }
}
