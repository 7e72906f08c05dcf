/*
 * Opens the PDF help document and always returns null.
 */
namespace Baseline
{

    public class FunctionHelpUI
    {
        public object Execute()
        {
            PdfHelp pdfHelp = new PdfHelp();
            pdfHelp.OpenPdfHelp();
            return null;
        }
    }
}
