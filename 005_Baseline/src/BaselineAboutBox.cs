/*
 * Builds the about dialog in code with fixed pixel positions: a logo and three text lines at the
 * top, a row of partner logos below them, and a single OK button. The caption, product name,
 * version label and description come from the Baseline_UI resources, and the version number is
 * appended from SystemHelper.GetVersionInfo.
 */
using System.Drawing;
using System.Windows.Forms;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>About box: the Baseline 6 logo, product name, version and description, with the partners' logos below.</summary>
    public class BaselineAboutBox : Form
    {
        public BaselineAboutBox()
        {
            // Removes the ampersand that marks the menu access key in the command caption.
            Text = Baseline_UI.CommandBaselineInfo_Caption.Replace("&", "");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(440, 300);

            PictureBox logo = new PictureBox { Image = Properties.Resources.LogoBaseline6, Left = 12, Top = 12, Width = 96, Height = 96, SizeMode = PictureBoxSizeMode.Zoom };
            Label product = new Label { Text = Baseline_UI.ProductName, Left = 120, Top = 12, Width = 308, Height = 24, Font = new Font(Font, FontStyle.Bold) };
            Label version = new Label { Text = Baseline_UI.Version + " " + SystemHelper.GetVersionInfo(), Left = 120, Top = 40, Width = 308, Height = 20 };
            Label description = new Label { Text = Baseline_UI.DlgAboutBoxDescription, Left = 120, Top = 64, Width = 308, Height = 120 };
            Controls.AddRange(new Control[] { logo, product, version, description });

            Image[] partners = { Properties.Resources.LogoZENLAVIO, Properties.Resources.LogoQuarovan, Properties.Resources.LogoQuavitecIT };
            for (int i = 0; i < partners.Length; i++)
            {
                // The logos are 100 wide and 110 apart, so the third one spans x 232 to 332,
                // inside the 440-pixel client area.
                Controls.Add(new PictureBox { Image = partners[i], Left = 12 + i * 110, Top = 196, Width = 100, Height = 48, SizeMode = PictureBoxSizeMode.Zoom });
            }

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 352, Top = 262, Width = 76 };
            Controls.Add(ok);
            AcceptButton = ok;
            // The same button is both accept and cancel, so Enter and Esc both close the dialog
            // with OK.
            CancelButton = ok;
        }
    }
}
