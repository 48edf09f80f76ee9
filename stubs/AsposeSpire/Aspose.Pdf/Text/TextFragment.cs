// Stand-in for Aspose.Pdf.Text's TextFragment: one paragraph of text on a new page, with its font,
// size and margins.
namespace Aspose.Pdf.Text
{
    public class TextFragment
    {
        public TextFragment(string text)
        {
            Text = text;
        }

        internal string Text { get; }

        public TextState TextState { get; } = new TextState();

        public MarginInfo Margin { get; } = new MarginInfo();
    }

    public class TextState
    {
        public Font Font { get; set; }

        public float FontSize { get; set; } = 12;
    }
}
