// Stand-in for Aspose.Pdf's ImageStamp: an image placed on a page, in points from the page's
// bottom left corner, behind the page's text when Background is set.
using System.IO;

namespace Aspose.Pdf
{
    public class ImageStamp
    {
        /// <summary>
        /// Reads the image from the stream's position to its end.
        /// </summary>
        public ImageStamp(Stream image)
        {
            using (var copy = new MemoryStream())
            {
                image.CopyTo(copy);
                Image = copy.ToArray();
            }
        }

        internal byte[] Image { get; }

        public double XIndent { get; set; }

        public double YIndent { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool Background { get; set; }
    }
}
