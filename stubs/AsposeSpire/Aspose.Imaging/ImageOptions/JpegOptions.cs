// Stand-in for Aspose.Imaging's ImageOptions.JpegOptions: save as JPEG, at quality 100 like the
// page images the app merges.
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Jpeg;

namespace Aspose.Imaging.ImageOptions
{
    public class JpegOptions : ImageOptionsBase
    {
        internal override IImageEncoder CreateEncoder()
        {
            return new JpegEncoder { Quality = 100 };
        }
    }
}
