// Stand-in for Aspose.Pdf's Page: a page of a loaded PDF, or a new page whose text fragments flow
// down from its top margin and whose image stamps are placed in points from its bottom left corner.
using System.Collections.Generic;
using System.IO;
using AsposeSpire.PdfWork;
using Aspose.Pdf.Text;
using PdfSharpCore.Drawing;

namespace Aspose.Pdf
{
    public class Page
    {
        private readonly List<ImageStamp> _stamps = new List<ImageStamp>();

        internal Page()
        {
        }

        internal Page(byte[] sourcePdf, int sourceIndex, PdfSharpCore.Pdf.PdfPage sourcePage)
        {
            SourcePdf = sourcePdf;
            SourceIndex = sourceIndex;
            SourcePage = sourcePage;
            PageInfo.Width = sourcePage.Width.Point;
            PageInfo.Height = sourcePage.Height.Point;
        }

        public PageInfo PageInfo { get; } = new PageInfo();

        public List<TextFragment> Paragraphs { get; } = new List<TextFragment>();

        // Set for a page of a loaded PDF; the 0-based index is its place there.
        internal byte[] SourcePdf { get; }

        internal int SourceIndex { get; }

        internal PdfSharpCore.Pdf.PdfPage SourcePage { get; }

        public void AddStamp(ImageStamp stamp)
        {
            _stamps.Add(stamp);
        }

        /// <summary>
        /// Adds this page to pdf: the loaded page, or a blank one of PageInfo's size, then draws the
        /// stamps marked Background, the text fragments (onto further pages of the same size when
        /// they run past the bottom margin) and the other stamps.
        /// </summary>
        internal void AddTo(PdfSharpCore.Pdf.PdfDocument pdf)
        {
            var first = SourcePage != null ? pdf.AddPage(SourcePage) : NewPage(pdf);
            if (_stamps.Count > 0)
            {
                DrawStamps(first, true);
            }
            if (Paragraphs.Count > 0)
            {
                DrawText(pdf, first);
            }
            if (_stamps.Count > 0)
            {
                DrawStamps(first, false);
            }
        }

        private PdfSharpCore.Pdf.PdfPage NewPage(PdfSharpCore.Pdf.PdfDocument pdf)
        {
            var page = pdf.AddPage();
            page.Width = XUnit.FromPoint(PageInfo.Width);
            page.Height = XUnit.FromPoint(PageInfo.Height);
            return page;
        }

        private void DrawStamps(PdfSharpCore.Pdf.PdfPage page, bool background)
        {
            using (var graphics = XGraphics.FromPdfPage(page))
            {
                foreach (var stamp in _stamps)
                {
                    if (stamp.Background == background)
                    {
                        var image = XImage.FromStream(() => new MemoryStream(stamp.Image));
                        double top = PageInfo.Height - stamp.YIndent - stamp.Height;
                        graphics.DrawImage(image, stamp.XIndent, top, stamp.Width, stamp.Height);
                    }
                }
            }
        }

        private void DrawText(PdfSharpCore.Pdf.PdfDocument pdf, PdfSharpCore.Pdf.PdfPage page)
        {
            var margin = PageInfo.Margin;
            double width = PageInfo.Width - margin.Left - margin.Right;
            double bottom = PageInfo.Height - margin.Bottom;
            double y = margin.Top;
            var graphics = XGraphics.FromPdfPage(page);
            foreach (var fragment in Paragraphs)
            {
                var style = new PdfTextStyle(fragment.TextState.Font?.Name, fragment.TextState.FontSize);
                y += fragment.Margin.Top;
                foreach (string line in style.Wrap(graphics, fragment.Text, width))
                {
                    if (y + style.LineHeight > bottom && y > margin.Top)
                    {
                        graphics.Dispose();
                        graphics = XGraphics.FromPdfPage(NewPage(pdf));
                        y = margin.Top;
                    }
                    style.Draw(graphics, line, margin.Left, y);
                    y += style.LineHeight;
                }
                y += fragment.Margin.Bottom;
            }
            graphics.Dispose();
        }
    }
}
