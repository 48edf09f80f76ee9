// Stand-in for Aspose.Imaging's RasterImage: what Image.Load and Image.Create give, with its
// size in pixels.
using SixLabors.ImageSharp.PixelFormats;

namespace Aspose.Imaging
{
    public class RasterImage : Image
    {
        internal RasterImage(SixLabors.ImageSharp.Image<Rgba32> pixels, ImageOptionsBase options)
            : base(pixels, options)
        {
        }

        public int Width
        {
            get { return Pixels.Width; }
        }

        public int Height
        {
            get { return Pixels.Height; }
        }
    }
}
