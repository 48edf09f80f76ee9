// Stand-in for Aspose.Cells' Workbook: reads an .xlsx's cell values with DocumentFormat.OpenXml
// and saves them as PDF with PdfSharpCore, each worksheet as a grid of its rows on new pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AsposeSpire.PdfWork;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Aspose.Cells
{
    public class Workbook
    {
        private const double Margin = 36;
        private const double Padding = 3;

        /// <summary>
        /// Reads every sheet's values as text into memory, in sheet order.
        /// </summary>
        public Workbook(Stream stream)
        {
            Worksheets = new WorksheetCollection();
            using (var document = SpreadsheetDocument.Open(stream, false))
            {
                WorkbookPart book = document.WorkbookPart;
                List<string> shared = book.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
                foreach (Sheet sheet in book.Workbook.Sheets.Elements<Sheet>())
                {
                    var rows = new List<List<string>>();
                    // A chart sheet has no cells, so it stays empty.
                    if (book.GetPartById(sheet.Id) is WorksheetPart part)
                    {
                        foreach (Row row in part.Worksheet.Descendants<Row>())
                        {
                            var values = new List<string>();
                            foreach (Cell cell in row.Elements<Cell>())
                            {
                                // Cells left out before this one are empty.
                                int column = cell.CellReference == null ? values.Count : ColumnIndex(cell.CellReference.Value);
                                while (values.Count < column)
                                {
                                    values.Add("");
                                }
                                values.Add(CellText(cell, shared));
                            }
                            rows.Add(values);
                        }
                    }
                    Worksheets.Sheets.Add((sheet.Name, rows));
                }
            }
        }

        public WorksheetCollection Worksheets { get; }

        /// <summary>
        /// Writes the sheets to fileName as PDF on A4 pages: each sheet starts a page under its
        /// name, and its rows follow as a table whose columns are as wide as their longest value,
        /// narrowed together to fit the page, with long values wrapped.
        /// </summary>
        public void Save(string fileName, PdfSaveOptions saveOptions)
        {
            var title = new PdfTextStyle(null, 14);
            var text = new PdfTextStyle(null, 10);
            using (var pdf = new PdfDocument())
            {
                foreach (var (name, rows) in Worksheets.Sheets)
                {
                    PdfPage page = pdf.AddPage();
                    XGraphics gfx = XGraphics.FromPdfPage(page);
                    title.Draw(gfx, name, Margin, Margin);
                    double y = Margin + title.LineHeight + Padding;

                    var widths = new double[rows.Count == 0 ? 0 : rows.Max(r => r.Count)];
                    foreach (var row in rows)
                    {
                        for (int c = 0; c < row.Count; c++)
                        {
                            widths[c] = Math.Max(widths[c], text.Measure(gfx, row[c]) + 2 * Padding);
                        }
                    }
                    double scale = Math.Min(1, (page.Width.Point - 2 * Margin) / widths.Sum());

                    foreach (var row in rows)
                    {
                        var cells = row.Select((value, c) => text.Wrap(gfx, value, widths[c] * scale - 2 * Padding)).ToList();
                        double height = cells.Select(lines => lines.Count).DefaultIfEmpty(1).Max() * text.LineHeight + 2 * Padding;
                        if (y + height > page.Height.Point - Margin)
                        {
                            gfx.Dispose();
                            page = pdf.AddPage();
                            gfx = XGraphics.FromPdfPage(page);
                            y = Margin;
                        }
                        double x = Margin;
                        for (int c = 0; c < widths.Length; c++)
                        {
                            gfx.DrawRectangle(XPens.LightGray, x, y, widths[c] * scale, height);
                            for (int l = 0; c < cells.Count && l < cells[c].Count; l++)
                            {
                                text.Draw(gfx, cells[c][l], x + Padding, y + Padding + l * text.LineHeight);
                            }
                            x += widths[c] * scale;
                        }
                        y += height;
                    }
                    gfx.Dispose();
                }
                pdf.Save(fileName);
            }
        }

        // "AB12" is column 27, counted here from 0 as 27 - 1 = 26.
        private static int ColumnIndex(string reference)
        {
            int column = 0;
            foreach (char c in reference.TakeWhile(char.IsLetter))
            {
                column = column * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
            }
            return column - 1;
        }

        private static string CellText(Cell cell, List<string> shared)
        {
            string value = cell.CellValue?.Text ?? "";
            if (cell.DataType == null)
            {
                return value;
            }
            if (cell.DataType.Value == CellValues.SharedString)
            {
                return shared[int.Parse(value)];
            }
            if (cell.DataType.Value == CellValues.InlineString)
            {
                return cell.InlineString?.InnerText ?? "";
            }
            if (cell.DataType.Value == CellValues.Boolean)
            {
                return value == "1" ? "TRUE" : "FALSE";
            }
            return value;
        }
    }
}
