// Shared by the Aspose.Pdf stand-ins: renders a PDF page to pixels through Docnet (pdfium).
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace AsposeSpire.PdfWork
{
    internal static class PdfRaster
    {
        /// <summary>
        /// Renders page index (0-based) of the PDF at dpi pixels per inch over white.
        /// </summary>
        internal static Image<Bgra32> Render(byte[] pdf, int index, int dpi)
        {
            // DocLib.Instance is one per process and is never disposed.
            using (var document = DocLib.Instance.GetDocReader(pdf, new PageDimensions(dpi / 72.0)))
            using (var page = document.GetPageReader(index))
            {
                byte[] bgra = page.GetImage(new NaiveTransparencyRemover(255, 255, 255), RenderFlags.RenderAnnotations);
                var image = Image.LoadPixelData<Bgra32>(bgra, page.GetPageWidth(), page.GetPageHeight());
                image.Metadata.HorizontalResolution = dpi;
                image.Metadata.VerticalResolution = dpi;
                return image;
            }
        }
    }
}
