// Stand-in for Spire.Pdf's PdfDocument: loads a PDF, or builds a new one from pages that templates
// are drawn on, and saves it as PDF or, through Ofdrw.Net, as OFD.
using System;
using System.IO;
using AsposeSpire.PdfWork;

namespace Spire.Pdf
{
    public class PdfDocument : IDisposable
    {
        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        public PdfPageCollection Pages { get; }

        // A loaded document keeps the file's bytes, so no handle stays open and the file can be
        // deleted while the document is in use. PdfPig reads its pages.
        internal byte[] Source { get; private set; }

        internal UglyToad.PdfPig.PdfDocument Pig { get; private set; }

        // A new document's pages are built here.
        internal PdfSharpCore.Pdf.PdfDocument Built { get; } = new PdfSharpCore.Pdf.PdfDocument();

        /// <summary>
        /// Loads a PDF file. Loading again replaces the pages with those of the new file.
        /// </summary>
        public void LoadFromFile(string path)
        {
            Close();
            Source = File.ReadAllBytes(path);
            Pig = UglyToad.PdfPig.PdfDocument.Open(Source);
            Pages.Load(Pig);
        }

        /// <summary>
        /// Writes the document as PDF: the loaded file, or the pages added to a new document.
        /// </summary>
        public void SaveToFile(string path)
        {
            File.WriteAllBytes(path, PdfBytes());
        }

        /// <summary>
        /// Writes the document in the given format; OFD is the only one.
        /// </summary>
        public void SaveToFile(string path, FileFormat format)
        {
            OfdPdf.PdfToOfd(PdfBytes(), path);
        }

        public void Close()
        {
            Pig?.Dispose();
            Pig = null;
            Source = null;
            Pages.Clear();
        }

        public void Dispose()
        {
            Close();
        }

        private byte[] PdfBytes()
        {
            if (Source != null)
            {
                return Source;
            }
            using (var output = new MemoryStream())
            {
                Built.Save(output, false);
                return output.ToArray();
            }
        }
    }
}
