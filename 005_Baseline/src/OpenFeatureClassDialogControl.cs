/*
 * Implements a form control for choosing a feature class: a label, a read-only text box and a
 * button with the ArcCatalog icon wired to OnButtonClick. Dropping ArcGIS dataset names onto the
 * text box opens the feature class and shows its path. ReturnValue hands the opened IFeatureClass
 * to the form, and Validate rejects an empty choice unless validation is skipped.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.esriSystem;

namespace Baseline
{
	public partial class OpenFeatureClassDialogControl : BaseControl
	{
		private IGxObjectFilter filter;
		private IFeatureClass resultingFeatureClass;
		private string defaultLocation;
		private string labelText;
		/// <summary>
		/// When true, Validate passes even if no feature class has been chosen.
		/// </summary>
		private bool skipValidation;
		public TextBox TextBox = new TextBox();

		public OpenFeatureClassDialogControl(string labelText, string defaultLocation, IGxObjectFilter filter)
			:this(labelText, defaultLocation, filter, false)
		{
		}

		public OpenFeatureClassDialogControl(string labelText, string defaultLocation, IGxObjectFilter filter, bool skipValidation)
		{
			this.filter = filter;
			this.defaultLocation = defaultLocation;
			this.resultingFeatureClass = null;
			this.labelText = labelText;
			this.skipValidation = skipValidation;

			int posY = base.AddLabelTop(labelText) + Spacing;

			Button button = new Button();
			button.Image = Properties.Resources.Arccatalog.ToBitmap();
			button.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			button.Width = 24;
			button.Click += new EventHandler(OnButtonClick);
			button.Left = Width - button.Width;
			button.Top = posY;

			// The text box fills the width minus the button and an 8 pixel gap; because it is
			// read-only, its text changes only through a drop or through code.
			this.TextBox = this.AddTextBox(defaultLocation, posY + Spacing, Spacing, Width - button.Width - 8);
			this.TextBox.ReadOnly = true;
			this.TextBox.DragEnter += new DragEventHandler(textBox_DragEnter);
			this.TextBox.DragDrop += new DragEventHandler(textBox_DragDrop);

			this.Controls.Add(button);
			this.Height = PreferredSize.Height;
		}

		public override object ReturnValue
		{
			get
			{
				return this.resultingFeatureClass;
			}
		}

		/// <summary>
		/// The default location text alone does not satisfy validation; a feature class must
		/// actually have been opened.
		/// </summary>
		public override bool Validate(out string errorMessage)
		{
			if (!this.skipValidation && this.resultingFeatureClass == null)
			{
				errorMessage = string.Format(Baseline.Localization.Baseline_UI.MessageNoFeatureClass, labelText);
				return false;
			}
			errorMessage = null;
			return true;
		}

		private void textBox_DragEnter(object sender, DragEventArgs e)
		{
			// Only drags carrying the "ESRI Names" format get the Copy effect; any other drag
			// keeps no effect and cannot be dropped.
			if ((e.Data.GetDataPresent("ESRI Names")))
				e.Effect = DragDropEffects.Copy;
		}

		private void textBox_DragDrop(object sender, DragEventArgs e)
		{
			try
			{
				IDataObjectHelper helper = new DataObjectHelperClass();
				helper.InternalObject = e.Data;

				if (helper.CanGetNames())
				{
					IEnumName names = helper.GetNames();
					names.Reset();
					IName name = null;
					// Every dropped name is checked, and each feature class found overwrites the
					// text and the result, so the last one wins; other dataset types are ignored.
					while ((name = names.Next()) != null )
					{
						IDatasetName datasetName = name as IDatasetName;
						if (datasetName != null)
						{
							if (datasetName.Type == esriDatasetType.esriDTFeatureClass)
							{
								this.TextBox.Text = datasetName.WorkspaceName.PathName + "\\" + datasetName.Name;
								this.resultingFeatureClass = name.Open() as IFeatureClass;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while reading or opening the names is shown in a message box, and
				// earlier assignments from this drop remain.
				MessageBox.Show(ex.Message);
			}
		}
	}
}
