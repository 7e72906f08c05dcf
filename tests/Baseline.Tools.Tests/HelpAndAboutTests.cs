/*
 * Checks that PdfHelp hands the installed help PDF, at a named destination, and the data protocol
 * file to the first xdg-open on PATH, and that the About box labels show the product name and
 * assembly version.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Tools.Tests
{
    /// <summary>Help opens the install folder's help document at a named destination; About shows product and version.</summary>
    [Collection("Tools")]
    public class HelpAndAboutTests
    {
        [Fact]
        public void HelpHandsTheInstalledHelpAtItsNamedDestinationAndTheDataProtocolToTheViewer()
        {
            Stand.Start();
            var help = Path.Combine(SystemHelper.AssemblyDir, "Help", PdfHelp.HelpFileName);
            // The destination must exist in the installed document, or the viewer would be sent to
            // a name the file lacks.
            Assert.Contains("/" + "dest_5_1_2" + " [", File.ReadAllText(help));
            // The system's viewer is this test's own xdg-open, which notes what it is handed.
            var viewer = Path.Combine(Path.GetTempPath(), "viewer-" + System.Guid.NewGuid().ToString("N"));
            var opened = Path.Combine(viewer, "opened.txt");
            Directory.CreateDirectory(viewer);
            // The script appends its first argument to opened.txt, one line per call, so both
            // calls below can be read back.
            File.WriteAllText(Path.Combine(viewer, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(viewer, "xdg-open")).WaitForExit();
            var path = System.Environment.GetEnvironmentVariable("PATH");
            // Prepending makes this xdg-open found before any other on PATH; the finally block
            // restores PATH for the tests that follow.
            System.Environment.SetEnvironmentVariable("PATH", viewer + ":" + path);
            try
            {
                new PdfHelp().OpenPdfHelp("dest_5_1_2");
                new PdfHelp().OpenPdfDataProtocol();
            }
            finally { System.Environment.SetEnvironmentVariable("PATH", path); }
            // Polls up to 100 times at 100 ms, about 10 seconds in all, until the file holds both
            // lines.
            for (int i = 0; i < 100 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 2); i++)
                System.Threading.Thread.Sleep(100);
            var lines = File.ReadAllLines(opened);
            // Help arrives as a file URI with a #nameddest fragment, the data protocol as a plain
            // path.
            Assert.Contains(new System.Uri(help).AbsoluteUri + "#nameddest=dest_5_1_2", lines);
            Assert.Contains(Path.Combine(SystemHelper.AssemblyDir, "Help", PdfHelp.DataProtocolFileName), lines);
        }

        [Fact]
        public void AboutShowsTheProductAndItsVersion()
        {
            using (var about = new BaselineAboutBox())
            {
                var texts = Dialog.All<Label>(about).Select(l => l.Text).ToList();
                Assert.Contains(Localization.Baseline_UI.ProductName, texts);
                Assert.Contains(texts, t => t.EndsWith(" " + typeof(BaselineAboutBox).Assembly.GetName().Version));
            }
        }
    }
}
