using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Baseline.Tools.Tests
{
    /// <summary>
    /// Fills a dialog the way a user does: once its form is shown, the given action sets the values of its rows, then
    /// OK is clicked; the dialog's own Execute returns what it returns to its command.
    /// </summary>
    public static class Dialog
    {
        public static object Run(Func<object> execute, Action<List<BaseControl>> fill)
        {
            Exception failure = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<BaseForm>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Stop();
                try
                {
                    fill(All<BaseControl>(form).ToList());
                    All<Button>(form).First(b => b.Text == "OK").PerformClick();
                    if (form.Visible && form.DialogResult != DialogResult.OK)
                        throw new InvalidOperationException("The dialog refused its values.");
                }
                catch (Exception ex)
                {
                    failure = ex;
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            try
            {
                var result = execute();
                if (failure != null) throw failure;
                return result;
            }
            finally
            {
                timer.Dispose();
            }
        }

        /// <summary>Types into the first text box of a row.</summary>
        public static void Type(Control row, string text) { All<TextBox>(row).First().Text = text; }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) yield return (T)c;
                else foreach (var inner in All<T>(c)) yield return inner;
            }
        }
    }
}
