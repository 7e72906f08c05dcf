/*
 * Shows a dialog for choosing which height maps of the active variant's geodatabase to prepare as
 * BASCON input, and turns the user's choice into the argument list for the function that does the
 * work. It first checks the active variant and opens its geodatabase, then tests each of four
 * height-map feature classes for existence to fill a checkbox list. After OK, it looks for
 * existing c_ or d_ prefixed results for the checked maps and asks for confirmation before going
 * on. The return value is null when the user cancels or declines.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Baseline.Core;
using Baseline.Localization;
using Baseline.Util;
using ESRI.ArcGIS.Geodatabase;
using log4net;
using FeatureClassHelper = Baseline.FeatureClassHelper;

namespace Baseline
{
    /// <summary>
    /// User interface for BASCON-input functionality. Implements <see cref="IFunctionProvider"/>
    /// </summary>
    public class FunctionBasconUI
    {
        /// <summary>
        /// This method executes the functionality.
        /// Opens a <see cref="BaseForm">form</see> to inform the user about this function: By default the maps 
        /// can be created that are required for BASCON(Hoogtekaart oever, plas zomer en winterbed). When the 
        /// <see cref="GeoDatabaseHelper.DataProtocol.DirectoryNames.Invoer">invoer</see> folder already contains 
        /// files or folders, these files can first be moved to 
        /// <see cref="GeoDatabaseHelper.DataProtocol.DirectoryNames.Archief">archief</see>.
        /// 
        /// </summary>
        /// <returns>A <see cref="List{T}"/> as a State-Object to Function.Execute(object).</returns>
        public object Execute()
        {
            List<object> functionArgs = null;
            Settings settings = BaselineSystem.GetInstance().Settings;
            GeoDatabaseHelper.CheckActiveVariant(settings.ActiveVariant);

            IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(settings.ActiveVariant);
            
            // Maps each height-map feature class name to the pair of flags handed to the checkbox
            // list; here both flags carry the same existence result. Names must be distinct,
            // because Dictionary.Add throws on a duplicate key.
            var contents = new Dictionary<string, KeyValuePair<bool, bool>>();

            //hoogtekaart oever
            string name_OeverHoogtes = GeoDatabaseHelper.DataProtocol.OeverHoogtes.Name;
            bool layerExists_OeverHoogtes = FeatureClassHelper.ExistsFeatureClass(workspace, name_OeverHoogtes);
            contents.Add(name_OeverHoogtes, new KeyValuePair<bool, bool>(layerExists_OeverHoogtes, layerExists_OeverHoogtes));

            //Hoogtekaart plas
            string name_PlasHoogtes = GeoDatabaseHelper.DataProtocol.PlasHoogtes.Name;
            bool layerExists_PlasHoogtes = FeatureClassHelper.ExistsFeatureClass(workspace, name_PlasHoogtes);
            contents.Add(name_PlasHoogtes, new KeyValuePair<bool, bool>(layerExists_PlasHoogtes, layerExists_PlasHoogtes));

            //Hoogtekaart winterbed
            string name_WinterBedHoogtes = GeoDatabaseHelper.DataProtocol.WinterbedHoogtes.Name;
            bool layerExists_WinterBedHoogtes = FeatureClassHelper.ExistsFeatureClass(workspace, name_WinterBedHoogtes);
            contents.Add(name_WinterBedHoogtes, new KeyValuePair<bool, bool>(layerExists_WinterBedHoogtes, layerExists_WinterBedHoogtes));

            //Hoogtekaart zomerbed
            string name_ZomerBedHoogtes = GeoDatabaseHelper.DataProtocol.ZomerbedHoogtes.Name;
            bool layerExists_ZomerBedHoogtes = FeatureClassHelper.ExistsFeatureClass(workspace, name_ZomerBedHoogtes);
            contents.Add(name_ZomerBedHoogtes, new KeyValuePair<bool, bool>(layerExists_ZomerBedHoogtes, layerExists_ZomerBedHoogtes));

            var buttonContents = new ButtonBarContents(true, true, true);
            using (var baseForm = new BaseForm(Localization.Baseline_UI.DlgBascon_Title, buttonContents, "dest_3_5"))
            {
                baseForm.AddLabelControl(Baseline.Localization.Baseline_UI.DlgBascon_Description);

                var hoogteKaartenlist = baseForm.AddCheckBoxListControl(string.Empty, contents);

                var moveToArchiveCheckBox = baseForm.AddCheckBoxControl(Baseline.Localization.Baseline_UI.LblMove, false);

                baseForm.ShowDialog();
                if (baseForm.DialogResult == DialogResult.OK)
                {
                    // Defaults to Yes so that, when no earlier results exist, the arguments are
                    // built without asking the user.
                    DialogResult result = DialogResult.Yes;

                    //Show MessageBox when C_ or D_ layers already exist
                    bool baseLayerExists = false;

                    // The checkbox list's ReturnValue is cast to name-to-checked flags, and only
                    // checked names are examined; for example, a checked oever entry leads to a
                    // lookup of c_ plus that name and of d_ plus that name.
                    foreach (KeyValuePair<string, bool> kvp in (Dictionary<string, bool>)hoogteKaartenlist.ReturnValue)
                    {
                        if (kvp.Value)
                        {
                            baseLayerExists = FeatureClassHelper.ExistsFeatureClass(workspace, string.Format("c_{0}", kvp.Key))
                           || FeatureClassHelper.ExistsFeatureClass(workspace, string.Format("d_{0}", kvp.Key));

                            // The break keeps the first hit: without it, a later checked map with
                            // no results would overwrite baseLayerExists with false and the
                            // warning would be skipped.
                            if (baseLayerExists)
                                break;
                        }
                    }

                    if (baseLayerExists)
                    {
                        result = BaselineMessageBox.ShowYesNo(Baseline.Localization.Baseline_UI.MessageBasconResultsExists);
                    }

                    // A No answer leaves functionArgs null, the same result as cancelling the
                    // dialog.
                    if (result == DialogResult.Yes)
                    {
                        // Position 0 holds the checked-map dictionary and position 1 the
                        // move-to-archive checkbox value.
                        functionArgs = new List<object>();
                        functionArgs.Add(hoogteKaartenlist.ReturnValue);
                        functionArgs.Add(moveToArchiveCheckBox.ReturnValue);
                    }

                }
            }
            return functionArgs;
        }
    }
}
