/*
 * Opens a help PDF from the installation's Help folder in Microsoft Edge, optionally at a named
 * destination, and logs any failure instead of throwing.
 */
using System;
using System.Diagnostics;
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Logic.Extensions;
using Baseline.Logic.Util;

namespace Baseline.Logic.Logic
{
    public static class HelpLogic
    {
        public static void OpenHelpPdf(string fileName, string? bookmark = null)
        {
            try
            {
                using Process? process = new Process();
                // UseShellExecute lets the shell resolve msedge by name, so no full executable
                // path is needed.
                process.StartInfo = new ProcessStartInfo("msedge")
                {
                    WorkingDirectory = string.Empty,
                    UseShellExecute = true,
                };

                var path = "file://" + System.IO.Path.Join(LocalSettings.Instance.InstallationPath, "Help", fileName);
                if (!string.IsNullOrWhiteSpace(bookmark))
                {
                    path += "#nameddest=" + bookmark;
                }

                process.StartInfo.Arguments = path;
                process.Start();
            }
            catch (Exception e)
            {
                LogLogic.Instance.Message("Failed to open " + fileName, MessageType.Error);
                LogLogic.Instance.Error(e.Message, e);
            }
        }
    }
}
