// Shared by the Spire.Pdf and Aspose.Pdf stand-ins: OFD to PDF and PDF to OFD through Ofdrw.Net's
// stream converters.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ofdrw.Net.Converter.Pdf.Converters;

namespace AsposeSpire.PdfWork
{
    internal static class OfdPdf
    {
        /// <summary>
        /// Converts every page of the OFD file into PDF written to output. The conversion runs on
        /// the thread pool so that blocking on it from a UI thread cannot deadlock.
        /// </summary>
        internal static void OfdToPdf(string ofdPath, Stream output)
        {
            PdfFonts.EnsureResolver();
            using (var input = File.OpenRead(ofdPath))
            {
                Task.Run(() => new OfdToPdfConverter().ConvertAsync(input, output, null, CancellationToken.None)).GetAwaiter().GetResult();
            }
        }

        internal static byte[] OfdToPdf(string ofdPath)
        {
            using (var output = new MemoryStream())
            {
                OfdToPdf(ofdPath, output);
                return output.ToArray();
            }
        }

        /// <summary>
        /// Converts every page of the PDF into an OFD file at ofdPath.
        /// </summary>
        internal static void PdfToOfd(byte[] pdf, string ofdPath)
        {
            PdfFonts.EnsureResolver();
            using (var input = new MemoryStream(pdf))
            using (var output = new FileStream(ofdPath, FileMode.Create))
            {
                Task.Run(() => new PdfToOfdConverter().ConvertAsync(input, output, null, CancellationToken.None)).GetAwaiter().GetResult();
            }
        }
    }
}
