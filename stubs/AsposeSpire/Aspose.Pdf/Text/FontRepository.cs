// Stand-in for Aspose.Pdf.Text's FontRepository and Font: a font named by its family. The file to
// draw with is picked when the page is drawn, falling back to an installed font that has each
// character.
namespace Aspose.Pdf.Text
{
    public static class FontRepository
    {
        public static Font FindFont(string name)
        {
            return new Font(name);
        }
    }

    public class Font
    {
        internal Font(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }
}
