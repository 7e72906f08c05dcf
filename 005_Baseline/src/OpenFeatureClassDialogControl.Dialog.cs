using System;
using System.Windows.Forms;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
	/// <summary>
	/// The catalog button: opens the GxDialog with the control's filter at its default location,
	/// and takes the chosen feature class as the result, its full name as the text.
	/// </summary>
	public partial class OpenFeatureClassDialogControl
	{
		private void OnButtonClick(object sender, EventArgs e)
		{
			try
			{
				IGxDialog dialog = new GxDialogClass();
				dialog.Title = labelText;
				dialog.AllowMultiSelect = false;
				dialog.ObjectFilter = filter;
				if (!string.IsNullOrEmpty(defaultLocation))
					dialog.StartingLocation = defaultLocation;

				IEnumGxObject selection;
				if (!dialog.DoModalOpen(Handle.ToInt32(), out selection) || selection == null)
					return;

				selection.Reset();
				IGxObject gxObject = selection.Next();
				IGxDataset gxDataset = gxObject as IGxDataset;
				if (gxDataset == null)
					return;

				IFeatureClass featureClass = gxDataset.Dataset as IFeatureClass;
				if (featureClass == null)
					return;

				this.resultingFeatureClass = featureClass;
				this.TextBox.Text = gxObject.FullName;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
