// Stand-in for Aspose.Pdf's Document: a PDF loaded from a file, a stream or, through Ofdrw.Net,
// an OFD file, or a new one built from pages of text and image stamps. It saves as PDF through
// PdfSharpCore, or as DOCX holding each page's text.
using System.IO;
using AsposeSpire.PdfWork;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using WordText = DocumentFormat.OpenXml.Wordprocessing.Text;

namespace Aspose.Pdf
{
    public class Document
    {
        public Document()
        {
            Pages = new PageCollection();
        }

        public Document(string path)
            : this(File.ReadAllBytes(path))
        {
        }

        public Document(Stream stream)
            : this(ReadAll(stream))
        {
        }

        /// <summary>
        /// Loads an OFD file by converting every page of it to PDF.
        /// </summary>
        public Document(string ofdPath, OfdLoadOptions options)
            : this(OfdPdf.OfdToPdf(ofdPath))
        {
        }

        private Document(byte[] pdf)
            : this()
        {
            Pages.Load(pdf);
        }

        public PageCollection Pages { get; }

        /// <summary>
        /// Writes the document as PDF.
        /// </summary>
        public void Save(string path)
        {
            using (var pdf = Build())
            {
                pdf.Save(path);
            }
        }

        /// <summary>
        /// Writes a DOCX with one paragraph per text line and a page break between pages, reporting
        /// TotalProgress after each page up to 100. DocX is the only format; the other options are
        /// accepted as they come.
        /// </summary>
        public void Save(string path, DocSaveOptions options)
        {
            byte[] pdf;
            using (var built = Build())
            using (var output = new MemoryStream())
            {
                built.Save(output, false);
                pdf = output.ToArray();
            }
            using (var pig = UglyToad.PdfPig.PdfDocument.Open(pdf))
            using (var docx = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                var body = new Body();
                for (int number = 1; number <= pig.NumberOfPages; number++)
                {
                    if (number > 1)
                    {
                        body.Append(new Paragraph(new Run(new Break { Type = BreakValues.Page })));
                    }
                    foreach (string line in PdfText.OfPage(pig, number).Split('\n'))
                    {
                        body.Append(new Paragraph(new Run(new WordText(line.TrimEnd('\r')) { Space = SpaceProcessingModeValues.Preserve })));
                    }
                    options.CustomProgressHandler?.Invoke(new ProgressEventInfo(ProgressEventType.TotalProgress, 100.0 * number / pig.NumberOfPages));
                }
                docx.AddMainDocumentPart().Document = new DocumentFormat.OpenXml.Wordprocessing.Document(body);
            }
        }

        private PdfSharpCore.Pdf.PdfDocument Build()
        {
            var pdf = new PdfSharpCore.Pdf.PdfDocument();
            for (int number = 1; number <= Pages.Count; number++)
            {
                Pages[number].AddTo(pdf);
            }
            return pdf;
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
