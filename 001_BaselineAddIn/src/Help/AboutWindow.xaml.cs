/*
 * Backs the About window. It exposes version, installation and user-data labels built from local
 * settings, and opens clicked links through the shell.
 */
using ArcGIS.Desktop.Framework.Controls;
using Baseline.Logic.Util;
using System.Diagnostics;
using System.Windows.Navigation;

namespace Baseline.AddIn.Help
{
  /// <summary>
  /// Interaction logic for AboutWindow.xaml
  /// </summary>
  public partial class AboutWindow : ProWindow
  {
    public string Version { get; set; } = "Version: " + LocalSettings.Instance.Version;
    public string InstallationPath { get; set; } = "Installation: " + LocalSettings.Instance.InstallationPath;
    public string DataPath { get; set; } = "User data: " + LocalSettings.UserDataPath;

    public AboutWindow()
    {
      InitializeComponent();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      // Any link whose text contains "logs" opens the log file instead of its URI, and does
      // nothing if no log path is set.
      if (e.Uri.OriginalString.Contains("logs"))
      {
        var path = LocalSettings.LogFilePath;
        if (path != null)
          Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
      }
      else
      {
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
      }
    
      // Marks the navigation as handled because the link has already been opened here.
      e.Handled = true;
    }
  }
}
