// Stand-in for Aspose.Pdf.Devices' PngDevice: renders a page of a loaded PDF as PNG.
using System.IO;
using AsposeSpire.PdfWork;
using SixLabors.ImageSharp;

namespace Aspose.Pdf.Devices
{
    public class PngDevice
    {
        private readonly Resolution _resolution;

        public PngDevice(Resolution resolution)
        {
            _resolution = resolution;
        }

        public void Process(Page page, Stream output)
        {
            using (var image = PdfRaster.Render(page.SourcePdf, page.SourceIndex, _resolution.Dpi))
            {
                image.SaveAsPng(output);
            }
        }
    }
}
