// Stand-in for Aspose.Pdf.Devices' JpegDevice: renders a page of a loaded PDF as JPEG of the given
// quality (1 to 100).
using System.IO;
using AsposeSpire.PdfWork;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;

namespace Aspose.Pdf.Devices
{
    public class JpegDevice
    {
        private readonly Resolution _resolution;
        private readonly int _quality;

        public JpegDevice(Resolution resolution, int quality)
        {
            _resolution = resolution;
            _quality = quality;
        }

        public void Process(Page page, Stream output)
        {
            using (var image = PdfRaster.Render(page.SourcePdf, page.SourceIndex, _resolution.Dpi))
            {
                image.SaveAsJpeg(output, new JpegEncoder { Quality = _quality });
            }
        }
    }
}
