/*
 * Shows the elevation-model dialog for the active variant and returns its settings as a five-entry
 * list, or null. Point, line and limit feature classes are collected with a pair of flags each. In
 * batch mode they are read from the variant's list file; otherwise they are built from which
 * feature classes exist in the baseline geodatabase. The dialog shows them as checkbox lists, plus
 * a radio choice of height field for the Bandijken routes. After OK, a version check, a 3D Analyst
 * license check and an existing-terrain prompt decide whether the values are returned.
 */
namespace Baseline
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System;
    using ESRI.ArcGIS.Geodatabase;
    using Progressor = Baseline.Forms.Progressor;
    using Baseline.Localization;

    /// <summary> Opens a dialog window, where the user can change various import output settings. </summary>
    public class FunctionComputeElevationModelUI
    {
        /// <summary> Opens a dialog box where the user can change various import output settings. </summary>
        /// <returns>Returns a list with the parameter values.</returns>
        public object Execute(bool batch)
        {
            // Null unless the user confirms and every check leaves overwrite at Yes.
            List<Object> batchValue = null;

            Settings settings = BaselineSystem.GetInstance().Settings;

            // Check whether the variant exist
            string activeVariant = settings.ActiveVariant;
            // Runs before any geodatabase access for the variant.
            GeoDatabaseHelper.CheckActiveVariant(activeVariant);

            IWorkspace workspaceBaselineDatabase = GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant);

            // Maps each feature class name to the pair of flags that AddCheckBoxListControl takes.
            // In the default branch both flags equal the existence result, so a class missing from
            // the geodatabase shows with both flags false.
            Dictionary<string, KeyValuePair<bool, bool>> pointsFeatureClasses = new Dictionary<string, KeyValuePair<bool, bool>>();
            Dictionary<string, KeyValuePair<bool, bool>> linesFeatureClasses = new Dictionary<string, KeyValuePair<bool, bool>>();
            Dictionary<string, KeyValuePair<bool, bool>> limitsFeatureClasses = new Dictionary<string, KeyValuePair<bool, bool>>();
            // Index into BandijkenEventsHeightFieldNames that the radio list selects initially.
            // Both branches replace the -1 before the dialog is built.
            int bandijkenEventHeightFieldIndex = -1;

            string featureClassNameZomerbedPunten = GeoDatabaseHelper.DataProtocol.ZomerbedHoogtes.Name;
            string featureClassNameWinterbedPunten = GeoDatabaseHelper.DataProtocol.WinterbedHoogtes.Name;
            string featureClassNameOeverPunten = GeoDatabaseHelper.DataProtocol.OeverHoogtes.Name;
            string featureClassNamePlasPunten = GeoDatabaseHelper.DataProtocol.PlasHoogtes.Name;

            string featureClassNameHoogteverschilLijnen = GeoDatabaseHelper.DataProtocol.HoogteverschilLijnenRoutes.Name;
            string featureClassNameBreuklijnen = GeoDatabaseHelper.DataProtocol.BreuklijnenRoutes.Name;
            string featureClassNameBandijken = GeoDatabaseHelper.DataProtocol.BandijkenRoutes.Name;

            string featureClassNameSectionPolygons = GeoDatabaseHelper.DataProtocol.Secties.Name;

            string bandijkenHoogteveld = string.Empty;
            string trefwoordenLanden = string.Empty;

            // With batch false, short-circuit evaluation skips the list-file reader entirely. When
            // the reader returns false, the defaults below apply. On success it has filled the
            // three dictionaries and the height field name.
            if (batch && GeoDatabaseHelper.ReadElevationModelFromListFile(activeVariant, EnumLogType.File, pointsFeatureClasses, linesFeatureClasses, limitsFeatureClasses, ref bandijkenHoogteveld) == true)
            {
                // overschrijf defaults
                bandijkenEventHeightFieldIndex = GeoDatabaseHelper.DataProtocol.BandijkenEventsHeightFieldNames.IndexOf(bandijkenHoogteveld);
                // A field name not found in BandijkenEventsHeightFieldNames falls back to index 1,
                // the same index the default branch uses. For example, a name found at index 0
                // stays 0, while an unknown name gives 1.
                bandijkenEventHeightFieldIndex = bandijkenEventHeightFieldIndex == -1 ? 1 : bandijkenEventHeightFieldIndex;
            }
            else
            {
                // ga met default verder

                workspaceBaselineDatabase = GeoDatabaseHelper.OpenBaselineGDB(activeVariant);

                bool exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, featureClassNameZomerbedPunten);
                pointsFeatureClasses.Add(featureClassNameZomerbedPunten, new KeyValuePair<bool, bool>(exists, exists));

                exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, featureClassNameWinterbedPunten);
                pointsFeatureClasses.Add(featureClassNameWinterbedPunten, new KeyValuePair<bool, bool>(exists, exists));

                exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, featureClassNameOeverPunten);
                pointsFeatureClasses.Add(featureClassNameOeverPunten, new KeyValuePair<bool, bool>(exists, exists));

                exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, featureClassNamePlasPunten);
                pointsFeatureClasses.Add(featureClassNamePlasPunten, new KeyValuePair<bool, bool>(exists, exists));

                // The line feature classes are checked with an extra true argument to
                // ExistsFeatureClass, unlike the point and limit classes.
                exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, featureClassNameHoogteverschilLijnen, true);
                linesFeatureClasses.Add(featureClassNameHoogteverschilLijnen, new KeyValuePair<bool, bool>(exists, exists));

                exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, featureClassNameBreuklijnen, true);
                linesFeatureClasses.Add(featureClassNameBreuklijnen, new KeyValuePair<bool, bool>(exists, exists));

                exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, featureClassNameBandijken, true);
                linesFeatureClasses.Add(featureClassNameBandijken, new KeyValuePair<bool, bool>(exists, exists));

                bandijkenEventHeightFieldIndex = 1;

                exists = FeatureClassHelper.ExistsFeatureClass(workspaceBaselineDatabase, featureClassNameSectionPolygons);
                limitsFeatureClasses.Add(featureClassNameSectionPolygons, new KeyValuePair<bool, bool>(exists, exists));
            }

            // display a dialog window with the corresponding parameters
            ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline_UI.DlgComputeElevationModel_Title, buttonBarContents, "dest_4_5");
            StringControl activeVariantControl = form.AddStringControl(Baseline_UI.LblActiveVariant, activeVariant, true);

            form.AddLabelControl(Baseline_UI.DlgComputeElevationModel_Description);
            var pointsCheckBoxListControl = form.AddCheckBoxListControl(Baseline_UI.LblPoints, pointsFeatureClasses);
            var linesCheckBoxListControl = form.AddCheckBoxListControl(Baseline_UI.LblLines, linesFeatureClasses);

            List<string> hoogteveldBandijken = new List<string> { Baseline_UI.LblCrown, Baseline_UI.LblToe };
            // The two localized labels are what the user sees, while
            // BandijkenEventsHeightFieldNames supplies the matching values. The caption is built
            // from the Bandijken feature class name.
            RadioButtonListControl radioButtonListControlDikeHeights = form.AddRadioButtonListControl(string.Format("{0}:", featureClassNameBandijken), hoogteveldBandijken, GeoDatabaseHelper.DataProtocol.BandijkenEventsHeightFieldNames, bandijkenEventHeightFieldIndex);
            var limitsCheckBoxListControl = form.AddCheckBoxListControl(Baseline_UI.LblLimits, limitsFeatureClasses);

            form.ShowDialog();

            if (form.DialogResult == DialogResult.OK)
            {
                // Starts at Yes, so the values are returned unless a check below aborts or the
                // user declines the overwrite prompt.
                DialogResult overwrite = DialogResult.Yes;

                // When CheckArcGISVersion returns true for this version string, a warning is shown
                // and the run is aborted. The license check below still runs and may show a second
                // warning.
                if (LicenseManager.CheckArcGISVersion("9.2"))
                {
                    BaselineMessageBox.ShowWarning(Baseline_UI.MessageTerrainNotSupported);
                    overwrite = DialogResult.Abort;
                }

                if (LicenseManager.Check3DAnalystLicense == false)
                {
                    BaselineMessageBox.ShowWarning(Baseline_UI.Message3DAnalystNotActivated);
                    overwrite = DialogResult.Abort;
                }

                // The existing-terrain prompt appears only when neither check aborted. Answering
                // No leaves overwrite at No, so the method returns null.
                if (overwrite != DialogResult.Abort && FeatureClassHelper.ExistsTerrain(workspaceBaselineDatabase, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName))
                {
                    overwrite = BaselineMessageBox.ShowYesNo(Baseline_UI.MessageTerrainExists);
                }

                if (overwrite == DialogResult.Yes)
                {
                    batchValue = new List<object>();
                    // Entries are positional: the variant name as a string, then points, lines,
                    // the selected Bandijken height field and limits.
                    batchValue.Add(activeVariantControl.ReturnValue.ToString());
                    batchValue.Add(pointsCheckBoxListControl.ReturnValue);
                    batchValue.Add(linesCheckBoxListControl.ReturnValue);
                    batchValue.Add(radioButtonListControlDikeHeights.ReturnValue);
                    batchValue.Add(limitsCheckBoxListControl.ReturnValue);
                }
            }

            // Disposed after the return values are read, whether or not the dialog was confirmed.
            form.Dispose();

            return batchValue;
        }
    }
}
