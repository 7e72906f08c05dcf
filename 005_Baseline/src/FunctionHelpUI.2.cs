/*
 * Opens help through PdfHelp.OpenHelp and returns null.
 */
namespace Baseline
{
    public class FunctionHelpUI
    {
        public object Execute()
        {
            PdfHelp help = new PdfHelp();
            help.OpenHelp();
            return null;
        }
    }
}
