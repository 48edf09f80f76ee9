// Stand-in for Aspose.Slides' Presentation: reads the text of each slide of a PowerPoint 97-2003
// (.ppt) file with OpenMcdf and saves it as PDF with PdfSharpCore, one page per slide.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AsposeSpire.PdfWork;
using OpenMcdf;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Aspose.Slides
{
    public class Presentation
    {
        // Record types of the "PowerPoint Document" stream.
        private const int DocumentAtom = 0x03E9;
        private const int SlidePersistAtom = 0x03F3;
        private const int OutlineTextRefAtom = 0x0F9E;
        private const int TextHeaderAtom = 0x0F9F;
        private const int TextCharsAtom = 0x0FA0;
        private const int TextBytesAtom = 0x0FA8;
        private const int SlideListWithText = 0x0FF0;
        private const int PersistDirectoryAtom = 0x1772;
        private const int ShapeContainer = 0xF004;
        private const int ClientTextbox = 0xF00D;
        private const int ClientAnchor = 0xF010;

        private readonly byte[] data;
        // Slide size in points; 4:3 unless the file says otherwise.
        private readonly double width = 720;
        private readonly double height = 540;
        private readonly List<List<TextBox>> slides = new List<List<TextBox>>();

        /// <summary>
        /// Reads the slides in their show order, each as its text boxes in drawing order.
        /// </summary>
        public Presentation(Stream stream)
        {
            byte[] currentUser;
            using (var root = RootStorage.Open(stream, StorageModeFlags.LeaveOpen))
            {
                data = ReadAll(root.OpenStream("PowerPoint Document"));
                currentUser = ReadAll(root.OpenStream("Current User"));
            }

            // The latest UserEditAtom, and the older ones it chains to, give the persist
            // directory: the stream offset of each persist id. Newer entries win.
            var offsets = new Dictionary<int, int>();
            int edit = BitConverter.ToInt32(currentUser, 16);
            int documentRef = BitConverter.ToInt32(data, edit + 24);
            while (true)
            {
                int directory = BitConverter.ToInt32(data, edit + 20);
                int end = directory + 8 + BitConverter.ToInt32(data, directory + 4);
                for (int p = directory + 8; p < end;)
                {
                    uint entry = BitConverter.ToUInt32(data, p);
                    int first = (int)(entry & 0xFFFFF);
                    int count = (int)(entry >> 20);
                    for (int k = 0; k < count; k++)
                    {
                        if (!offsets.ContainsKey(first + k))
                        {
                            offsets[first + k] = BitConverter.ToInt32(data, p + 4 + 4 * k);
                        }
                    }
                    p += 4 + 4 * count;
                }
                int previous = BitConverter.ToInt32(data, edit + 16);
                if (previous == 0)
                {
                    break;
                }
                edit = previous;
            }

            // The document's slide list names the slides in order. PowerPoint keeps placeholder
            // text there, after each slide's SlidePersistAtom; the slide's drawing refers to it
            // by index. LibreOffice keeps all text in the drawings.
            var slideRefs = new List<int>();
            var listTexts = new List<List<string>>();
            foreach (var record in Children(offsets[documentRef]))
            {
                if (record.Type == DocumentAtom)
                {
                    // Master units, 576 to the inch.
                    width = BitConverter.ToInt32(data, record.Body) / 8.0;
                    height = BitConverter.ToInt32(data, record.Body + 4) / 8.0;
                }
                else if (record.Type == SlideListWithText && record.Instance == 0)
                {
                    foreach (var item in Children(record.Start))
                    {
                        if (item.Type == SlidePersistAtom)
                        {
                            slideRefs.Add(BitConverter.ToInt32(data, item.Body));
                            listTexts.Add(new List<string>());
                        }
                        else if (item.Type == TextHeaderAtom)
                        {
                            listTexts[listTexts.Count - 1].Add("");
                        }
                        else if (item.Type == TextCharsAtom || item.Type == TextBytesAtom)
                        {
                            var texts = listTexts[listTexts.Count - 1];
                            texts[texts.Count - 1] = Text(item);
                        }
                    }
                }
            }

            for (int i = 0; i < slideRefs.Count; i++)
            {
                var boxes = new List<TextBox>();
                CollectShapes(offsets[slideRefs[i]], listTexts[i], boxes);
                slides.Add(boxes);
            }
        }

        /// <summary>
        /// Writes one PDF page per slide, of the slide's size, with each text box's text wrapped
        /// inside the box's place on the slide (or stacked from the top when it has none), and
        /// reports the percentage of slides done to the options' ProgressCallback after each.
        /// </summary>
        public void Save(string fname, Export.SaveFormat format, Export.PdfOptions options)
        {
            var text = new PdfTextStyle(null, 18);
            using (var pdf = new PdfDocument())
            {
                for (int i = 0; i < slides.Count; i++)
                {
                    PdfPage page = pdf.AddPage();
                    page.Width = XUnit.FromPoint(width);
                    page.Height = XUnit.FromPoint(height);
                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                    {
                        double next = 36;
                        foreach (TextBox box in slides[i])
                        {
                            XRect area = box.Area ?? new XRect(36, next, width - 72, height - next);
                            double y = area.Y;
                            foreach (string line in text.Wrap(gfx, box.Text, area.Width))
                            {
                                text.Draw(gfx, line, area.X, y);
                                y += text.LineHeight;
                            }
                            next = Math.Max(next, y);
                        }
                    }
                    options.ProgressCallback?.Reporting(100.0 * (i + 1) / slides.Count);
                }
                pdf.Save(fname);
            }
        }

        // Walks a slide's records for shapes with text, in drawing order.
        private void CollectShapes(int container, List<string> listTexts, List<TextBox> boxes)
        {
            foreach (var record in Children(container))
            {
                if (record.Type == ShapeContainer)
                {
                    var box = new TextBox();
                    var parts = new List<string>();
                    foreach (var item in Children(record.Start))
                    {
                        if (item.Type == ClientAnchor && item.Length == 8)
                        {
                            // top, left, right, bottom as 16-bit master units.
                            short top = BitConverter.ToInt16(data, item.Body);
                            short left = BitConverter.ToInt16(data, item.Body + 2);
                            short right = BitConverter.ToInt16(data, item.Body + 4);
                            short bottom = BitConverter.ToInt16(data, item.Body + 6);
                            box.Area = new XRect(left / 8.0, top / 8.0, (right - left) / 8.0, (bottom - top) / 8.0);
                        }
                        else if (item.Type == ClientTextbox)
                        {
                            foreach (var atom in Children(item.Start))
                            {
                                if (atom.Type == TextCharsAtom || atom.Type == TextBytesAtom)
                                {
                                    parts.Add(Text(atom));
                                }
                                else if (atom.Type == OutlineTextRefAtom)
                                {
                                    int index = BitConverter.ToInt32(data, atom.Body);
                                    if (index < listTexts.Count)
                                    {
                                        parts.Add(listTexts[index]);
                                    }
                                }
                            }
                        }
                    }
                    box.Text = string.Join("\r", parts);
                    if (box.Text.Trim().Length > 0)
                    {
                        boxes.Add(box);
                    }
                }
                else if (record.IsContainer)
                {
                    CollectShapes(record.Start, listTexts, boxes);
                }
            }
        }

        // TextCharsAtom holds UTF-16LE; TextBytesAtom holds each character's low byte.
        private string Text(Record atom)
        {
            return atom.Type == TextCharsAtom
                ? Encoding.Unicode.GetString(data, atom.Body, atom.Length)
                : new string(data.Skip(atom.Body).Take(atom.Length).Select(b => (char)b).ToArray());
        }

        // The records directly inside the container record that starts at offset.
        private IEnumerable<Record> Children(int offset)
        {
            int end = offset + 8 + BitConverter.ToInt32(data, offset + 4);
            for (int p = offset + 8; p + 8 <= end;)
            {
                var record = new Record
                {
                    Start = p,
                    IsContainer = (data[p] & 0x0F) == 0x0F,
                    Instance = BitConverter.ToUInt16(data, p) >> 4,
                    Type = BitConverter.ToUInt16(data, p + 2),
                    Length = BitConverter.ToInt32(data, p + 4),
                };
                yield return record;
                p += 8 + record.Length;
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (stream)
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        private class Record
        {
            public int Start;
            public bool IsContainer;
            public int Instance;
            public int Type;
            public int Length;

            public int Body
            {
                get { return Start + 8; }
            }
        }

        private class TextBox
        {
            public string Text;
            public XRect? Area;
        }
    }
}
