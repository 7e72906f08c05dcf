/*
 * Builds Ecotopenruwheid for a variant by dissolving the Ecotopen polygons on a roughness code
 * taken from the ecotope translation key table. The variant comes either from the UI result as a
 * string or from the first command-line parameter. Validate must run before Execute, because only
 * Validate opens the workspace that Execute reads. Execute refills the key table from the
 * variant's translation file, or the template file when that is absent, joins it onto Ecotopen,
 * dissolves while keeping the first KENMERK, splits multipart results, and finally removes the
 * joined code field from Ecotopen.
 */
using ESRI.ArcGIS.Geodatabase;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Baseline
{
    /// <summary>
    /// Arguments:
    ///		0 - String: active variant
    /// </summary>
    public class FunctionClusterEcotopes : BatchFunction
    {
        #region Fields
        /// <summary>
        /// The dissolve names its first-value output column "first_KENMERK"; Execute copies that
        /// column back into a field with this name.
        /// </summary>
        private const string kenmerkFieldName = "KENMERK";
        /// <summary>
        /// A null value means the UI gave no result, and Execute then does nothing; the string[]
        /// constructor stores the array here, so it is never null on that path.
        /// </summary>
        private object uiResult;
        private string activeVariant;
        private IWorkspace workspace;
        #endregion

        #region Constructor
        public FunctionClusterEcotopes(Object uiResult)
            : base("Cluster Ecotopes", 3)
        {
            this.uiResult = uiResult;
            if (this.uiResult == null)
                return;

            // The cast throws if the UI result is not a string.
            activeVariant = (string)this.uiResult;
        }
        /// <summary>
        /// parameters must have at least one element; an empty array throws here. This constructor
        /// passes no progress step count to the base.
        /// </summary>
        public FunctionClusterEcotopes(string[] parameters)
            : base("Cluster Ecotopes")
        {
            uiResult = parameters;
            activeVariant = parameters[0];
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Function validates that the ecotopen feature class exists.
        /// </summary>
        public override void Validate()
        {
            // check variant
            GeoDatabaseHelper.CheckActiveVariant(activeVariant);

            // This is the only place the workspace is assigned; Execute calls workspace.PathName
            // right away and fails if Validate has not run.
            workspace = GeoDatabaseHelper.OpenBaselineGDB(activeVariant);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // check for ecotopes featureclass
            if (!FeatureClassHelper.ExistsFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.Ecotopen.Name))
                sb.AppendFormat(String.Format("Feature class {0} not present in {1}", GeoDatabaseHelper.DataProtocol.Ecotopen.Name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB));

            if (sb.Length > 0)
            {
                sb.Insert(0, "Validation resulted in the following errors:\n");
                throw new BaselineException(sb.ToString());
            }

            ValidationResult = true;
        }

        /// <summary>
        /// Using the ecotope translation file, the function aggregates the ecotope features in feature class 
        /// Ecotopen, based on field 'ruwheidscode' into feature class Ecotopenruwheid.
        /// Ruwheid is an ecotope classification. The accompanying 'kenmerk' attribute in Ecotopenruwheid has its value to the first occurance in 
        /// the dissolved features.
        /// </summary>
        public override void Execute()
        {
            // Returns before logging or touching any data when the UI supplied nothing.
            if (uiResult == null)
                return;

            if (ProgressUpdate != null)
                ProgressUpdate(Progress++);
            baseline.Log.ActivateFunctionLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name, GeoDatabaseHelper.LogPath(activeVariant));
            baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Function activated at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Using Baseline geodatabase stored at {0}", workspace.PathName));

            // initialize ecotope translation key table
            EcotopeTranslationKeyTable key = new EcotopeTranslationKeyTable();
            key.Open(workspace);
            baseline.Log.Info(EnumLogType.UserActionsDebugging, "Ecotopes translation key table opened");
            // The key table is emptied before it is refilled, so no rows from a previous run
            // remain.
            key.DeleteAllRecords();
            baseline.Log.Info(EnumLogType.UserActionsDebugging, "Emptied ecotopes translation key table");
            // The variant's own translation file wins; the template translation file is used only
            // when that file does not exist on disk.
            if (File.Exists(settings.EcotopeTranslationFileFullName))
            {
                key.Populate(settings.EcotopeTranslationFileFullName);
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Populated ecotopes translation key table using input file {0}", settings.EcotopeTranslationFileFullName));
            }
            else
            {
                key.Populate(settings.TemplateEcotopeTranslationFileFullName);
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Populated ecotopes translation key table using input file {0}", settings.TemplateEcotopeTranslationFileFullName));
            }
            if (ProgressUpdate != null)
                ProgressUpdate(Progress++);

            // join ecotope key table with Ecotopen feature class
            IFeatureClass ecotopen = FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.Ecotopen.Name);
            // If Ecotopen cannot be opened, it is copied from the template variant and reopened.
            // If it is still missing, the exception names the template path.
            if (ecotopen == null)
            {
                IWorkspace template = GeoDatabaseHelper.OpenBaselineGDB(settings.TemplateVariantPath);
                FeatureClassHelper.CopyFeatureClass(template, GeoDatabaseHelper.DataProtocol.Ecotopen,
                                                    workspace, GeoDatabaseHelper.DataProtocol.Ecotopen);
                ecotopen = FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.Ecotopen.Name);
                if (ecotopen == null)
                    throw new BaselineException(String.Format(Localization.Baseline_Core.ErrorTemplateFeatureClassNotFound, 
                        GeoDatabaseHelper.DataProtocol.Ecotopen.Name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB, template.PathName));
            }
            // The join puts the roughness code field (key.RuwheidsCodeFieldName) on Ecotopen; the
            // dissolve groups on it, and it is deleted again at the end.
            key.Join(ecotopen);
            if (ProgressUpdate != null)
                ProgressUpdate(Progress++);
            baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Joined ecotopes translation key table with the ecotopes feature class {0}", GeoDatabaseHelper.DataProtocol.Ecotopen.Name)); 

            // The dissolve runs only when Ecotopen has features. Otherwise only two log lines are
            // written and Ecotopenruwheid is left untouched.
            if (ecotopen.FeatureCount(null) > 0)
            {
                // If featureclass Ecotopenruwheid is missing, a fresh copy from the variant template is established.
                IFeatureClass ep = FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name);
                if (ep == null)
                {
                    IWorkspace template = GeoDatabaseHelper.OpenBaselineGDB(settings.TemplateVariantPath);
                    FeatureClassHelper.CopyFeatureClass(template, GeoDatabaseHelper.DataProtocol.EcotopenRuwheid,
                                                        workspace, GeoDatabaseHelper.DataProtocol.EcotopenRuwheid);
                    ep = FeatureClassHelper.OpenFeatureClass(workspace, GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name);
                    if (ep == null)
                        throw new BaselineException(String.Format(Localization.Baseline_Core.ErrorTemplateFeatureClassNotFound, 
                            GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name, GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB, template.PathName));
                }

                // dissolve ecotopes featureclass
                String tmpOutput = String.Format(@"IN_MEMORY\{0}", GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name);
                // Groups the joined ecotopes by roughness code in memory and keeps one KENMERK per
                // group: the first value met, not a majority or a sorted choice.
                IFeatureClass fcTmp = baseline.GeoProcessor.Dissolve(ecotopen, key.RuwheidsCodeFieldName, kenmerkFieldName + " FIRST", tmpOutput);
                // Reusing the first_KENMERK field definition gives the new KENMERK field the same
                // type and length. Copying the values and then deleting the temporary field
                // amounts to a rename, so the copy must come before the delete.
                IField f = fcTmp.Fields.get_Field(fcTmp.FindField("first_" + kenmerkFieldName));
                fcTmp = baseline.GeoProcessor.AddFieldToFeatureClass(tmpOutput, kenmerkFieldName, f);
                baseline.GeoProcessor.CalculateField(tmpOutput, kenmerkFieldName, "[first_KENMERK]");
                baseline.GeoProcessor.DeleteField(tmpOutput, "first_KENMERK");
                baseline.Log.Info(EnumLogType.UserActionsDebugging, "Performed a Dissolve on field " + key.RuwheidsCodeFieldName + " and kept first ocurrance of KENMERK for each dissolved feature");

                // convert multipart to singlepart
                string ecotopenruwheid = String.Format(@"{0}\{1}\{2}", workspace.PathName, GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.FeatureDatasetName,
                                                                           GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name);
                // A dissolved group that covers separate areas becomes several single-part
                // features, each with the same code and KENMERK, written into Ecotopenruwheid
                // inside its feature dataset; ep then refers to this output.
                ep = baseline.GeoProcessor.MultipartToSinglepart(baseline.Log, tmpOutput, ecotopenruwheid);
                baseline.MapHelper.AssignDatasourceToLayer(activeVariant, ep);
                baseline.MapHelper.RefreshContentsView();
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Aggregated features of featureclass {0} based on field {1} to featureclass {2}", GeoDatabaseHelper.DataProtocol.Ecotopen.Name, key.RuwheidsCodeFieldName, GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name));
            }
            else
            {
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Feature class {0} has no features", GeoDatabaseHelper.DataProtocol.Ecotopen.Name));
                baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Could not accomplish aggregation of features for featureclass {0} based on field {1} to featureclass {2}", GeoDatabaseHelper.DataProtocol.Ecotopen.Name, key.RuwheidsCodeFieldName, GeoDatabaseHelper.DataProtocol.EcotopenRuwheid.Name));
            }

            // Remove key field code ruwheid from feature class Ecotopen
            string ecotopenInputFC = String.Format(@"{0}\{1}\{2}", workspace.PathName, GeoDatabaseHelper.DataProtocol.Ecotopen.FeatureDatasetName,
                                                                       GeoDatabaseHelper.DataProtocol.Ecotopen.Name);
            // This runs in both branches, so Ecotopen loses the joined code field even when there
            // was nothing to dissolve.
            baseline.GeoProcessor.DeleteField(ecotopenInputFC, key.RuwheidsCodeFieldName);

            // This is the fourth and last tick, posting 3, which matches the step count of 3 given
            // in the UI constructor.
            if (ProgressUpdate != null)
                ProgressUpdate(Progress++);
            baseline.MapHelper.RefreshContentsView();
            baseline.Log.Info(EnumLogType.UserActionsDebugging, String.Format("Function successfully finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            baseline.Log.FinishFunctionLogger();
        }
        #endregion
    }
}
