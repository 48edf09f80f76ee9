// Stand-in for Aspose.Imaging's ImageOptionsBase: the output format (by subclass) and the file
// that Image.Save() writes to.
using SixLabors.ImageSharp.Formats;

namespace Aspose.Imaging
{
    public abstract class ImageOptionsBase
    {
        public Sources.FileCreateSource Source { get; set; }

        internal abstract IImageEncoder CreateEncoder();
    }
}
