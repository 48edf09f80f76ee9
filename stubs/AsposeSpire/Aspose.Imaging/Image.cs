// Stand-in for Aspose.Imaging's Image: loads and creates pictures held as SixLabors.ImageSharp
// pixels, and saves a created one to its options' file in its options' format.
using System;
using System.IO;
using SixLabors.ImageSharp.PixelFormats;

namespace Aspose.Imaging
{
    public class Image : IDisposable
    {
        private readonly ImageOptionsBase options;

        internal Image(SixLabors.ImageSharp.Image<Rgba32> pixels, ImageOptionsBase options)
        {
            Pixels = pixels;
            this.options = options;
        }

        internal SixLabors.ImageSharp.Image<Rgba32> Pixels { get; }

        /// <summary>
        /// Decodes a PNG or JPEG file; the result is a RasterImage.
        /// </summary>
        public static Image Load(string filePath)
        {
            return new RasterImage(SixLabors.ImageSharp.Image.Load<Rgba32>(filePath), null);
        }

        /// <summary>
        /// A transparent width x height RasterImage that Save() writes as imageOptions say.
        /// </summary>
        public static Image Create(ImageOptionsBase imageOptions, int width, int height)
        {
            return new RasterImage(new SixLabors.ImageSharp.Image<Rgba32>(width, height), imageOptions);
        }

        /// <summary>
        /// Writes a created image to the file of its options' Source, replacing any file there.
        /// </summary>
        public void Save()
        {
            using (var output = File.Create(options.Source.FilePath))
            {
                Pixels.Save(output, options.CreateEncoder());
            }
        }

        public void Dispose()
        {
            Pixels.Dispose();
        }
    }
}
