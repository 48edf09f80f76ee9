// Stand-in for Aspose.Imaging's ImageOptions.PngOptions: save as PNG.
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Png;

namespace Aspose.Imaging.ImageOptions
{
    public class PngOptions : ImageOptionsBase
    {
        internal override IImageEncoder CreateEncoder()
        {
            return new PngEncoder();
        }
    }
}
