// Stand-in for Spire.Pdf's PdfMargins: one margin for all four sides of a new page, in points.
namespace Spire.Pdf.Graphics
{
    public class PdfMargins
    {
        public PdfMargins(float margin)
        {
            Margin = margin;
        }

        internal float Margin { get; }
    }
}
