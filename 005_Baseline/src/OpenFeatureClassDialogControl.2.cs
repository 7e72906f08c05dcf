/*
 * Provides a labelled form row in which the user picks a feature class, either through a browse
 * button or by dragging catalog items onto a read-only text box. The opened feature class is kept
 * in a field, returned through ReturnValue and checked by Validate. Validate can be told to accept
 * an empty choice.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.SystemUI;

namespace Baseline
{
	public partial class OpenFeatureClassDialogControl : BaseControl
	{
		private IGxObjectFilter filter;
		/// <summary>
		/// Starts null; the drop handler replaces it with each feature class it opens.
		/// </summary>
		private IFeatureClass resultingFeatureClass;
		private string defaultLocation;
		private string labelText;
		private bool skipValidation;
		private TextBox textBox = new TextBox();

		/// <summary>
		/// Shorthand that leaves validation on, so an empty choice is rejected.
		/// </summary>
		public OpenFeatureClassDialogControl(string labelText, string defaultLocation, IGxObjectFilter filter)
			: this(labelText, defaultLocation, filter, false) { }

		public OpenFeatureClassDialogControl(string labelText, string defaultLocation, IGxObjectFilter filter, bool skipValidation)
		{
			this.filter = filter;
			this.defaultLocation = defaultLocation;
			this.resultingFeatureClass = null;
			this.labelText = labelText;
			this.skipValidation = skipValidation;

			// Label
			int top = this.AddLabelTop(labelText) + this.Spacing;

            Button button = new Button();
            button.Image = Properties.Resources.Arccatalog.ToBitmap();
            button.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            button.Width = 24;
            button.Click += OnButtonClick;
            // Aligned to the right edge using the control's width at construction time, on the row
            // below the label.
            button.Left = this.Width - button.Width;
            button.Top = top;

			// Location textbox
			this.textBox = this.AddTextBox(this.defaultLocation, top + Spacing, Spacing,
				this.Width - button.Width - 8);
			// Read-only, so the text changes only through a drop or the button handler.
			this.textBox.ReadOnly = true;

			this.textBox.DragEnter += new DragEventHandler(textBox_DragEnter);
			this.textBox.DragDrop += new DragEventHandler(textBox_DragDrop);

            Controls.Add(button);

            // Recomputed after the button is added so the row is tall enough for all its children.
            this.Height = this.PreferredSize.Height;
		}

		public override object ReturnValue
		{
			get { return this.resultingFeatureClass; }
		}

		public override bool Validate(out string errorMessage)
		{
			// When skipValidation is set, an unset feature class passes and ReturnValue is then
			// null.
			if (!this.skipValidation && this.resultingFeatureClass == null)
			{
				errorMessage = string.Format(Baseline.Localization.Baseline_UI.MessageNoFeatureClass, this.labelText);
				return false;
			}
			errorMessage = null;
			return true;
		}

		private void textBox_DragEnter(object sender, DragEventArgs e)
		{
			// Only the catalog's ESRI Names format gets the Copy effect; for any other data the
			// effect is left unchanged and the drop is refused.
			if (e.Data.GetDataPresent("ESRI Names"))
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
					IEnumName eName = helper.GetNames();
					eName.Reset();

					IName iName = null;
					// Every dropped name is visited and names of other dataset types are skipped.
					// When several feature classes are dropped, the last one sets both the text
					// and the result.
					while ((iName = eName.Next()) != null)
					{
						IDatasetName iDatasetName = iName as IDatasetName;
						if (iDatasetName != null
							&& iDatasetName.Type == esriDatasetType.esriDTFeatureClass)
						{
							// The text is set before Open, so if Open throws, the box shows the
							// new path while the previous feature class is kept. For example,
							// workspace C:\data\rivers.gdb and name banks give
							// C:\data\rivers.gdb\banks.
							this.textBox.Text = iDatasetName.WorkspaceName.PathName + "\\" + iDatasetName.Name;

							this.resultingFeatureClass = iName.Open() as IFeatureClass;
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Errors while reading or opening the dropped names are shown in a message box
				// instead of being passed to the form.
				MessageBox.Show(exc.Message);
			}
		}
	}
}
