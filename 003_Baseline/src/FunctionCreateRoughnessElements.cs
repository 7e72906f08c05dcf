using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Carto;
using System.Reflection;
using System.Text;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>
    /// Lets the user select polygonFeatureClasses or geometry which should be combined to obtain
    /// the roughness profile. The selected polygonFeatureClasses or geometry types are copied to the output geodatabase and
    /// the order of the features in the attribute table is changed accordingly (Ruwheid_vlakken first, then Ruwheid_lijnen,
    /// and finally Ruwheid_vlakken_temp1 or Ruwheid_vlakken_temp2).
    /// 
    /// The first selected type of featureclass is copied to the <see cref="FcScratchRuwheidVlakkenTemp1"/> scratch geodatabase
    /// featureclass. Other selected featurestypes are copied (step-by-step) to <see cref="FcScratchRuwheidVlakkenTemp1"/> or
    /// <see cref="FcScratchRuwheidVlakkenTemp2"/> of the scratch geodatabase depending on whether an even or an uneven index is used.
    /// 
    /// The final result featureclass is the <see cref="FcScratchRuwheidVlakkenTemp2"/> or
    /// <see cref="FcScratchRuwheidVlakkenTemp1"/> depending on whether <see cref="FcScratchRuwheidVlakkenTemp1"/> or
    /// <see cref="FcScratchRuwheidVlakkenTemp2"/> features index is used.
    /// 
    /// The result featureclass is dissolved on <see cref="RuwheidsCodeFieldName"/> and every row is converted to singlepart feature,
    /// and variable <see cref="FcScratchRuwheidVlakkenTemp2"/> contains a reference to the resulting featureclass,
    /// which is finally persisted to the output <see cref="GeoDatabaseHelper.DataProtocol.RuwheidVlakken"/> featureclass.
    /// 
    /// The column with field name <see cref="KenmerkFieldName"/> (created by the Dissolve tool) of the dissolved result featureclass
    /// is populated based on the <see cref="RuwheidsCodeFieldName"/> column of the dissolved result featureclass.
    /// </summary>
    public class FunctionCreateRoughnessElements : BatchFunction
    {
        private const string FcScratchRuwheidVlakkenTemp1 = "ruwheid_vlakken_temp1";
        private const string FcScratchRuwheidVlakkenTemp2 = "ruwheid_vlakken_temp2";
        private const string FcScratchBomenVanLanen = "bomenvanlanen";
        private const string KenmerkFieldName = "KENMERK";
        private const string RuwheidsCodeFieldName = "RUWHEIDSCODE";
        private const string Kenmerk1FieldName = "KENMERK_1";
        private const string RuwheidsCode1FieldName = "RUWHEIDSCODE_1";
        private const string AangetaktFieldName = "AANGETAKT";
        private const string MaaiveldHoogteFieldName = "MAAIVELDHOOGTE";

        private readonly string activeVariant;
        private readonly IWorkspace workspace;
        private readonly List<string> polygonFeatureClassesToProcess;
        private readonly List<string> polylineFeatureClassesToProcess;
        private readonly List<string> pointFeatureClassesToProcess;

        private bool ecotopenRuwheidExists;
        private bool itemsExist;

        private readonly List<string> polygonFeatureClasses = new List<string>
        {
            GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name,
            GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name,
            GeoDatabaseHelper.DataProtocol.ZomerBed.Name,
            GeoDatabaseHelper.DataProtocol.Plassen.Name,
            GeoDatabaseHelper.DataProtocol.HoogwatervrijVlakken.Name
        };

        private readonly List<string> polylineFeatureClasses = new List<string>
        {
            GeoDatabaseHelper.DataProtocol.Heggen.Name
        };

        private readonly List<string> pointFeatureClasses = new List<string>
        {
            GeoDatabaseHelper.DataProtocol.Lanen.Name,
            GeoDatabaseHelper.DataProtocol.Bomen.Name
        };

        //Constructor for UI selecting with back button
        public FunctionCreateRoughnessElements(object uiResult) : base("Create Roughness Elements", -1) //progressSteps is set when batch file is selected
        {
            // A null UI result leaves the lists null, so this instance must not be validated or
            // executed.
            if (uiResult == null) return;

            polygonFeatureClassesToProcess = new List<string>();
            polylineFeatureClassesToProcess = new List<string>();
            pointFeatureClassesToProcess = new List<string>();

            var parameters = (List<object>)uiResult;
            activeVariant = (string)parameters[0];
            workspace = GeoDatabaseHelper.OpenBaselineGDB(activeVariant);
            var inputPolygonItems = (Dictionary<string, bool>)parameters[1];
            var inputPolylineItems = (Dictionary<string, bool>)parameters[2];
            var inputPointItems = (Dictionary<string, bool>)parameters[3];

            foreach (var item in inputPolygonItems)
                if (item.Value) polygonFeatureClassesToProcess.Add(item.Key);

            // The dialog lists lanes among the lines; trees are made of them with the points.
            foreach (var item in inputPolylineItems)
                if (item.Value) (pointFeatureClasses.Contains(item.Key) ? pointFeatureClassesToProcess : polylineFeatureClassesToProcess).Add(item.Key);

            foreach (var item in inputPointItems)
                if (item.Value) pointFeatureClassesToProcess.Add(item.Key);

            ecotopenRuwheidExists = true;
            itemsExist = true;

            //Progress calculation for batch menu (list file menu option)
            ProgressSteps = 0;           
            // The step counts match the Progress increments in Execute. For example, 3 polygon
            // classes give 3 + 2 = 5 steps: one after the copy, one per class, and one after the
            // dissolve. Lines and points each add one step for the template copy.
            if (polygonFeatureClassesToProcess.Count > 0) ProgressSteps += polygonFeatureClassesToProcess.Count + 2;
            if (polylineFeatureClassesToProcess.Count > 0) ProgressSteps += polylineFeatureClassesToProcess.Count + 1;
            if (pointFeatureClassesToProcess.Count > 0) ProgressSteps += pointFeatureClassesToProcess.Count + 1;
        }

        //Constructor for batch processing
        public FunctionCreateRoughnessElements(List<string> parameters) : base("Create Roughness Elements")
        {
            activeVariant = parameters[0];
            workspace = GeoDatabaseHelper.OpenBaselineGDB(activeVariant);

            polygonFeatureClassesToProcess = new List<string>();
            polylineFeatureClassesToProcess = new List<string>();
            pointFeatureClassesToProcess = new List<string>();

            // Element 0 is the variant. Every later name must belong to one of the known lists,
            // and any other name aborts construction.
            for (var i = 1; i < parameters.Count; i++)
            {
                if (polygonFeatureClasses.Contains(parameters[i]))
                    polygonFeatureClassesToProcess.Add(parameters[i]);
                else if (polylineFeatureClasses.Contains(parameters[i]))
                    polylineFeatureClassesToProcess.Add(parameters[i]);
                else if (pointFeatureClasses.Contains(parameters[i]))
                    pointFeatureClassesToProcess.Add(parameters[i]);
                else
                    throw new BaselineException(string.Format(Baseline_Core.ErrorUnknownGeometryType, parameters[i], activeVariant));
            }

            ecotopenRuwheidExists = true;
            itemsExist = true;
        }

        /// <summary>
        /// Validates whether all required featureclasses are present in input geodatabase, otherwise throw an exception with a
        /// list of messages. Method is called from batch processing menu.
        /// </summary>
        public override void Validate()
        {
            var message = new StringBuilder();

            if (!ValidateInt(message, false))
            {
                message.Insert(0, "Validation resulted in the following errors:\n");
                if (!ecotopenRuwheidExists) message.AppendFormat("Feature class {0} not present in {1}\n", GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB);
                throw new BaselineException(message.ToString());
            }
            ValidationResult = true;
        }

        /// <summary>
        /// Validates whether all required featureclasses are present in input geodatabase, otherwise throw an exception with a
        /// list of messages. Method is called from menu calling the processing functions.
        /// </summary>
        public override void Validate(bool creatingFunctionActivated)
        {
            var message = new StringBuilder();

            if (!ValidateInt(message, creatingFunctionActivated))
            {
                if (!ecotopenRuwheidExists)
                {
                    message.AppendFormat("Feature class {0} not present in {1}\n", GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB);
                    message.AppendFormat("and the creating function (Cluster Ecotopes) is not selected in the batch\n");
                }

                // A missing Ecotopen_ruwheid only adds message lines. Throwing depends on
                // AllItemsExist, which also includes ecotopenRuwheidExists.
                if (!AllItemsExist)
                {
                    message.Insert(0, "Validation resulted in the following errors:\n");
                    throw new BaselineException(message.ToString());
                }                
            }
            ValidationResult = true;
        }

        private bool ValidateInt(StringBuilder message, bool creatingFunctionActivated)
        {
            // When the creating function is part of the same batch, Ecotopen_ruwheid is produced
            // first, so its absence is not counted as an error.
            ecotopenRuwheidExists = (!creatingFunctionActivated) ? FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name) : true;

            foreach (var featureClassName in polygonFeatureClassesToProcess)
            {
                // Ecotopen_ruwheid is skipped here because its presence is already covered by
                // ecotopenRuwheidExists.
                if (string.Compare(featureClassName, GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name, StringComparison.OrdinalIgnoreCase) != 0 &&
                    !FeatureClassHelper.ExistsFeatureClass(workspace, featureClassName))
                {
                    itemsExist = false;
                    message.AppendFormat("Feature class {0} not present in {1}\n", featureClassName, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB);
                }
            }

            foreach (var featureClassName in polylineFeatureClassesToProcess)
            {
                if (!FeatureClassHelper.ExistsFeatureClass(workspace, featureClassName))
                {
                    itemsExist = false;
                    message.AppendFormat("Feature class {0} not present in {1}\n", featureClassName, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB);
                }
            }

            foreach (var featureClassName in pointFeatureClassesToProcess)
            {
                if (!FeatureClassHelper.ExistsFeatureClass(workspace, featureClassName))
                {
                    itemsExist = false;
                    message.AppendFormat("Feature class {0} not present in {1}\n", featureClassName, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB);
                }
            }

            return AllItemsExist;
        }

        /// <summary>
        /// Processing a group of input polygonFeatureClasses.
        /// Input featureclasses are copied to output featureclass. Then, step-by-step featureclasses are compared for overlaps
        /// and the result is stored in a new featureclass. These steps are subsequently repeated until all input featureclasses are processed.
        /// Finally, a dissolve and another intersection step on the input and output featureclass are performed in the output geodatabase.
        /// A given name column of an input featureclass is renamed to column KENMERK in the dissolved output featureclass.
        /// 
        /// Editing Ruwheids_vlakken, the template geodatabase featureclass needs to be updated so the new records can be stored. The item added to scratch geodatabase is
        /// copied to template geodatabase, which is then done at start. Whilst processing the new items are added to Ruwheids_vlakken featureclass.
        /// At the end, the template is copied to output geodatabase ovewriting existing Ruwheids_vlakken featureclass.
        /// </summary>
        /// <exception cref="BaselineException">Exception is thrown if items are not present</exception>
        public override void Execute()
        {
            // When nothing is selected, the method returns before the logger starts or any
            // progress is reported.
            if (polygonFeatureClassesToProcess.Count == 0 && polylineFeatureClassesToProcess.Count == 0 && pointFeatureClassesToProcess.Count == 0) return;
            if (ProgressUpdate != null) ProgressUpdate(Progress++);

            Type currentMethodClass = MethodBase.GetCurrentMethod().DeclaringType;
            if (currentMethodClass != null) baseline.Log.ActivateFunctionLogger(currentMethodClass.Name, GeoDatabaseHelper.LogPath(activeVariant));

            baseline.Log.Info(EnumLogType.NonArcGIS, $"Function activated at {DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}");
            baseline.Log.Info(EnumLogType.NonArcGIS, $"Using Baseline geodatabase stored at {workspace.PathName}");

            //File geodatabase used for copying item for editing later (adding new items in step 2) is the template geodatabase
            IWorkspace templateWorkspace = GeoDatabaseHelper.OpenBaselineGDB(settings.TemplateVariantPath);
            baseline.Log.Info(EnumLogType.NonArcGIS, $"Using template Baseline geodatabase stored at {templateWorkspace.PathName}");

            baseline.Log.Info(EnumLogType.NonArcGIS, "Processing polygon featureclasses");
            ProcessPolygons(templateWorkspace);

            baseline.Log.Info(EnumLogType.NonArcGIS, "Processing line featureclasses");
            ProcessPolylines(templateWorkspace);
            
            baseline.Log.Info(EnumLogType.NonArcGIS, "Processing point featureclasses");
            ProcessPoints(templateWorkspace);

            baseline.MapHelper.RefreshContentsView();

            baseline.Log.Info(EnumLogType.NonArcGIS, $"Function successfully finished at {DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}");
            baseline.Log.FinishFunctionLogger();
        }

        public void WriteToListFile()
        {
            if (polygonFeatureClassesToProcess.Count == 0 && polylineFeatureClassesToProcess.Count == 0 && pointFeatureClassesToProcess.Count == 0) return;

            //Order is important: copy all lanen, bomen featureclasses first, then lines, then polygonFeatureClasses (this will reorder the records in the attribute table)
            var selectedFeatureclasses = new List<string>();
            selectedFeatureclasses.AddRange(pointFeatureClassesToProcess);
            selectedFeatureclasses.AddRange(polylineFeatureClassesToProcess);
            selectedFeatureclasses.AddRange(polygonFeatureClassesToProcess);

            GeoDatabaseHelper.WriteRoughnessElementsListFile(activeVariant, selectedFeatureclasses);
        }

        private bool AllItemsExist => ecotopenRuwheidExists && itemsExist;

        private void CopyRuwheidLijnen(IWorkspace templateWorkspace)
        {
            // An existing target is emptied so that its schema is kept. Otherwise the template
            // structure is copied in. In both cases, selected lines are then appended to an empty
            // class.
            if (!FeatureClassHelper.ExistsFeatureClass(templateWorkspace, GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name))
                throw new BaselineException(string.Format(Baseline_Core.ErrorTemplateFeatureClassNotFound, GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB, templateWorkspace.PathName));

            if (FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name))
                FeatureClassHelper.DeleteAllRecords(FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name));
            else
                FeatureClassHelper.CopyFeatureClass(templateWorkspace, GeoDatabaseHelper.DataProtocol.RuwheidLijnen, workspace, GeoDatabaseHelper.DataProtocol.RuwheidLijnen);
        }

        private void CopyRuwheidPunten(IWorkspace templateWorkspace)
        {
            if (!FeatureClassHelper.ExistsFeatureClass(templateWorkspace, GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name))
                throw new BaselineException(string.Format(Baseline_Core.ErrorTemplateFeatureClassNotFound, GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB, templateWorkspace.PathName));

            if (FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name))
                FeatureClassHelper.DeleteAllRecords(FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name));
            else
                FeatureClassHelper.CopyFeatureClass(templateWorkspace, GeoDatabaseHelper.DataProtocol.RuwheidPunten, workspace, GeoDatabaseHelper.DataProtocol.RuwheidPunten);
        }

        /// <summary>
        /// Process polygon tytpe of featureclass .
        /// </summary>
        private void ProcessPolygons(IWorkspace templateWorkspace)
        {
            string inFeature = null;
            string outFeature = null;
            string polygonFeatureClassOutput;

            IFeatureClass unionResultFc = null;

            // Union writes to a new output that must differ from its input, so intermediate
            // results alternate between the two scratch names: counter 2 writes temp1, counter 3
            // temp2, counter 4 temp1, and so on.
            var scratchValuesToggle = new List<string> { FcScratchRuwheidVlakkenTemp1, FcScratchRuwheidVlakkenTemp2 }; //used to toggle between scratch featureclasses (input and output of union tool have to be different)

            var counter = 0;
            var scratchFileGdb = GeoDatabaseHelper.ReturnFileGdbDefaultScratchWorkspace();

            // With a single selected class no union runs, and the selected class itself is copied
            // to scratch and becomes the dissolve input. With two or more, the dissolve input is
            // the empty template copy that the last union step fills.
            if (polygonFeatureClassesToProcess.Count == 1)
            {
                unionResultFc = baseline.GeoProcessor.CopyFeatures(Path.Combine(workspace.PathName, polygonFeatureClassesToProcess[0]), Path.Combine(scratchFileGdb.PathName, polygonFeatureClassesToProcess[0]));
                polygonFeatureClassOutput = $@"{scratchFileGdb.PathName}\{unionResultFc.AliasName}";
                baseline.Log.Debug(EnumLogType.NonArcGIS, "Ecotopen_ruwheid featureclass copied to scratch geodatabase featureclass");
            }
            else
            {
                var sourceRuwheidVlakkenFc = baseline.GeoProcessor.CopyFeatures(Path.Combine(templateWorkspace.PathName, GeoDatabaseHelper.DataProtocol.RuwheidVlakken.FeatureDatasetName, GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name), Path.Combine(scratchFileGdb.PathName, GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name));
                polygonFeatureClassOutput = $@"{scratchFileGdb.PathName}\{sourceRuwheidVlakkenFc.AliasName}";
                baseline.Log.Debug(EnumLogType.NonArcGIS, "Ruwheidsvlakken featureclass copied from template geodatabase to scratch geodatabase featureclass");
            }

            //Union polygon featureclasses step by step (last output is the copied ruwheid_vlakken featureclass in the scratch geodatabase)
            if (ProgressUpdate != null) ProgressUpdate(Progress++);

            for (var i = 0; i < polygonFeatureClassesToProcess.Count; i++)
            {
                var featureClass = polygonFeatureClassesToProcess[i];
                counter++;

                // The first selected class is only the starting input; union work begins with the
                // second class, so the result accumulates from left to right in selection order.
                if (counter == 1) inFeature = Path.Combine(workspace.PathName, featureClass);

                if (counter > 1)
                {
                    var byFeature = Path.Combine(workspace.PathName, featureClass);
                    // The last union step writes straight into the scratch copy of the template
                    // ruwheid_vlakken, so the later dissolve always reads
                    // polygonFeatureClassOutput. With three classes, step 2 writes temp1 and step
                    // 3 writes the template copy.
                    outFeature = counter == polygonFeatureClassesToProcess.Count ? polygonFeatureClassOutput : scratchValuesToggle[counter % 2];

                    unionResultFc = baseline.GeoProcessor.Union(inFeature, byFeature, Path.Combine(scratchFileGdb.PathName, outFeature));
                    baseline.Log.Info(EnumLogType.NonArcGIS, $"Calculated geometric intersection of featureclasses {inFeature} and {byFeature} and put in {Path.Combine(scratchFileGdb.PathName, outFeature)}");

                    // Field values are moved before the union helper fields are deleted; reversing
                    // these two calls would drop the KENMERK_1 and RUWHEIDSCODE_1 values before
                    // they are copied.
                    MoveFieldValues(unionResultFc);
                    DeleteAddedUnionFields(unionResultFc);

                    inFeature = Path.Combine(scratchFileGdb.PathName, outFeature);
                }

                if (ProgressUpdate != null) ProgressUpdate(Progress++);
            }

            //Dissolve the union result on field ruwheidscode and save it to ruwheid_vlakken in geodatabase
            if (unionResultFc != null)
            {
                var dissolveFeature = Path.Combine(workspace.PathName, GeoDatabaseHelper.DataProtocol.RuwheidVlakken.FeatureDatasetName, GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name);
                var dissolveFeatureOutput = $"{dissolveFeature}_dissolved";
                // Dissolve merges all parts per RUWHEIDSCODE and keeps the first KENMERK as
                // first_KENMERK. The next calls restore the KENMERK name by adding that field
                // again under the original name, copying its values and dropping the temporary one.
                var dissolvedFc = baseline.GeoProcessor.Dissolve(polygonFeatureClassOutput, RuwheidsCodeFieldName, $"{KenmerkFieldName} FIRST", dissolveFeatureOutput);

                var newField = dissolvedFc.Fields.Field[dissolvedFc.FindField($"first_{KenmerkFieldName}")];
                baseline.GeoProcessor.AddFieldToFeatureClass(dissolveFeatureOutput, KenmerkFieldName, newField);
                baseline.GeoProcessor.CalculateField(dissolveFeatureOutput, KenmerkFieldName, $"[first_{KenmerkFieldName}]");
                baseline.GeoProcessor.DeleteField(dissolveFeatureOutput, $"first_{KenmerkFieldName}");

                baseline.Log.Info(EnumLogType.NonArcGIS, $"Dissolved result on {RuwheidsCodeFieldName}");

                baseline.Log.Info(EnumLogType.NonArcGIS, $"Start post-processing for {GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name}");
                // The repaired class may have a different path, so the returned name replaces
                // dissolveFeatureOutput before the multipart split and the delete.
                dissolveFeatureOutput = baseline.GeoProcessor.RepairPolygonFc(baseline.Log, workspace, dissolveFeatureOutput, string.Empty);
                baseline.Log.Info(EnumLogType.NonArcGIS, $"Post-processing for {GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name} completed");

                // Single parts are written over ruwheid_vlakken in the baseline geodatabase, and
                // the intermediate dissolved class is then removed.
                baseline.GeoProcessor.MultipartToSinglepart(baseline.Log, dissolveFeatureOutput, dissolveFeature);
                baseline.GeoProcessor.Delete(dissolveFeatureOutput);

                baseline.Log.Info(EnumLogType.NonArcGIS, "Result featureclass converted to single part and persisted in geodatabase");

                baseline.Log.Info(EnumLogType.NonArcGIS, $"Finally: run RepairGeometry on {dissolveFeature} (recursive). This should fix any remaining small geometry errors (slivers, self-intersections, etc)");
                baseline.GeoProcessor.RepairGeometry(dissolveFeature, 3);

                unionResultFc = FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name);
                baseline.MapHelper.AssignDatasourceToLayer(activeVariant, unionResultFc);

                if (ProgressUpdate != null) ProgressUpdate(Progress++);
            }
        }

        private void MoveFieldValues(IFeatureClass featureClass)
        {
            IFeatureLayer mergedlayer = baseline.MapHelper.AddFeatureLayer(featureClass, $"{featureClass.AliasName}_layer", false, true);

            if (featureClass.FindField(RuwheidsCode1FieldName) != -1)
            {
                // Only rows where the second class supplies a nonzero code are overwritten, so
                // later classes take priority where they overlap and zero codes do not clear
                // earlier values.
                string queryString = $"{RuwheidsCode1FieldName} <> 0"; //{RuwheidsCodeFieldName} could still contain 0
                baseline.GeoProcessor.SelectLayerByAttribute(mergedlayer, queryString);
            }

            try
            {
                if (featureClass.FindField(Kenmerk1FieldName) != -1)
                {
                    baseline.GeoProcessor.CalculateField(mergedlayer.Name, KenmerkFieldName, $"[{Kenmerk1FieldName}]");
                    baseline.Log.Info(EnumLogType.NonArcGIS, $"Field values of field {Kenmerk1FieldName} transferred to field {KenmerkFieldName} for featureclass {featureClass.AliasName}");
                }

                if (featureClass.FindField(RuwheidsCode1FieldName) != -1)
                {
                    baseline.GeoProcessor.CalculateField(mergedlayer.Name, RuwheidsCodeFieldName, $"[{RuwheidsCode1FieldName}]");
                    baseline.Log.Info(EnumLogType.NonArcGIS, $"Field values of field {RuwheidsCode1FieldName} transferred to field {RuwheidsCodeFieldName} for featureclass {featureClass.AliasName}");
                }
            }
            finally
            {
                baseline.MapHelper.RemoveFeatureLayer(mergedlayer);
            }
        }

        /// <summary>
        /// Process polyline geometry type of featureclass. Each selected line featureclass is copied
        /// to the single ruwheid_lijnen featureclass.
        /// </summary>
        private void ProcessPolylines(IWorkspace templateWorkspace)
        {
            if (polylineFeatureClassesToProcess.Count > 0)
            {
                CopyRuwheidLijnen(templateWorkspace);
                if (ProgressUpdate != null) ProgressUpdate(Progress++);
            }

            foreach (var featureClass in polylineFeatureClassesToProcess)
            {
                // Each line class is added to ruwheid_lijnen, which has already been emptied or
                // created from the template.
                FeatureClassHelper.CopyFeatures(workspace, featureClass, GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name, false);

                IFeatureClass ruwheidLijnenFc = FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name);
                baseline.MapHelper.AssignDatasourceToLayer(activeVariant, ruwheidLijnenFc);
                if (ProgressUpdate != null) ProgressUpdate(Progress++);

                baseline.Log.Info(EnumLogType.NonArcGIS, $"Copied featureclass {featureClass} to featureclass {GeoDatabaseHelper.DataProtocol.RuwheidLijnen.Name}");
            }
        }

        /// <summary>
        /// Process points geometry type of featureclass
        /// </summary>
        private void ProcessPoints(IWorkspace templateWorkspace)
        {
            if (pointFeatureClassesToProcess.Count > 0)
            {
                CopyRuwheidPunten(templateWorkspace);
                if (ProgressUpdate != null) ProgressUpdate(Progress++);
            }

            bool editedRuwheidPunten = false;
            for (int pointFeatureClass = 0; pointFeatureClass < pointFeatureClassesToProcess.Count; pointFeatureClass++)
            {
                // Lanes are first converted to a temporary tree point class in scratch, and those
                // points are copied into ruwheid_punten.
                if (string.Compare(pointFeatureClassesToProcess[pointFeatureClass], GeoDatabaseHelper.DataProtocol.Lanen.Name) == 0)
                {
                    TreesFromLanes.Generate(workspace);
                    baseline.Log.Info(EnumLogType.NonArcGIS, "Generated temporary bomen featureclass from lanen featureclass");
                    FeatureClassHelper.CopyFeatures(
                        workspace, 
                        Path.Combine(GeoDatabaseHelper.ReturnFileGdbDefaultScratchWorkspace().PathName, FcScratchBomenVanLanen),
                        GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name, 
                        pointFeatureClass == 0);
                    baseline.Log.Info(EnumLogType.NonArcGIS, $"Copied features of temporary bomen featureclass to {GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name}");
                    editedRuwheidPunten = true;
                }
                else
                {
                    if (string.Compare(pointFeatureClassesToProcess[pointFeatureClass], GeoDatabaseHelper.DataProtocol.Bomen.Name, false) == 0)
                    {
                        // The final flag is true only for index 0, so the first point source
                        // replaces the contents and later sources append. A lanes entry at index 0
                        // behaves the same way.
                        FeatureClassHelper.CopyFeatures(workspace, pointFeatureClassesToProcess[pointFeatureClass], GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name, (pointFeatureClass == 0)); //First point featureclass to process, so need to edit ruwheidpunten file geodatabase featureclass. Following features are appended
                        baseline.Log.Info(EnumLogType.NonArcGIS, $"Copied features of bomen featureclass to {GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name}");
                        editedRuwheidPunten = true;
                    }
                }
                if (ProgressUpdate != null) ProgressUpdate(Progress++);
            }
            
            if (editedRuwheidPunten)
            {
                IFeatureClass ruwheidpuntenFc = FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.RuwheidPunten.Name);
                baseline.MapHelper.AssignDatasourceToLayer(activeVariant, ruwheidpuntenFc);
            }
        }

        private void DeleteAddedUnionFields(IFeatureClass featureClass)
        {
            var indexFieldsList = new List<int>();

            for (var i = 0; i < featureClass.Fields.FieldCount; i++)
            {
                IField field = featureClass.Fields.Field[i];

                // A prefix match of 12 characters on RUWHEIDSCODE (7 on KENMERK) catches suffixed
                // copies such as RUWHEIDSCODE_1 or KENMERK_1 that union creates. The exact base
                // names are kept because their length equals the prefix, and the check requires a
                // longer name.
                if (field.Name.Length > 12 && string.Compare(field.Name.Substring(0, 12), RuwheidsCodeFieldName, true) == 0) indexFieldsList.Add(i); //ruwheidscode_left, ruwheidscode_top etc
                if (field.Name.Length > 7 && string.Compare(field.Name.Substring(0, 7), KenmerkFieldName, true) == 0) indexFieldsList.Add(i); //kenmerk_left, kenmerk_top etc
                if (string.Compare(field.Name, AangetaktFieldName, true) == 0) indexFieldsList.Add(i);
                if (string.Compare(field.Name, MaaiveldHoogteFieldName, true) == 0) indexFieldsList.Add(i);
            }

            // Indexes are collected first and deleted from the highest down, so removing one field
            // does not shift the positions of those still to be deleted.
            for (var i = indexFieldsList.Count -1; i>= 0; i--)
            {
                FeatureClassHelper.DeleteField(featureClass, indexFieldsList[i]);
            }
        }
    }
}
