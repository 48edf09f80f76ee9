// Shared by the Spire.Pdf and Aspose.Pdf stand-ins: a PDF page's text through PdfPig.
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace AsposeSpire.PdfWork
{
    internal static class PdfText
    {
        /// <summary>
        /// The text of page number pageNumber (1-based), in content order, one line per text line.
        /// </summary>
        internal static string OfPage(UglyToad.PdfPig.PdfDocument pdf, int pageNumber)
        {
            return ContentOrderTextExtractor.GetText(pdf.GetPage(pageNumber));
        }
    }
}
