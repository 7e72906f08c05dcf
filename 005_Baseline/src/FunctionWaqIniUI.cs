/*
 * Shows a dialog for WAQ input: a checkbox list of two layers from the active variant's
 * geodatabase, plus a grid folder, an RGF or GRD file and a SIMBOX file, all starting in the
 * variant's WAQUA folder. On OK it returns those four values in order; otherwise it returns null.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Baseline.Core;
using Baseline.Util;
using ESRI.ArcGIS.Geodatabase;
using log4net;
using FeatureClassHelper = Baseline.FeatureClassHelper;
namespace Baseline
{
    /// <summary>
    /// User interface for WAQ-input functionality. Implements <see cref="IFunctionProvider"/>
    /// </summary>
    public class FunctionWaqIniUI
    {
        /// <summary>
        /// This method executes the functionality.
        /// This creates a <see cref="BaseForm">form</see> with all input parameters so the user must choose the
        /// <code>Grid</code>, <code>RGF-file</code> and a <code>SIMBOX</code> file. Only the available layers
        /// can be selected with this function.
        /// </summary>
        /// <returns>A <see cref="List{T}"/> as a State-Object to Function.Execute(object).</returns>
        public object Execute()
        {
            List<object> functionArgs = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            GeoDatabaseHelper.CheckActiveVariant(settings.ActiveVariant);
 
            IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant);
            var contents = new Dictionary<string, KeyValuePair<bool, bool>>();

            string name_Plassen = GeoDatabaseHelper.DataProtocol.Plassen.Name;

            bool layerExists_Plassen = FeatureClassHelper.ExistsFeatureClass(workspace, name_Plassen);

            // The first flag records whether the feature class exists and the second is false for
            // both entries, unlike the BASCON dialog, which repeats the existence flag.
            contents.Add(name_Plassen, new KeyValuePair<bool, bool>(layerExists_Plassen, false));

            string name_ZomerBed = GeoDatabaseHelper.DataProtocol.ZomerBed.Name;

            bool layerExists_ZomerBed = FeatureClassHelper.ExistsFeatureClass(workspace, name_ZomerBed);

            contents.Add(name_ZomerBed, new KeyValuePair<bool, bool>(layerExists_ZomerBed, false));

            var buttonContents = new ButtonBarContents(true, true, true);
            using (var baseForm = new BaseForm(Localization.Baseline_UI.DlgWaqIni_Title, buttonContents, "dest_5_1_1"))
            {
                var functionList = baseForm.AddCheckBoxListControl("", contents);

                // All three path controls open in this same WAQUA folder of the active variant.
                string dirPath = GeoDatabaseHelper.WaquaPath(settings.ActiveVariant);
                var gridControl = baseForm.AddFolderControl(Localization.Baseline_UI.LblSelectGrid, dirPath);
                // The filter accepts both .rgf and .grd extensions, while the SIMBOX control below
                // accepts any file.
                var rgfControl = baseForm.AddFileControl(Localization.Baseline_UI.LblSelectRGFFile, dirPath, "RGF Files (*.rgf, *.grd)|*.rgf;*.grd");
                var simBoxControl = baseForm.AddFileControl(Localization.Baseline_UI.LblSelectSimbox, dirPath, "All Files|*.*");

                baseForm.ShowDialog();

                if (baseForm.DialogResult == DialogResult.OK)
                {
                    // Position 0 is the checkbox list result, followed by the grid folder, the RGF
                    // file and the SIMBOX file; none of these values is checked here.
                    functionArgs = new List<object>();
                    functionArgs.Add(functionList.ReturnValue);
                    functionArgs.Add(gridControl.ReturnValue);
                    functionArgs.Add(rgfControl.ReturnValue);
                    functionArgs.Add(simBoxControl.ReturnValue);
                }
            }
            return functionArgs;
        }
    }
}
