// Stand-in for Spire.Pdf's PdfPageBase: a page of a loaded document, whose size, text and
// template can be read, or a new blank page, whose canvas templates are drawn on.
using System.Drawing;
using AsposeSpire.PdfWork;
using Spire.Pdf.Graphics;

namespace Spire.Pdf
{
    public class PdfPageBase
    {
        private readonly PdfDocument _owner;
        private readonly int _number;

        internal PdfPageBase(PdfDocument owner, int number, SizeF size)
        {
            _owner = owner;
            _number = number;
            Size = size;
        }

        internal PdfPageBase(PdfSharpCore.Pdf.PdfPage page, PdfMargins margins)
        {
            Size = new SizeF((float)page.Width.Point, (float)page.Height.Point);
            Canvas = new PdfCanvas(page, margins);
        }

        /// <summary>
        /// The page size in points.
        /// </summary>
        public SizeF Size { get; }

        /// <summary>
        /// Draws on a new page; a loaded page has none.
        /// </summary>
        public PdfCanvas Canvas { get; }

        /// <summary>
        /// A template of this loaded page's content, to draw on another page.
        /// </summary>
        public PdfTemplate CreateTemplate()
        {
            return new PdfTemplate(_owner.Source, _number);
        }

        /// <summary>
        /// This loaded page's text, line by line.
        /// </summary>
        public string ExtractText()
        {
            return PdfText.OfPage(_owner.Pig, _number);
        }
    }
}
