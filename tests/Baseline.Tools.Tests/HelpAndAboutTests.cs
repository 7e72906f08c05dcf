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
            Assert.Contains("/" + "dest_5_1_2" + " [", File.ReadAllText(help));
            // The documents are found (a missing one is a BaselineException) and handed to the system's viewer, which
            // this machine may not have.
            Opened(() => new PdfHelp().OpenPdfHelp("dest_5_1_2"));
            Opened(() => new PdfHelp().OpenPdfDataProtocol());
        }

        private static void Opened(System.Action open)
        {
            try { open(); }
            catch (System.ComponentModel.Win32Exception) { }
        }

        [Fact]
        public void AboutShowsTheProductAndItsVersion()
        {
            using (var about = new BaselineAboutBox())
            {
                var texts = Dialog.All<Label>(about).Select(l => l.Text).ToList();
                Assert.Contains(Localization.Baseline_UI.ProductName, texts);
                Assert.Contains(texts, t => t.EndsWith(" " + SystemHelper.GetVersionInfo()));
            }
        }
    }
}
