using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Baseline.Tools.Tests
{
    /// <summary>Answers the message boxes a job shows, as a user clicks them away, and keeps their texts (the job's own dialogs are left to Dialog.Run).</summary>
    public static class MessageBoxes
    {
        public static List<string> Answer(Action job)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && !(f is BaseForm)).ToList())
                {
                    texts.Add(Text(form));
                    form.DialogResult = DialogResult.OK;
                    form.Close();
                }
            };
            timer.Start();
            try { job(); }
            finally { timer.Dispose(); }
            return texts;
        }

        /// <summary>Mono's message box paints its text itself; it keeps it in a field of its form.</summary>
        private static string Text(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field != null ? (string)field.GetValue(form) : form.Text;
        }
    }
}
