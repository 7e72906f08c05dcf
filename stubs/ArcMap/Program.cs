// Stand-in for the ArcMap executable: registers the Baseline extension assembly beside it (as its installer runs
// regasm), opens the main window, starts the extensions, enables them as the Extensions dialog does (a refusal is
// shown), builds the toolbars. ProgIDs given on the command line are then created and clicked, as the Customize
// dialog offers every registered command.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;

namespace ArcMap
{
    public static class Program
    {
        public const string ExtensionAssembly = "Baseline.UI.dll";

        [STAThread]
        public static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            var window = new MainWindow();
            var host = new ArcMapHost(window);
            window.Host = host;
            DesktopDialogs.Host = new HostDialogs();

            window.Shown += (sender, e) =>
            {
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                host.RegisterComponents(Assembly.LoadFrom(Path.Combine(folder, ExtensionAssembly)));
                host.LoadExtensions();
                window.BuildCommandBars(host.CreateToolbars());
                foreach (string refusal in host.EnableExtensions())
                    MessageBox.Show(window, refusal, "Extensions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                foreach (string progId in args)
                    window.RunCommand(progId);
            };
            Application.Run(window);
            return 0;
        }
    }
}
