// Stand-in for Aspose.Imaging's Graphics: paints on an Image's pixels with SixLabors.ImageSharp.
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Aspose.Imaging
{
    public class Graphics
    {
        private readonly Image target;

        public Graphics(Image sourceImage)
        {
            target = sourceImage;
        }

        /// <summary>
        /// Sets every pixel to color.
        /// </summary>
        public void Clear(Color color)
        {
            Rgba32 pixel = color.Value;
            target.Pixels.ProcessPixelRows(rows =>
            {
                for (int y = 0; y < rows.Height; y++)
                {
                    rows.GetRowSpan(y).Fill(pixel);
                }
            });
        }

        /// <summary>
        /// Draws image over the target with its top left corner at the rectangle's, scaled to
        /// the rectangle's size when that differs from the image's.
        /// </summary>
        public void DrawImage(Image image, Rectangle rect)
        {
            var location = new SixLabors.ImageSharp.Point(rect.X, rect.Y);
            if (image.Pixels.Width == rect.Width && image.Pixels.Height == rect.Height)
            {
                target.Pixels.Mutate(c => c.DrawImage(image.Pixels, location, 1f));
            }
            else
            {
                using (var scaled = image.Pixels.Clone(c => c.Resize(rect.Width, rect.Height)))
                {
                    target.Pixels.Mutate(c => c.DrawImage(scaled, location, 1f));
                }
            }
        }
    }
}
