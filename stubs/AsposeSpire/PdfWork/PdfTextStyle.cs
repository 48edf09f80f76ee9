// Shared by the Aspose.Pdf, Cells and Slides stand-ins (not an outside type): measures, wraps and
// draws text on PdfSharpCore pages, each character in the first installed font that has it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PdfSharpCore.Drawing;

namespace AsposeSpire.PdfWork
{
    internal sealed class PdfTextStyle
    {
        private readonly string _family;
        private readonly double _size;

        internal PdfTextStyle(string family, double size)
        {
            _family = family;
            _size = size;
            LineHeight = size * 1.2;
        }

        internal double LineHeight { get; }

        internal double Measure(XGraphics gfx, string text)
        {
            return Runs(text).Sum(run => gfx.MeasureString(run.Text, run.Font).Width);
        }

        /// <summary>
        /// Draws one line below top; runs in different fonts share a baseline one em down.
        /// </summary>
        internal void Draw(XGraphics gfx, string text, double x, double top)
        {
            foreach (var run in Runs(text))
            {
                gfx.DrawString(run.Text, run.Font, XBrushes.Black, x, top + _size, XStringFormats.BaseLineLeft);
                x += gfx.MeasureString(run.Text, run.Font).Width;
            }
        }

        /// <summary>
        /// Splits text at its line breaks and wherever a line would pass width, at the last space
        /// where there is one; Chinese text, which has none, breaks between characters.
        /// </summary>
        internal List<string> Wrap(XGraphics gfx, string text, double width)
        {
            var lines = new List<string>();
            foreach (string paragraph in text.Replace("\r\n", "\n").Replace("\t", "    ").Split('\n', '\r', '\v'))
            {
                string line = "";
                double lineWidth = 0;
                var elements = StringInfo.GetTextElementEnumerator(paragraph);
                while (elements.MoveNext())
                {
                    string element = elements.GetTextElement();
                    double elementWidth = Measure(gfx, element);
                    if (line.Length > 0 && lineWidth + elementWidth > width)
                    {
                        int space = line.LastIndexOf(' ');
                        if (element == " " || space <= 0)
                        {
                            lines.Add(line);
                            line = "";
                            lineWidth = 0;
                            if (element == " ")
                            {
                                continue;
                            }
                        }
                        else
                        {
                            lines.Add(line.Substring(0, space));
                            line = line.Substring(space + 1);
                            lineWidth = Measure(gfx, line);
                        }
                    }
                    line += element;
                    lineWidth += elementWidth;
                }
                lines.Add(line);
            }
            return lines;
        }

        private IEnumerable<(string Text, XFont Font)> Runs(string text)
        {
            string run = "";
            XFont runFont = null;
            var elements = StringInfo.GetTextElementEnumerator(text);
            while (elements.MoveNext())
            {
                string element = elements.GetTextElement();
                XFont font = PdfFonts.For(_family, element, _size);
                if (runFont != null && font != runFont)
                {
                    yield return (run, runFont);
                    run = "";
                }
                run += element;
                runFont = font;
            }
            if (run.Length > 0)
            {
                yield return (run, runFont);
            }
        }
    }
}
