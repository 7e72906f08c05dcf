using System;
using System.Windows.Forms;
using Baseline.Properties;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Geometry;

namespace Baseline
{
    /// <summary>
    /// Control for spatial reference. Do "NOT" refactor!
    /// </summary>
    public class SpatialReferenceControl : BaseControl
    {
        private TextBox textBox = new TextBox();
        private ISpatialReference spatialReference;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sridString">Initial spatial reference value</param>
        /// <param name="labelText">Label text</param>
        public SpatialReferenceControl(string sridString, string labelText)
        {
            string srText = "Not set.";
            int srid;
            // A non-numeric or empty SRID leaves the reference null, and the box shows "Not set.".
            if (int.TryParse(sridString, out srid))
            {
                spatialReference = GetSpatialReference(srid);
            }

            if (spatialReference != null)
            {
                srText = spatialReference.Name;
            }

            int top = AddLabelTop(labelText) + Spacing;

            var button = new Button();
            button.Top = top;
            button.Image = Resources.CoordinateSystem16;
            button.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            button.Width = 24;
            button.Height = 24;
            // The button is aligned to the right edge and the text box takes the remaining width,
            // minus an 8-pixel gap.
            button.Left = Width - button.Width;
            button.Click += OnButtonClick;
            Controls.Add(button);

            textBox = AddTextBox(srText, top + Spacing, Spacing, Width - button.Width - 8);
            textBox.ReadOnly = true;

            Height = PreferredSize.Height;
        }

        /// <summary>
        /// Gets the return value of the control. This can be used after the UI is complete to get
        /// the value that the user has selected.
        /// </summary>
        public override object ReturnValue
        {
            get { return spatialReference; }
        }

        /// <summary>
        /// Validates the selection value for the control.
        /// </summary>
        /// <param name="errorMessage">The control error.</param>
        /// <returns>True or false depending on validation.</returns>
        public override bool Validate(out string errorMessage)
        {
            // Always valid: a null reference is an allowed result meaning nothing was chosen.
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Event handler for the button click event.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnButtonClick(object source, EventArgs e)
        {
            SpatialReferenceDialog spatialReferenceDialog = null;
            spatialReferenceDialog = new SpatialReferenceDialogClass();
            // The dialog is owned by the clicked button. A cancelled dialog returns null, and the
            // earlier choice and its name stay.
            ISpatialReference chosen = spatialReferenceDialog.DoModalCreate(false, false, false, (source as Control).Handle.ToInt32());
            if (chosen != null)
            {
                spatialReference = chosen;
                textBox.Text = spatialReference.Name;
            }
        }

        /// <summary>
        /// Get an ArcObjects ISpatialReference for the given SRID
        /// </summary>
        /// <param name="srid">The SRID to retrieve.</param>
        /// <returns>The corresponding ISpatialReference. If an invalid srid was given, this is null.</returns>
        private ISpatialReference GetSpatialReference(int srid)
        {
            try
            {
                ISpatialReferenceFactory2 srFact = new SpatialReferenceEnvironmentClass();
                // Unknown SRIDs throw a COM exception, which is mapped to null.
                return srFact.CreateSpatialReference(srid);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
