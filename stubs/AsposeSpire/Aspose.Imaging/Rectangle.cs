// Stand-in for Aspose.Imaging's Rectangle: where Graphics.DrawImage puts an image, in pixels.
namespace Aspose.Imaging
{
    public struct Rectangle
    {
        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        internal int X { get; }

        internal int Y { get; }

        internal int Width { get; }

        internal int Height { get; }
    }
}
