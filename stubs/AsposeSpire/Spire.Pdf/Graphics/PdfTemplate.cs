// Stand-in for Spire.Pdf's PdfTemplate: one page of a loaded PDF, kept to be drawn elsewhere.
namespace Spire.Pdf.Graphics
{
    public class PdfTemplate
    {
        internal PdfTemplate(byte[] pdf, int pageNumber)
        {
            Pdf = pdf;
            PageNumber = pageNumber;
        }

        internal byte[] Pdf { get; }

        // 1-based.
        internal int PageNumber { get; }
    }
}
