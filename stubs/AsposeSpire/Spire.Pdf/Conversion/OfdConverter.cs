// Stand-in for Spire.Pdf's OfdConverter: turns an OFD file into a PDF file through Ofdrw.Net.
using System.IO;
using AsposeSpire.PdfWork;

namespace Spire.Pdf.Conversion
{
    public class OfdConverter
    {
        private readonly string _ofdPath;

        public OfdConverter(string ofdPath)
        {
            _ofdPath = ofdPath;
        }

        /// <summary>
        /// Writes every page of the OFD to pdfPath.
        /// </summary>
        public void ToPdf(string pdfPath)
        {
            using (var output = new FileStream(pdfPath, FileMode.Create))
            {
                OfdPdf.OfdToPdf(_ofdPath, output);
            }
        }
    }
}
