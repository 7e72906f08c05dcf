/*
 * Shows the check-variant dialog: a variant folder picker that defaults to the active variant, and
 * protocol and content check boxes that start checked. On OK it returns a list of three strings,
 * the folder path followed by the two check box values in their ToString form. On cancel it
 * returns null, and the form is disposed in both cases.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;

namespace Baseline
{
	public class FunctionCheckVariantUI    
	{
		public object Execute()
		{ 
			List<string> results = null;		
			Settings settings = BaselineSystem.GetInstance().Settings;

			ButtonBarContents buttonbar = new ButtonBarContents(true, true, true);
			BaseForm form = new BaseForm(Baseline.Localization.Baseline_UI.DlgCheckVariant_Title, buttonbar, "dest_3_9");
			FolderControl folderControl = form.AddFolderControl(Baseline.Localization.Baseline_UI.LblSelectVariantMeasure, settings.ActiveVariantPath, true);
			CheckBoxControl protocolControlChecked = form.AddCheckBoxControl(Baseline.Localization.Baseline_UI.LblCheckProtocol, true);
			CheckBoxControl contentControlChecked = form.AddCheckBoxControl(Baseline.Localization.Baseline_UI.LblCheckContent,true);
			form.ShowDialog();

			if (form.DialogResult == DialogResult.OK)
			{
				results = new List<string>();
				results.Add(folderControl.ReturnValue.ToString());
				results.Add(protocolControlChecked.ReturnValue.ToString());
				results.Add(contentControlChecked.ReturnValue.ToString());
			}

			form.Dispose();
			return results;
		}
	}
}
