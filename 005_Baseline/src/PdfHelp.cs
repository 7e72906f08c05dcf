using System.Diagnostics;
using System.IO;

namespace Baseline
{
    /// <summary>
    /// Opens the help and data-protocol documents of the install folder (Help\) in the system's
    /// PDF viewer, the help optionally at a named destination ("dest_2_2", see
    /// HelpNamedDestinations).
    /// </summary>
    public class PdfHelp
    {
        public const string HelpFileName = "Baseline6_Help.pdf";
        public const string DataProtocolFileName = "Baseline6_Dataprotocol.pdf";

        public void OpenPdfHelp()
        {
            OpenPdfHelp(null);
        }

        public void OpenPdfHelp(string namedDestination)
        {
            Open(HelpFileName, namedDestination);
        }

        public void OpenPdfDataProtocol()
        {
            Open(DataProtocolFileName, null);
        }

        private static void Open(string fileName, string namedDestination)
        {
            string path = Path.Combine(Path.Combine(SystemHelper.AssemblyDir, "Help"), fileName);
            if (!File.Exists(path))
                throw new BaselineException("The document " + path + " is not in the install folder.");

            string target = path;
            if (!string.IsNullOrEmpty(namedDestination))
                target = new System.Uri(path).AbsoluteUri + "#nameddest=" + namedDestination;

            // Off Windows the document goes to xdg-open itself: Mono's shell-execute doesn't fall back to it.
            if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + target + "\"") { UseShellExecute = false });
            else
                Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }
    }
}
