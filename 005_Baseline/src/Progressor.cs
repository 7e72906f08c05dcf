using System;
using System.Drawing;
using System.Windows.Forms;

namespace Progressor
{
    /// <summary>
    /// Modeless progress window shown over ArcMap while a function runs on the UI thread: a title,
    /// one or two message lines and a bar from 0 to MaxCount. Every change repaints at once, since
    /// the message loop does not run while the function works.
    /// </summary>
    public class Progressor
    {
        public enum ProgressorType
        {
            Advance,
            StepProgressor,
            ProgressBar
        }

        private readonly Form form;
        private readonly Label messageLabel;
        private readonly Label message2Label;
        private readonly ProgressBar bar;

        public Progressor(bool cancelable)
            : this(ProgressorType.ProgressBar, cancelable, false)
        {
        }

        /// <param name="type">Advance shows a moving bar until MaxCount is set; the others a plain bar.</param>
        /// <param name="cancelable">No function offers cancelling; a cancelable progressor is not shown otherwise.</param>
        /// <param name="showMessage2">Shows the second message line.</param>
        public Progressor(ProgressorType type, bool cancelable, bool showMessage2)
        {
            form = new Form();
            form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowInTaskbar = false;
            form.ControlBox = false;
            form.ClientSize = new Size(420, showMessage2 ? 96 : 72);

            messageLabel = new Label { Left = 8, Top = 8, Width = 404, Height = 20, AutoEllipsis = true };
            message2Label = new Label { Left = 8, Top = 32, Width = 404, Height = 20, AutoEllipsis = true, Visible = showMessage2 };
            bar = new ProgressBar { Left = 8, Top = showMessage2 ? 60 : 36, Width = 404, Height = 22, Minimum = 0, Maximum = 1 };
            if (type == ProgressorType.Advance)
                bar.Style = ProgressBarStyle.Marquee;

            form.Controls.Add(messageLabel);
            form.Controls.Add(message2Label);
            form.Controls.Add(bar);
        }

        public string Title
        {
            get { return form.Text; }
            set { form.Text = value; Refresh(); }
        }

        public string Message
        {
            get { return messageLabel.Text; }
            set { messageLabel.Text = value; Refresh(); }
        }

        public string Message2
        {
            get { return message2Label.Text; }
            set { message2Label.Text = value; Refresh(); }
        }

        public int MaxCount
        {
            get { return bar.Maximum; }
            set
            {
                bar.Style = ProgressBarStyle.Blocks;
                bar.Maximum = Math.Max(1, value);
                Refresh();
            }
        }

        /// <summary>Steps done; values past MaxCount show a full bar.</summary>
        public int Count
        {
            get { return bar.Value; }
            set
            {
                bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value));
                Refresh();
            }
        }

        public void Show(IWin32Window owner)
        {
            Form ownerForm = owner == null ? null : Control.FromHandle(owner.Handle) as Form;
            if (ownerForm != null)
            {
                form.Owner = ownerForm;
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(ownerForm.Left + (ownerForm.Width - form.Width) / 2, ownerForm.Top + (ownerForm.Height - form.Height) / 2);
            }
            form.Show();
            Refresh();
        }

        public void Hide()
        {
            form.Hide();
        }

        public void Refresh()
        {
            if (form.Visible)
                form.Refresh();
        }
    }
}
