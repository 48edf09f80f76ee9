// Stand-in for Aspose.Imaging's Color: only the white that the app clears merged images to.
using SixLabors.ImageSharp.PixelFormats;

namespace Aspose.Imaging
{
    public struct Color
    {
        private Color(Rgba32 value)
        {
            Value = value;
        }

        public static Color White
        {
            get { return new Color(new Rgba32(255, 255, 255, 255)); }
        }

        internal Rgba32 Value { get; }
    }
}
