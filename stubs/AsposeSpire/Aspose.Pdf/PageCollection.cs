// Stand-in for Aspose.Pdf's PageCollection: a document's pages, numbered from 1.
using System.Collections.Generic;
using System.IO;
using PdfSharpCore.Pdf.IO;

namespace Aspose.Pdf
{
    public class PageCollection
    {
        private readonly List<Page> _pages = new List<Page>();

        internal PageCollection()
        {
        }

        public int Count
        {
            get { return _pages.Count; }
        }

        /// <summary>
        /// The page with a 1-based number.
        /// </summary>
        public Page this[int number]
        {
            get { return _pages[number - 1]; }
        }

        /// <summary>
        /// Adds a blank A4 page.
        /// </summary>
        public Page Add()
        {
            var page = new Page();
            _pages.Add(page);
            return page;
        }

        /// <summary>
        /// Appends another document's pages.
        /// </summary>
        public void Add(PageCollection pages)
        {
            _pages.AddRange(pages._pages);
        }

        internal void Load(byte[] pdf)
        {
            var imported = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
            for (int index = 0; index < imported.PageCount; index++)
            {
                _pages.Add(new Page(pdf, index, imported.Pages[index]));
            }
        }
    }
}
