/*
 * Lets the user choose which of three line data sets, Kades, Kribben and Hoogteverschillijnen, to
 * build for the active variant, and returns those choices. Execute opens the variant's geodatabase
 * and checks, for each set, whether both its routes feature class and its events table exist. The
 * initial ticks come from a weirs list file in batch mode when that file reads. Otherwise they
 * come from those existence checks. After OK, existing Overlaten data triggers a Yes/No question,
 * and only on Yes is the check list's dictionary returned. Any other path returns null.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    public class FunctionAddWeirsUI
    {
        public object Execute(bool batch)
        {
            //get active variant
            string activeVariant = BaselineSystem.GetInstance().Settings.ActiveVariant;

            // voor batchbestanden
            Dictionary<string, bool> weirsInDashboard;
            bool checkBoxKribben = false;
            bool checkBoxKades = false;
            bool checkBoxHoogteverschil = false;

            // The cast to IWorkspace2 gives NameExists. The same object is cast back to IWorkspace
            // for the existence helpers after the dialog.
            IWorkspace2 workspace = GeoDatabaseHelper.OpenBaselineGDB(activeVariant) as IWorkspace2;

            // A set counts as present only when both its routes feature class and its events table
            // exist. Either one alone gives false.
            bool databaseKades = workspace.NameExists[esriDatasetType.esriDTFeatureClass, GeoDatabaseHelper.DataProtocol.KadesRoutes.Name]
                && workspace.NameExists[esriDatasetType.esriDTTable, GeoDatabaseHelper.DataProtocol.KadesEvents.Name];
            bool databaseKribben = workspace.NameExists[esriDatasetType.esriDTFeatureClass, GeoDatabaseHelper.DataProtocol.KribbenRoutes.Name]
                && workspace.NameExists[esriDatasetType.esriDTTable, GeoDatabaseHelper.DataProtocol.KribbenEvents.Name];
            bool databaseHoogteverschil = workspace.NameExists[esriDatasetType.esriDTFeatureClass, GeoDatabaseHelper.DataProtocol.HoogteverschilLijnenRoutes.Name]
                && workspace.NameExists[esriDatasetType.esriDTTable, GeoDatabaseHelper.DataProtocol.HoogteverschilLijnenEvents.Name];

            // In batch mode, a list file that reads successfully decides the ticks. Keys are
            // matched exactly and case-sensitively, and only a true value ticks a box, so unknown
            // or absent keys leave it false. If batch is false or ReadWeirsListFile returns false,
            // the ticks mirror the database checks.
            if (batch && GeoDatabaseHelper.ReadWeirsListFile(activeVariant, out weirsInDashboard))
            {
                foreach (var weir in weirsInDashboard)
                {
                    if (weir.Key == "Kribben" && weir.Value)
                    {
                        checkBoxKribben = true;
                    }
                    else if (weir.Key == "Kades" && weir.Value)
                    {
                        checkBoxKades = true;
                    }
                    else if (weir.Key == "Hoogteverschillijnen" && weir.Value)
                    {
                        checkBoxHoogteverschil = true;
                    }
                }
            }
            else
            {
                checkBoxKribben = databaseKribben;
                checkBoxKades = databaseKades;
                checkBoxHoogteverschil = databaseHoogteverschil;
            }

            ButtonBarContents content = new ButtonBarContents(true, true, true);
            BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgAddWeirs_Title, content, "dest_4_1");
            form.AddStringControl(Baseline.Localization.Baseline_UI.LblActiveVariant, activeVariant, true);

            // Each entry pairs the initial tick (Key) with the database existence flag (Value).
            // The second dictionary maps the same three keys to their localized labels, and these
            // keys are the names the list file is matched against.
            Dictionary<string, KeyValuePair<bool, bool>> weirsToCreate = new Dictionary<string, KeyValuePair<bool, bool>>();
            Dictionary<string, string> weirsToCreateText = new Dictionary<string, string>();

            weirsToCreate.Add("Kades",
                 new KeyValuePair<bool, bool>(checkBoxKades, databaseKades));
            weirsToCreateText.Add("Kades", Baseline.Localization.Baseline_UI.LblKades);
            weirsToCreate.Add("Kribben",
                 new KeyValuePair<bool, bool>(checkBoxKribben, databaseKribben));
            weirsToCreateText.Add("Kribben", Baseline.Localization.Baseline_UI.LblKribben);
            weirsToCreate.Add("Hoogteverschillijnen",
                 new KeyValuePair<bool, bool>(checkBoxHoogteverschil, databaseHoogteverschil));
            weirsToCreateText.Add("Hoogteverschillijnen", Baseline.Localization.Baseline_UI.LblHoogteverschillijnen);

            CheckBoxListControl createWeirsCb = form.AddCheckBoxListControl(Baseline.Localization.Baseline_UI.DlgAddWeirs_Description,
                weirsToCreate, weirsToCreateText, batch);

            form.ShowDialog();
            DialogResult result = form.DialogResult;

            Dictionary<string, bool> returnList = null;
            if (result == DialogResult.OK)
            {
                // Starts at Yes so that, when no Overlaten data exists, the choices are returned
                // without asking.
                DialogResult msgbox = DialogResult.Yes;
                // Either the Overlaten routes feature class or the events table alone is enough to
                // raise the question.
                if (FeatureClassHelper.ExistsFeatureClass(workspace as IWorkspace, GeoDatabaseHelper.DataProtocol.OverlatenRoutes.Name)
                    || TableHelper.ExistsTable(workspace as IWorkspace, GeoDatabaseHelper.DataProtocol.OverlatenEvents.Name))
                {
                    msgbox = BaselineMessageBox.ShowYesNo(Baseline.Localization.Baseline_UI.MessageOverlatenExists);
                }

                if (msgbox == DialogResult.Yes)
                {
                    // The result is the control's ReturnValue cast with as. It is null if that
                    // value is not a Dictionary<string, bool>.
                    returnList = new Dictionary<string, bool>();
                    returnList = createWeirsCb.ReturnValue as Dictionary<string, bool>;
                }
            }
            form.Dispose();
            return returnList;
        }
    }
}
