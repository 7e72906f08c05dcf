/*
 * Shows a dialog for choosing which line datasets to convert and which actions to run. On OK it
 * returns a single dictionary of dataset flags plus "renumber" and "conversion" flags; on cancel
 * it returns null. The five dataset keys are shared by the initial-state map and the label map.
 */
namespace Baseline
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Baseline.Localization;

    public class FunctionConversionLinesPointsUI
    {
        public object Execute()
        {
            string variantPath = BaselineSystem.GetInstance().Settings.ActiveVariant;

            // dataset selectie
            ButtonBarContents bb = new ButtonBarContents( true, true, true );
            BaseForm bf = new BaseForm( Baseline_UI.DlgConversionLinesPoints_Title, bb, "dest_3_4" );

            // Every dataset starts unchecked. selectedNames supplies the on-screen label for each
            // of the same keys, so the two maps must keep identical key sets.
            Dictionary<string, bool> selectedDatasets = new Dictionary<string, bool>();
            selectedDatasets.Add( @"kade", false );
            selectedDatasets.Add( @"krib", false );
            selectedDatasets.Add( @"hverschil", false );
            selectedDatasets.Add( @"ban", false );
            selectedDatasets.Add( @"breuk", false );
            Dictionary<string, string> selectedNames = new Dictionary<string, string>();
            selectedNames.Add( @"kade", Baseline_UI.LblKades );
            selectedNames.Add( @"krib", Baseline_UI.LblKribben );
            selectedNames.Add( @"hverschil", Baseline_UI.LblHoogteverschillijnen );
            selectedNames.Add( @"ban", Baseline_UI.LblBandijken );
            selectedNames.Add( @"breuk", Baseline_UI.LblBreuklijnen );

            CheckBoxListControl selectedDatasetsControl = bf.AddCheckBoxListControl( Baseline_UI.LblConversionLinesPointsSelectDataset, selectedDatasets, selectedNames ); 

            // Actions
            bf.AddLabelControl( Baseline_UI.LblSelectActionsConversionLinePoints );
            // Both actions start checked.
            CheckBoxControl renumber = bf.AddCheckBoxControl( Baseline_UI.LblRenumber, true );
            CheckBoxControl conversion = bf.AddCheckBoxControl( Baseline_UI.LblConversion, true );

            bf.ShowDialog();
            DialogResult result = bf.DialogResult;

            Dictionary<string, bool> list = null;
            if( result == DialogResult.OK )
            {
                // The action flags are added to the dictionary returned by the checkbox list,
                // under keys that differ from the dataset keys. The caller reads datasets and
                // actions from this one map.
                list = selectedDatasetsControl.ReturnValue as Dictionary<string, bool>;
                list.Add( @"renumber", (bool)renumber.ReturnValue );
                list.Add( @"conversion", (bool)conversion.ReturnValue );
            }
            bf.Dispose();
            return list;
        }
    }
}
