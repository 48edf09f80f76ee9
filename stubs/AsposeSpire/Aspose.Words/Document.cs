// Stand-in for Aspose.Words' Document: holds a .docx read from a stream and saves it as PDF
// through Ofdrw.Net's DOCX converter.
using System.IO;
using System.Threading.Tasks;
using AsposeSpire.PdfWork;
using Ofdrw.Net.Converter.Docx;
using Ofdrw.Net.Converter.Docx.Converters;

namespace Aspose.Words
{
    public class Document
    {
        private readonly byte[] docx;

        /// <summary>
        /// Copies the whole stream, so the caller may close it before saving.
        /// </summary>
        public Document(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                docx = copy.ToArray();
            }
        }

        /// <summary>
        /// Writes the document to fileName as PDF, whatever the extension. The built-in engine
        /// lays out the pages itself, so no Word or LibreOffice has to be installed.
        /// </summary>
        public void Save(string fileName)
        {
            PdfFonts.EnsureResolver();
            var converter = new DocxToPdfConverter(new DocxConversionOptions { Engine = DocxConversionEngine.BuiltIn });
            using (var input = new MemoryStream(docx, false))
            using (var output = File.Create(fileName))
            {
                // Run on the thread pool, so that waiting here cannot deadlock a UI thread's
                // synchronization context.
                Task.Run(() => converter.ConvertAsync(input, output)).GetAwaiter().GetResult();
            }
        }
    }
}
