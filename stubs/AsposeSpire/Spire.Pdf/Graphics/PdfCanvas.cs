// Stand-in for Spire.Pdf's PdfCanvas: draws templates on a new page through PdfSharpCore, which
// copies the template's page in as a form at its own size.
using System.Drawing;
using System.IO;
using PdfSharpCore.Drawing;

namespace Spire.Pdf.Graphics
{
    public class PdfCanvas
    {
        private readonly PdfSharpCore.Pdf.PdfPage _page;
        private readonly float _margin;

        internal PdfCanvas(PdfSharpCore.Pdf.PdfPage page, PdfMargins margins)
        {
            _page = page;
            _margin = margins.Margin;
        }

        /// <summary>
        /// Draws the template's page with its top left corner at location, measured in points
        /// from the top left corner inside the page's margins.
        /// </summary>
        public void DrawTemplate(PdfTemplate template, PointF location)
        {
            using (var graphics = XGraphics.FromPdfPage(_page))
            using (var form = XPdfForm.FromStream(new MemoryStream(template.Pdf)))
            {
                form.PageNumber = template.PageNumber;
                graphics.DrawImage(form, _margin + location.X, _margin + location.Y);
            }
        }
    }
}
