/*
 * Provides a dialog control showing a spatial reference's name in a read-only text box, with a
 * button that opens the ArcGIS spatial reference dialog. The starting reference is built from a
 * numeric code string. ReturnValue yields whichever reference is current, the initial one or the
 * user's later choice.
 */
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Geometry;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Baseline
{
    public class SpatialReferenceControl : BaseControl
    {
        private ISpatialReference spatialReference;

        TextBox textBox = new TextBox();

        public SpatialReferenceControl(string sridString, string labelText)
            : base()
        {
            string label = "Not set.";

            int srid;
            // A non-numeric or empty string skips the lookup, leaving the field null and the text
            // "Not set."; for example "123" parses to 123 and is passed to the factory.
            if (int.TryParse(sridString, out srid))
            {
                spatialReference = GetSpatialReference(srid);
            }

            if (spatialReference != null)
                label = spatialReference.Name;

            int top = AddLabelTop(labelText) + Spacing;

            //Add Button
            Button button = new Button();
            button.Top = top;
            button.Image = Properties.Resources.CoordinateSystem16;
            button.ImageAlign = ContentAlignment.MiddleCenter;
            button.Width = 24;
            button.Height = 24;
            // Pins the 24-pixel button to the control's right edge. The text box width below
            // subtracts the button width plus 8 pixels so the two do not overlap.
            button.Left = Width - button.Width;
            button.Click += OnButtonClick;
            Controls.Add(button);

            //Add Textbox
            this.textBox = AddTextBox(label, top + Spacing, Spacing, Width - button.Width - 8);
            textBox.ReadOnly = true;
            Height = PreferredSize.Height;
        }

        public override object ReturnValue
        {
            get { return spatialReference; }
        }

        /// <summary>
        /// Always valid, because a null reference is an accepted result here.
        /// </summary>
        public override bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        void OnButtonClick(object source, EventArgs e)
        {
            SpatialReferenceDialog spatialReferenceDialog = null;
            spatialReferenceDialog = new SpatialReferenceDialogClass();
            ISpatialReference chosen =
            spatialReferenceDialog.DoModalCreate(false, false, false, (source as Control).Handle.ToInt32());

            // A null result leaves the previous reference and text unchanged.
            if (chosen != null)
            {
                spatialReference = chosen;
                textBox.Text = spatialReference.Name;
            }
        }

        ISpatialReference GetSpatialReference(int srid)
        {
            try
            {
                // Any exception from the factory, for example for a code it cannot build, is
                // swallowed and reported as null, which the constructor shows as "Not set."
                ISpatialReferenceFactory2 spatialReferenceFactory = new SpatialReferenceEnvironmentClass();
                return spatialReferenceFactory.CreateSpatialReference(srid) as ISpatialReference;
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
