// Stand-in for Spire.Pdf's page collection: a loaded document's pages, or the blank pages added
// to a new one.
using System.Collections.Generic;
using System.Drawing;
using PdfSharpCore.Drawing;
using Spire.Pdf.Graphics;

namespace Spire.Pdf
{
    public class PdfPageCollection
    {
        private readonly PdfDocument _owner;
        private readonly List<PdfPageBase> _pages = new List<PdfPageBase>();

        internal PdfPageCollection(PdfDocument owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return _pages.Count; }
        }

        /// <summary>
        /// The page at a 0-based index.
        /// </summary>
        public PdfPageBase this[int index]
        {
            get { return _pages[index]; }
        }

        /// <summary>
        /// Adds a blank page of the given size in points; the margins offset what its canvas draws.
        /// </summary>
        public PdfPageBase Add(SizeF size, PdfMargins margins)
        {
            var page = _owner.Built.AddPage();
            page.Width = XUnit.FromPoint(size.Width);
            page.Height = XUnit.FromPoint(size.Height);
            var added = new PdfPageBase(page, margins);
            _pages.Add(added);
            return added;
        }

        internal void Load(UglyToad.PdfPig.PdfDocument pig)
        {
            for (int number = 1; number <= pig.NumberOfPages; number++)
            {
                var page = pig.GetPage(number);
                _pages.Add(new PdfPageBase(_owner, number, new SizeF((float)page.Width, (float)page.Height)));
            }
        }

        internal void Clear()
        {
            _pages.Clear();
        }
    }
}
