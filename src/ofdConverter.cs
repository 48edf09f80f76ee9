/*
 * Converts documents between OFD, PDF, Word, plain text, spreadsheets, presentations and images
 * with the Aspose and Spire.Pdf libraries, through static methods that keep no state of their own.
 * Conversions into or out of OFD mostly chain two steps through an intermediate PDF in the temp
 * folder. The first step writes that PDF, the second reads it, and it is deleted afterwards, in
 * most chains by a finally block. When isVip is false, ConvertOfdToPdf and the progress overload
 * of ConvertPdfToOfd keep only the first three pages, redrawing each one as a template on a new
 * page. Progress goes to an optional IProgress<int> from one of three sources: library callbacks,
 * per-page arithmetic, or SimulateProgress running on a background task until the work cancels it.
 * Most methods log exceptions through App.LogException and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Aspose.Cells;
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using Aspose.Slides;
using Aspose.Slides.Export;
using System.IO;
using System.Threading.Tasks;
using Document = Aspose.Pdf.Document;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using Spire.Pdf;
using Spire.Pdf.Graphics;
using Aspose.Words;
using System.Drawing.Text;
using System.Windows;
using Aspose.Imaging;
using System.Threading;
using Newtonsoft.Json.Linq;
using Color = Aspose.Imaging.Color;
using Point = System.Drawing.Point;
using Rectangle = Aspose.Imaging.Rectangle;
using Spire.Pdf.Conversion;

namespace OFD_Prisabex
{
    /// <summary>
    /// Holds only static methods and no fields. The only thing its calls hand to one another is
    /// files on disk, passed by path.
    /// </summary>
    public class ofdConverter
    {
        /// <summary>
        /// Waits about millisecondsDelay by sleeping in 50 ms steps on a pool task, checking the
        /// token before each step, so a cancel is noticed within about 50 ms. The wait is rounded
        /// up to whole steps: for 120 ms the loop sleeps at elapsed 0, 50 and 100, which is 150 ms
        /// in all. For zero or a negative delay it returns at once.
        /// </summary>
        public static Task Delay(int millisecondsDelay, CancellationToken token)
        {
            return Task.Factory.StartNew(() =>
            {
                int interval = 50;
                int elapsed = 0;
                while (elapsed < millisecondsDelay)
                {
                    // Throwing with the same token that was given to StartNew makes the returned
                    // task end as Canceled rather than Faulted. If the token is already cancelled
                    // before the task starts, the body never runs.
                    if (token.IsCancellationRequested)
                    {
                        // 提前退出
                        token.ThrowIfCancellationRequested();
                    }
                    Thread.Sleep(interval); // 每隔50ms检查一次
                    elapsed += interval;
                }
            }, token);
        }
        /// <summary>
        /// Reports each integer from start to end inclusive, one every 100 ms, on the calling
        /// thread. The converters run it on a pool task so the numbers advance while a library call
        /// blocks. From 0 to 50 that is 51 reports over about 5.1 s. If end is below start, nothing
        /// is reported.
        /// </summary>
        public static void SimulateProgress(int start, int end, IProgress<int> progress, CancellationToken token)
        {
            for (int i = start; i <= end; i++)
            {
                // A cancel ends the loop quietly without throwing. Because the check comes before
                // the sleep, a cancel that arrives during a sleep still lets one more value be
                // reported.
                if (token.IsCancellationRequested)
                {
                    // 提前退出
                    return;
                }
                Thread.Sleep(100); // 模拟延时
                // progress may be null, in which case the delays still run but nothing is
                // reported.
                progress?.Report(i);
            }
        }
        /// <summary>
        /// A new name in the system temp folder for an intermediate PDF, so that no file of the
        /// user's is overwritten and files converted together, even two of the same name, never
        /// share one.
        /// </summary>
        private static string NewTempPdfPath()
        {
            // The "N" format gives 32 hex digits with no hyphens or braces, so the result is a
            // plain file name.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
        }
        /// <summary>
        /// Converts with Spire.Pdf first and, if that throws anything, retries the whole conversion
        /// with Aspose.Pdf, loading the OFD through OfdLoadOptions. Both attempts apply the same
        /// page rule: all pages when isVip is true, otherwise at most the first three. It returns
        /// false, and shows the user an unsupported-format message, only when both attempts throw.
        /// </summary>
        public static bool ConvertOfdToPdf(string ofdFilePath, string pdfFilePath, IProgress<int> progress, bool isVip = true)
        {
            try
            {
                using (var input = new FileStream(ofdFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Simulated progress from 0 to 50 runs alongside the conversion and is stopped
                    // by the Cancel at the end. If the Spire attempt throws, that Cancel is
                    // skipped and the simulation keeps counting up to 50 while the fallback runs.
                    var linkedTokenSource = new CancellationTokenSource();
                    CancellationToken token = linkedTokenSource.Token;
                    Task.Factory.StartNew(() => SimulateProgress(0, 50, progress, token));
                    var converter = new Spire.Pdf.Conversion.OfdConverter(ofdFilePath);
                    if (isVip)
                    {
                        converter.ToPdf(pdfFilePath);
                    }
                    else
                    {
                        // The full conversion goes to a temp PDF of its own. It is deleted once
                        // the first pages have been copied into pdfFilePath.
                        string temp2 = NewTempPdfPath();

                        converter.ToPdf(temp2);
                        using (var sourceDoc = new Spire.Pdf.PdfDocument())
                        {
                            sourceDoc.LoadFromFile(temp2);
                            using (var tempDoc = new Spire.Pdf.PdfDocument())
                            {
                                // Caps the copy at three pages. A 10-page document gives count 3,
                                // a 2-page one gives 2, and an empty one gives 0, in which case a
                                // document with no pages added is saved.
                                int count = Math.Min(3, sourceDoc.Pages.Count);
                                for (int i = 0; i < count; i++)
                                {
                                    var srcPage = sourceDoc.Pages[i];
                                    var pageSize = srcPage.Size;
                                    // CreateTemplate captures the page's drawn content. Drawing it
                                    // at (0, 0) on a new page of the same size with zero margins
                                    // puts it where it was, so the copy looks like the source
                                    // page.
                                    var template = srcPage.CreateTemplate();

                                    var newPage = tempDoc.Pages.Add(pageSize, new Spire.Pdf.Graphics.PdfMargins(0));
                                    newPage.Canvas.DrawTemplate(template, new System.Drawing.PointF(0, 0));
                                }
                                // pdfFilePath is written only from the trimmed document, so a
                                // non-VIP caller never receives the full conversion.
                                tempDoc.SaveToFile(pdfFilePath);
                            }
                            File.Delete(temp2);
                        }
                    }

                    // Stops the simulated progress once the output has been written. Nothing here
                    // reports 100, so a following step or the caller carries progress on from 50.
                    linkedTokenSource.Cancel();
                }
                return true;
            }
            catch (Exception ex)
            {
                // The first failure is logged before the retry, so the log can show an exception
                // even when the method goes on to return true.
                App.LogException(ex);
                try
                {
                    // Aspose.Pdf reads the OFD file directly here; no object from the Spire
                    // attempt is reused.
                    Document pdfDocument = new Document(ofdFilePath, new OfdLoadOptions());
                    if (isVip)
                    {
                        pdfDocument.Save(pdfFilePath);
                    }
                    else
                    {
                        // Saved to a fresh temp name, not to the temp2 of the first attempt, and
                        // then trimmed with Spire exactly as above. The page rule therefore does
                        // not depend on which library succeeded.
                        string temp2 = NewTempPdfPath();
                        pdfDocument.Save(temp2);
                        using (var sourceDoc = new Spire.Pdf.PdfDocument())
                        {
                            sourceDoc.LoadFromFile(temp2);
                            using (var tempDoc = new Spire.Pdf.PdfDocument())
                            {
                                int count = Math.Min(3, sourceDoc.Pages.Count);
                                for (int i = 0; i < count; i++)
                                {
                                    var srcPage = sourceDoc.Pages[i];
                                    var pageSize = srcPage.Size;
                                    var template = srcPage.CreateTemplate();

                                    var newPage = tempDoc.Pages.Add(pageSize, new Spire.Pdf.Graphics.PdfMargins(0));
                                    newPage.Canvas.DrawTemplate(template, new System.Drawing.PointF(0, 0));
                                }
                                tempDoc.SaveToFile(pdfFilePath);
                            }
                            File.Delete(temp2);
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    App.LogException(e);
                    // Shown only here, after both libraries have failed; the first failure alone
                    // shows nothing to the user.
                    App.hint("当前ofd文件格式不支持，请联系客服");
                    return false;
                }
            }
        }
        /// <summary>
        /// Converts every page with Spire.Pdf alone, with no Aspose fallback and no isVip page
        /// rule, so any exception is logged and gives false. Progress is the same simulated 0 to 50
        /// as in ConvertOfdToPdf.
        /// </summary>
        public static bool ConvertOfdToPdfThreePage(string ofdFilePath, string pdfFilePath, IProgress<int> progress, bool convert = true)
        {
            try
            {
                using (var input = new FileStream(ofdFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var linkedTokenSource = new CancellationTokenSource();
                    CancellationToken token = linkedTokenSource.Token;
                    Task.Factory.StartNew(() => SimulateProgress(0, 50, progress, token));
                    var converter = new Spire.Pdf.Conversion.OfdConverter(ofdFilePath);
                    converter.ToPdf(pdfFilePath);
                    linkedTokenSource.Cancel();
                }
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Saves the PDF as DOCX with Aspose.Pdf in Flow mode. It recognises bullets, adds a line
        /// break at each line end and keeps adjacent images that share a background separate.
        /// Progress comes from the library's own events rather than from a simulation.
        /// </summary>
        public static bool ConvertPdfToWord(string pdfFilePath, string docFilePath, IProgress<int> progress)
        {
            try
            {
                using (var input = new FileStream(pdfFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The document is built from the open stream and saved inside the same using
                    // block, so the stream is still open while the DOCX is written.
                    Document pdfDocument = new Document(input);
                    var docSaveOptions = new DocSaveOptions
                    {
                        Format = DocSaveOptions.DocFormat.DocX,
                        RecognizeBullets = true,
                        TryMergeAdjacentSameBackgroundImages = false,
                        AddReturnToLineEnd = true,
                        Mode = DocSaveOptions.RecognitionMode.Flow,
                    };
                    docSaveOptions.CustomProgressHandler = eventInfo =>
                    {
                        // Only TotalProgress events are passed on, and their value is reported as
                        // is, not mapped into a sub-range. In ConvertOfdToWord these reports come
                        // after the OFD step's simulated 0 to 50.
                        if (eventInfo.EventType == ProgressEventType.TotalProgress)
                        {
                            progress?.Report((int)eventInfo.Value);
                        }
                    };
                    pdfDocument.Save(docFilePath, docSaveOptions);
                }
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Extracts the text of each page with Spire.Pdf and writes it to txtFilePath, replacing
        /// any file already there. Each page becomes a header line, its text and a blank line. A
        /// two-page PDF gives "--- Page 1 ---", text, blank, "--- Page 2 ---", text, blank. A PDF
        /// with no pages gives an empty file.
        /// </summary>
        public static bool ConvertPdfToTxt(string pdfFilePath, string txtFilePath, IProgress<int> progress)
        {
            try
            {
                using (var input = new FileStream(pdfFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var linkedTokenSource = new CancellationTokenSource();
                    CancellationToken token = linkedTokenSource.Token;
                    // Simulated from 50 to 90, the range that follows the OFD step's 0 to 50 in
                    // ConvertOFDToTXT; 100 is not reported here.
                    Task.Factory.StartNew(() => SimulateProgress(50, 90, progress, token));
                    PdfDocument doc = new PdfDocument();
                    doc.LoadFromFile(pdfFilePath);
                    using (StreamWriter writer = new StreamWriter(txtFilePath, false))
                    {
                        for (int i = 0; i < doc.Pages.Count; i++)
                        {
                            // Spire pages are indexed from 0, while the header counts from 1.
                            string text = doc.Pages[i].ExtractText();
                            writer.WriteLine($"--- Page {i + 1} ---");
                            writer.WriteLine(text);
                            writer.WriteLine();
                        }
                    }
                    // Closed so that the intermediate PDF is no longer held and can be deleted.
                    doc.Close();
                    linkedTokenSource.Cancel();
                }

                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// The intermediate PDF is a new file in the system temp folder. It is removed in finally
        /// whether either step fails or throws.
        /// </summary>
        public static bool ConvertOfdToWord(string ofdFilePath, string docFilePath, IProgress<int> progress, bool isVip)
        {
            // Progress for the chain is the OFD step's simulated 0 to 50, followed by the Word
            // step's own TotalProgress values. A false from either step returns false at once, and
            // the temp PDF is still removed by finally.
            string tempPdfPath = NewTempPdfPath();
            try
            {
                if (!ConvertOfdToPdf(ofdFilePath, tempPdfPath, progress, isVip))
                {
                    return false;
                }
                if (!ConvertPdfToWord(tempPdfPath, docFilePath, progress))
                {
                    return false;
                }
                return true;
            }
            finally
            {
                // The Exists check covers a first step that failed before the file was created. A
                // failed delete is logged and swallowed, so it cannot change the returned result.
                if (File.Exists(tempPdfPath))
                {
                    try
                    {
                        File.Delete(tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        App.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Chains ConvertOfdToPdf and ConvertPdfToTxt, so with isVip false the text file holds at
        /// most the first three pages. Progress runs 0 to 50, then 50 to 90, and neither step
        /// reports 100.
        /// </summary>
        public static bool ConvertOFDToTXT(string ofdFilePath, string txtFilePath, IProgress<int> progress, bool isVip)
        {
            // The intermediate PDF goes to a new file in the system temp folder.
            string tempPdfPath = NewTempPdfPath();
            try
            {
                if (!ConvertOfdToPdf(ofdFilePath, tempPdfPath, progress, isVip))
                {
                    return false;
                }
                if (!ConvertPdfToTxt(tempPdfPath, txtFilePath, progress))
                {
                    return false;
                }
                return true;
            }
            finally
            {
                // Same cleanup as in ConvertOfdToWord: the file is deleted only if present, and a
                // delete error is logged without changing the result.
                if (File.Exists(tempPdfPath))
                {
                    try
                    {
                        File.Delete(tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        App.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Converts every page of the PDF to OFD with Spire.Pdf, without reporting progress.
        /// </summary>
        public static bool ConvertPdfToOfd(string pdfFilePath, string ofdFilePath, bool isVip = true)
        {
            try
            {
                // The work runs on a pool task, but Wait blocks the caller until it ends, so the
                // call is still synchronous. An exception inside the task reaches the catch below
                // wrapped in an AggregateException, and that wrapper is what gets logged.
                Task.Factory.StartNew(() =>
                {
                    using (var input = new FileStream(pdfFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        PdfDocument doc = new PdfDocument();
                        doc.LoadFromFile(pdfFilePath);
                        doc.SaveToFile(ofdFilePath, Spire.Pdf.FileFormat.OFD);
                        doc.Close();
                    }
                }).Wait();
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Same conversion as the overload above, plus simulated progress from 50 to 90 and the
        /// isVip page rule. Here too the caller waits on a pool task, so exceptions arrive as an
        /// AggregateException.
        /// </summary>
        public static bool ConvertPdfToOfd(string pdfFilePath, string ofdFilePath, IProgress<int> progress, bool isVip = true)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    using (var input = new FileStream(pdfFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var linkedTokenSource = new CancellationTokenSource();
                        CancellationToken token = linkedTokenSource.Token;
                        // This simulation is started from inside the outer task and is cancelled
                        // right after the OFD is saved, in either branch. If an exception comes
                        // first, it runs on to 90.
                        Task.Factory.StartNew(() => SimulateProgress(50, 90, progress, token));
                        // For non-VIP users, the first three pages are copied into a temp PDF of
                        // their own. That file is reloaded into the same document object, saved as
                        // OFD, closed and then deleted.
                        if (!isVip)
                        {
                            using (var sourceDoc = new Spire.Pdf.PdfDocument())
                            {
                                sourceDoc.LoadFromFile(pdfFilePath);
                                var temp = NewTempPdfPath();
                                using (var tempDoc = new Spire.Pdf.PdfDocument())
                                {
                                    // Copies at most three pages: a 5-page PDF gives three pages
                                    // in the OFD, and a 1-page PDF gives one.
                                    int count = Math.Min(3, sourceDoc.Pages.Count);
                                    for (int i = 0; i < count; i++)
                                    {
                                        var srcPage = sourceDoc.Pages[i];
                                        var pageSize = srcPage.Size;
                                        var template = srcPage.CreateTemplate();

                                        var newPage = tempDoc.Pages.Add(pageSize, new Spire.Pdf.Graphics.PdfMargins(0));
                                        newPage.Canvas.DrawTemplate(template, new System.Drawing.PointF(0, 0));
                                    }
                                    // The trimmed pages are saved to their own temp file rather
                                    // than over pdfFilePath, so the caller's source PDF is left
                                    // unchanged.
                                    tempDoc.SaveToFile(temp);
                                }
                                sourceDoc.LoadFromFile(temp);
                                sourceDoc.SaveToFile(ofdFilePath, Spire.Pdf.FileFormat.OFD);
                                linkedTokenSource.Cancel();
                                sourceDoc.Close();
                                File.Delete(temp);
                            }
                        }
                        else
                        {
                            PdfDocument doc = new PdfDocument();
                            doc.LoadFromFile(pdfFilePath);
                            doc.SaveToFile(ofdFilePath, Spire.Pdf.FileFormat.OFD);
                            linkedTokenSource.Cancel();
                            doc.Close();
                        }
                    }
                }).Wait();
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Lays the text out with Aspose.Pdf as one 12 pt Arial fragment per line, with a 4 pt
        /// bottom margin, starting a new page every 40 lines. The file is read as UTF-8. For
        /// example, 85 lines fill pages of 40, 40 and 5 lines, and an empty file still yields one
        /// page holding one empty line.
        /// </summary>
        public static bool ConvertTxtToPdf(string txtFilePath, string pdfFilePath, IProgress<int> progress)
        {
            // The 50 to 90 simulation starts before the try, and its Cancel runs only after a
            // successful save, so on failure it keeps counting to 90.
            var linkedTokenSource = new CancellationTokenSource();
            CancellationToken token = linkedTokenSource.Token;
            Task.Factory.StartNew(() => SimulateProgress(50, 90, progress, token));
            try
            {
                string textContent;
                using (var stream = new FileStream(txtFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    textContent = reader.ReadToEnd();
                }
                // The separators are tried in order, so a "\r\n" pair splits once instead of
                // leaving a stray "\r". A lone "\r" is not a break. A trailing newline gives a
                // final empty line, which still takes a slot on the page.
                string[] lines = textContent.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                Document pdfDoc = new Document();
                var page = pdfDoc.Pages.Add();
                int linesPerPage = 40;
                int lineCount = 0;
                foreach (string line in lines)
                {
                    // The check runs before each line is added, so the 41st line opens page 2 and
                    // lineCount restarts at 0. Page 1 is added before the loop, so every line has
                    // a page to go on.
                    if (lineCount >= linesPerPage)
                    {
                        page = pdfDoc.Pages.Add();
                        lineCount = 0;
                    }
                    var textFragment = new Aspose.Pdf.Text.TextFragment(line)
                    {
                        TextState =
                        {
                            Font = Aspose.Pdf.Text.FontRepository.FindFont("Arial"),
                            FontSize = 12
                        },
                        Margin = { Bottom = 4 }
                    };
                    page.Paragraphs.Add(textFragment);
                    lineCount++;
                }

                pdfDoc.Save(pdfFilePath);
                linkedTokenSource.Cancel();
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Chains ConvertTxtToPdf and the progress overload of ConvertPdfToOfd, so isVip decides
        /// whether the OFD keeps every page or only the first three. Both steps simulate 50 to 90,
        /// so progress covers that range twice.
        /// </summary>
        public static bool ConvertTxtToOfd(string txtFilePath, string ofdFilePath, IProgress<int> progress, bool isVip = true)
        {
            string tempPdfPath = NewTempPdfPath();
            try
            {
                if (!ConvertTxtToPdf(txtFilePath, tempPdfPath, progress))
                {
                    return false;
                }
                if (!ConvertPdfToOfd(tempPdfPath, ofdFilePath, progress, isVip))
                {
                    return false;
                }
                return true;
            }
            finally
            {
                if (File.Exists(tempPdfPath))
                {
                    try
                    {
                        File.Delete(tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        App.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the Word document from a stream with Aspose.Words and saves it to pdfFilePath.
        /// Save with a path picks the output format from the file extension, so the target needs to
        /// end in .pdf. Progress is simulated from 50 to 90.
        /// </summary>
        public static bool ConvertDocxToPdf(string docxFilePath, string pdfFilePath, IProgress<int> progress)
        {
            var linkedTokenSource = new CancellationTokenSource();
            CancellationToken token = linkedTokenSource.Token;
            Task.Factory.StartNew(() => SimulateProgress(50, 90, progress, token));
            try
            {
                using (var input = new FileStream(docxFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Aspose.Words.Document wordDoc = new Aspose.Words.Document(input);
                    wordDoc.Save(pdfFilePath);
                    linkedTokenSource.Cancel();
                }
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Goes through a new PDF in the system temp folder, then applies the same page rule as
        /// ConvertPdfToOfd.
        /// </summary>
        public static bool ConvertDocxToOfd(string docxFilePath, string ofdFilePath, IProgress<int> progress, bool isVip = true)
        {
            try
            {
                using (var input = new FileStream(docxFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var pdfFilePath = NewTempPdfPath();
                    // && runs the OFD step only after a successful PDF step. The delete below runs
                    // either way, and File.Delete does not throw for a file that was never
                    // created.
                    bool success = ConvertDocxToPdf(docxFilePath, pdfFilePath, progress) && ConvertPdfToOfd(pdfFilePath, ofdFilePath, progress, isVip);
                    // If the delete itself throws, the catch below returns false even when both
                    // steps succeeded.
                    File.Delete(pdfFilePath);
                    return success;
                }
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Saves the workbook as PDF with Aspose.Cells and default PdfSaveOptions. Unlike the Word
        /// and text steps, its simulated progress runs 0 to 50, so in ConvertExcelToOfd the OFD
        /// step's 50 to 90 continues from where it ends.
        /// </summary>
        public static bool ConvertExcelToPdf(string excelFilePath, string pdfFilePath, IProgress<int> progress)
        {
            try
            {
                var linkedTokenSource = new CancellationTokenSource();
                CancellationToken token = linkedTokenSource.Token;
                Task.Factory.StartNew(() => SimulateProgress(0, 50, progress, token));
                using (var input = new FileStream(excelFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Aspose.Cells.Workbook excelWorkbook = new Aspose.Cells.Workbook(input);
                    Aspose.Cells.PdfSaveOptions options = new Aspose.Cells.PdfSaveOptions();
                    excelWorkbook.Save(pdfFilePath, options);
                }
                linkedTokenSource.Cancel();
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Chains ConvertExcelToPdf and ConvertPdfToOfd through a unique temp PDF. Progress runs 0
        /// to 50, then 50 to 90, and isVip applies only in the OFD step.
        /// </summary>
        public static bool ConvertExcelToOfd(string excelFilePath, string ofdFilePath, IProgress<int> progress, bool isVip = true)
        {
            string tempPdfPath = NewTempPdfPath();
            try
            {
                if (!ConvertExcelToPdf(excelFilePath, tempPdfPath, progress))
                {
                    return false;
                }
                if (!ConvertPdfToOfd(tempPdfPath, ofdFilePath, progress, isVip))
                {
                    return false;
                }
                return true;
            }
            finally
            {
                if (File.Exists(tempPdfPath))
                {
                    try
                    {
                        File.Delete(tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        App.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the presentation as PDF with Aspose.Slides. Progress comes from the export's
        /// callback, a ProgressReporter built from progress with 0 and 0.5, and no simulation runs.
        /// </summary>
        public static bool ConvertPptToPdf(string pptFilePath, string pdfFilePath, IProgress<int> progress)
        {
            try
            {
                using (var input = new FileStream(pptFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Presentation presentation = new Presentation(input);
                    PdfOptions options = new PdfOptions
                    {
                        ProgressCallback = new ProgressReporter(progress, 0, 0.5)
                    };
                    presentation.Save(pdfFilePath, Aspose.Slides.Export.SaveFormat.Pdf, options);
                }
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Chains ConvertPptToPdf and ConvertPdfToOfd. The temp PDF is deleted in finally, and a
        /// failed delete is only logged.
        /// </summary>
        public static bool ConvertPptToOfd(string pptFilePath, string ofdFilePath, IProgress<int> progress, bool isVip = true)
        {
            string tempPdfPath = NewTempPdfPath();
            try
            {
                if (!ConvertPptToPdf(pptFilePath, tempPdfPath, progress))
                {
                    return false;
                }
                if (!ConvertPdfToOfd(tempPdfPath, ofdFilePath, progress, isVip))
                {
                    return false;
                }
                return true;
            }
            finally
            {
                if (File.Exists(tempPdfPath))
                {
                    try
                    {
                        File.Delete(tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        App.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Renders every page with Aspose.Pdf at 150 DPI into outputFolder as &lt;pdf
        /// name&gt;_&lt;page&gt;.&lt;format&gt;, either PNG or JPEG at quality 100; the folder is
        /// not created here. Progress is scaled into 0 to 30: with 10 pages, page 5 reports 5 / 10
        /// × 100 × 0.3 = 15 and page 10 reports 30. A PDF with no pages writes nothing and returns
        /// true.
        /// </summary>
        public static bool ConvertPdfToImage(string pdfFilePath, string outputFolder, string imageFormat, IProgress<int> progress)
        {
            try
            {
                using (var input = new FileStream(pdfFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Document pdfDocument = new Document(input);
                    int totalPages = pdfDocument.Pages.Count;
                    Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(150);
                    string baseName = Path.GetFileNameWithoutExtension(pdfFilePath);
                    // Aspose.Pdf page indexes start at 1, so the loop runs from 1 to totalPages
                    // inclusive.
                    for (int i = 1; i <= totalPages; i++)
                    {
                        // Lower-cased so that "PNG" and "Png" both match. The lower-case form also
                        // becomes the file extension: "JPEG" gives .jpeg and "jpg" gives .jpg.
                        string format = imageFormat.ToLower();
                        using (var output = new FileStream(Path.Combine(outputFolder, $"{baseName}_{i}.{format}"), FileMode.Create))
                        {
                            switch (format)
                            {
                                case "png":
                                    PngDevice pngDevice = new PngDevice(resolution);
                                    pngDevice.Process(pdfDocument.Pages[i], output);
                                    break;
                                case "jpg":
                                case "jpeg":
                                    JpegDevice jpgDevice = new JpegDevice(resolution, 100);
                                    jpgDevice.Process(pdfDocument.Pages[i], output);
                                    break;
                                default:
                                    // Any other format throws on the first page, and the catch
                                    // below logs it and returns false.
                                    throw new ArgumentException("Unsupported image format: " + imageFormat);
                            }
                        }
                        int overallPercentage = (int)(((double)i / totalPages) * 100 * 0.3);
                        progress?.Report(overallPercentage);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Renders every page at 150 DPI and joins groups of pages into merged images named &lt;pdf
        /// name&gt;_&lt;n&gt;.&lt;format&gt;. isVerticalImageMode stacks them top to bottom;
        /// otherwise they run left to right.
        /// </summary>
        public static bool ConvertPdfToLongImage(string pdfFilePath, string outputFolder, string imageFormat, bool isVerticalImageMode, int page, IProgress<int> progress)
        {
            try
            {
                using (var input = new FileStream(pdfFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Document doc = new Document(input);
                    int totalPages = doc.Pages.Count;
                    Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(150);
                    string format = imageFormat.ToLower();
                    // Unlike ConvertPdfToImage, this method creates the output folder when it is
                    // missing, since the per-page images are written into it before merging.
                    if (!Directory.Exists(outputFolder))
                    {
                        Directory.CreateDirectory(outputFolder);
                    }
                    // filecount numbers the merged images from 1, and tempImagePaths holds the
                    // pages rendered since the last merge.
                    int filecount = 1;
                    List<string> tempImagePaths = new List<string>();
                    string baseName = Path.GetFileNameWithoutExtension(pdfFilePath);
                    for (int i = 1; i <= totalPages; i++)
                    {
                        // Each page is first rendered to page_<i>.<format> in the output folder
                        // itself. A file of that name already there is overwritten and later
                        // deleted with its group.
                        string pageImagePath = $"page_{i}.{format}";
                        string fullImagePath = Path.Combine(outputFolder, pageImagePath);
                        tempImagePaths.Add(fullImagePath);
                        using (var output = new FileStream(fullImagePath, FileMode.Create))
                        {
                            switch (format)
                            {
                                case "png":
                                    PngDevice pngDevice = new PngDevice(resolution);
                                    pngDevice.Process(doc.Pages[i], output);
                                    break;
                                case "jpg":
                                case "jpeg":
                                    JpegDevice jpgDevice = new JpegDevice(resolution, 100);
                                    jpgDevice.Process(doc.Pages[i], output);
                                    break;
                                default:
                                    throw new ArgumentException("Unsupported image format: " + imageFormat);
                            }
                        }
                        // For 10 pages, page 1 reports 50 + (int)(1 / 10 * 30) = 53 and page 10
                        // reports 80. 100 is reported only after the loop.
                        int overallPercentage = 50 + (int)(((double)i / totalPages) * 30); // 转换到图片阶段进度范围为50到80
                        progress?.Report(overallPercentage);
                        // A group is merged when it holds as many images as the page parameter, or
                        // when the last page is reached. For example, 7 pages with page = 3 give
                        // <name>_1 from pages 1 to 3, <name>_2 from pages 4 to 6 and <name>_3 from
                        // page 7 alone. With page = 1, every page gets its own file. With zero or
                        // a negative value the count never matches, so all pages go into a single
                        // image.
                        if (tempImagePaths.Count == page || i == totalPages)
                        {
                            string mergedImageName = $"{baseName}_{filecount}.{format}";
                            string mergedImagePath = Path.Combine(outputFolder, mergedImageName);
                            if (isVerticalImageMode)
                            {
                                if (!MergeImagesVertically(tempImagePaths.ToArray(), mergedImagePath))
                                {
                                    // A failed merge stops the whole conversion with false, and
                                    // merged images already written for earlier groups stay in the
                                    // folder.
                                    return false;
                                }
                            }
                            else
                            {
                                if (!MergeImagesHorizontally(tempImagePaths.ToArray(), mergedImagePath))
                                {
                                    return false;
                                }
                            }
                            // The merge methods already try to delete their inputs. The Exists
                            // check lets this second pass skip files that are gone and delete any
                            // that remain.
                            foreach (string tempImagePath in tempImagePaths)
                            {
                                if (File.Exists(tempImagePath))
                                {
                                    File.Delete(tempImagePath);
                                }
                            }
                            // Clearing the list starts the next group empty, and the counter moves
                            // on to the next output name.
                            tempImagePaths.Clear();
                            filecount++;
                        }
                    }
                    // 100 is reported only after every group is merged; an early return leaves
                    // progress at the last page's value.
                    if (progress != null)
                        progress.Report(100);
                }
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Stacks the images top to bottom on a white canvas as wide as the widest image and as
        /// tall as all of them together, each at the left edge. For example, images of 1240 × 1754
        /// and 1000 × 1754 give a 1240 × 3508 canvas, with a 240-pixel white strip beside the
        /// second. The input files are deleted afterwards, and any other failure returns false.
        /// </summary>
        private static bool MergeImagesVertically(string[] imagePaths, string outputPath)
        {
            try
            {
                int totalHeight = 0;
                int maxWidth = 0;
                List<RasterImage> images = new List<RasterImage>();
                foreach (string path in imagePaths)
                {
                    // Each file has to load as a raster image; anything else throws on the cast,
                    // and the method returns false.
                    RasterImage image = (RasterImage)Aspose.Imaging.Image.Load(path);
                    images.Add(image);
                    totalHeight += image.Height;
                    if (image.Width > maxWidth) maxWidth = image.Width;
                }
                // The output format follows the extension of outputPath, lower-cased so that .PNG
                // works. Any extension other than .png, .jpg or .jpeg throws.
                string ext = Path.GetExtension(outputPath).ToLowerInvariant();
                ImageOptionsBase saveOptions;
                switch (ext)
                {
                    case ".png":
                        saveOptions = new Aspose.Imaging.ImageOptions.PngOptions();
                        break;
                    case ".jpg":
                    case ".jpeg":
                        saveOptions = new Aspose.Imaging.ImageOptions.JpegOptions();
                        break;
                    default:
                        throw new ArgumentException("Unsupported image format: " + ext);
                }
                // This source binds the canvas to outputPath, so Save() below takes no path. The
                // false argument marks the file as one to keep.
                saveOptions.Source = new Aspose.Imaging.Sources.FileCreateSource(outputPath, false);
                using (var mergedImage = Aspose.Imaging.Image.Create(saveOptions, maxWidth, totalHeight))
                {
                    var graphics = new Aspose.Imaging.Graphics(mergedImage);
                    // Clearing to white fills any area that no image covers, such as the strip
                    // beside a narrower image.
                    graphics.Clear(Color.White);
                    int currentY = 0;
                    foreach (var img in images)
                    {
                        graphics.DrawImage(img, new Rectangle(0, currentY, img.Width, img.Height));
                        currentY += img.Height;
                        // Each source image is disposed right after it is drawn, one at a time.
                        img.Dispose();
                    }
                    mergedImage.Save();
                }
                // Only IOException is caught per file, so a locked file is logged and the rest are
                // still deleted. Other exceptions here go to the outer catch and give false, even
                // though the merged image is already saved.
                foreach (string path in imagePaths)
                    try
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                    catch (IOException ex)
                    {
                        App.LogException(ex);
                    }
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Mirror of MergeImagesVertically: the images run left to right on a white canvas as wide
        /// as all of them together and as tall as the tallest, each aligned to the top. For
        /// example, 1754 × 1240 and 1754 × 1000 give a 3508 × 1240 canvas, with white below the
        /// second image.
        /// </summary>
        private static bool MergeImagesHorizontally(string[] imagePaths, string outputPath)
        {
            try
            {
                int totalWidth = 0;
                int maxHeight = 0;
                List<RasterImage> images = new List<RasterImage>();
                foreach (string path in imagePaths)
                {
                    // Same rules as the vertical merge: a non-raster file throws, the format
                    // follows outputPath's extension, and the inputs are deleted after saving.
                    RasterImage image = (RasterImage)Aspose.Imaging.Image.Load(path);
                    images.Add(image);
                    totalWidth += image.Width;
                    if (image.Height > maxHeight) maxHeight = image.Height;
                }
                string ext = Path.GetExtension(outputPath).ToLowerInvariant();
                ImageOptionsBase saveOptions;
                switch (ext)
                {
                    case ".png":
                        saveOptions = new Aspose.Imaging.ImageOptions.PngOptions();
                        break;
                    case ".jpg":
                    case ".jpeg":
                        saveOptions = new Aspose.Imaging.ImageOptions.JpegOptions();
                        break;
                    default:
                        throw new ArgumentException("Unsupported image format: " + ext);
                }
                saveOptions.Source = new Aspose.Imaging.Sources.FileCreateSource(outputPath, false);
                using (var mergedImage = Aspose.Imaging.Image.Create(saveOptions, totalWidth, maxHeight))
                {
                    var graphics = new Aspose.Imaging.Graphics(mergedImage);
                    graphics.Clear(Color.White);
                    int currentX = 0;
                    foreach (var img in images)
                    {
                        graphics.DrawImage(img, new Rectangle(currentX, 0, img.Width, img.Height));
                        currentX += img.Width;
                        img.Dispose();
                    }
                    mergedImage.Save();
                }
                // Per-file delete errors of type IOException are logged and skipped, and the
                // result stays true.
                foreach (string path in imagePaths)
                {
                    try
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                    catch (IOException ex)
                    {
                        App.LogException(ex);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Maps a path's extension to a System.Drawing format, lower-casing it first so case does
        /// not matter. .png maps to Png, .jpg and .jpeg map to Jpeg, and any other extension, or
        /// none, throws ArgumentException.
        /// </summary>
        private static System.Drawing.Imaging.ImageFormat GetImageFormat(string filePath)
        {
            string ext = Path.GetExtension(filePath).ToLower();
            switch (ext)
            {
                case ".png":
                    return System.Drawing.Imaging.ImageFormat.Png;
                case ".jpg":
                case ".jpeg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                default:
                    throw new ArgumentException("Unsupported image format: " + ext);
            }
        }

        /// <summary>
        /// Chains ConvertOfdToPdf and ConvertPdfToImage, passing imageFilePath as the output folder
        /// of the image step, which writes one image per page. Progress runs 0 to 50 from the
        /// simulation, then 0 to 30 from the page renders.
        /// </summary>
        public static bool ConvertOfdToImage(string ofdFilePath, string imageFormat, string imageFilePath, IProgress<int> progress, bool isVip = true)
        {
            // The temp PDF is named after the OFD file, so doc.ofd becomes doc.pdf in the temp
            // folder, and finally deletes that file.
            string tempPdfPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(ofdFilePath) + ".pdf");
            try
            {
                if (!ConvertOfdToPdf(ofdFilePath, tempPdfPath, progress, isVip))
                {
                    return false;
                }
                if (!ConvertPdfToImage(tempPdfPath, imageFilePath, imageFormat, progress))
                {
                    return false;
                }
                return true;
            }
            finally
            {
                if (File.Exists(tempPdfPath))
                {
                    try
                    {
                        File.Delete(tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        App.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Same chain as ConvertOfdToImage, but the pages are merged into long images: mode selects
        /// vertical stacking, and page sets how many pages go into each image. Progress runs 0 to
        /// 50, then from just above 50 up to 80, then 100.
        /// </summary>
        public static bool ConvertOfdToLongImage(string ofdFilePath, string imageFormat, string imageFilePath, bool mode, int page, IProgress<int> progress, bool isVip)
        {
            string tempPdfPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(ofdFilePath) + ".pdf");
            try
            {
                if (!ConvertOfdToPdf(ofdFilePath, tempPdfPath, progress, isVip))
                {
                    return false;
                }
                if (!ConvertPdfToLongImage(tempPdfPath, imageFilePath, imageFormat, mode, page, progress))
                {
                    return false;
                }
                return true;
            }
            finally
            {
                if (File.Exists(tempPdfPath))
                {
                    try
                    {
                        File.Delete(tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        App.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Fits the image to A4 at 150 DPI and slices it across as many pages as needed. A portrait
        /// or square image is scaled to the portrait page width and cut into page-high bands. A
        /// landscape image is scaled to the landscape page height and cut into page-wide bands.
        /// Progress runs from 0 to 50 over the bands.
        /// </summary>
        public static bool ConvertImageToPdf(string imageFilePath, string pdfFilePath, IProgress<int> progress)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    using (var image = new Bitmap(imageFilePath))
                    {
                        int originalWidth = image.Width;
                        int originalHeight = image.Height;
                        // A square image counts as vertical.
                        bool isVertical = originalHeight >= originalWidth;

                        // 595 × 842 pt is A4 portrait, and 842 × 595 is its landscape form.
                        int pageWidth = isVertical ? 595 : 842;
                        int pageHeight = isVertical ? 842 : 595;

                        // At 150 DPI the image measures pixels × 72 / 150 points. Dividing the
                        // page side by that gives a scale at which the image width, or height for
                        // landscape, comes to about 1239 pixels, one page side at 150 DPI. For
                        // example, a 2000 × 6000 image gives 595 / 960 ≈ 0.62, so scaledHeight ≈
                        // 3718.
                        float targetScale = isVertical ? pageWidth / (originalWidth * 72f / 150) : pageHeight / (originalHeight * 72f / 150);
                        int scaledWidth = (int)(originalWidth * targetScale);
                        int scaledHeight = (int)(originalHeight * targetScale);
                        // Band length in pixels is 842 × 150 / 72 = 1754 with integer division,
                        // one A4 long side at 150 DPI. The 3718-pixel example needs ceil(3718 /
                        // 1754) = 3 pages, with bands of 1754, 1754 and 210 pixels.
                        int segmentSize = (isVertical ? pageHeight : pageWidth) * 150 / 72;
                        int segmentCount = (int)Math.Ceiling(isVertical ? (double)scaledHeight / segmentSize : (double)scaledWidth / segmentSize);

                        int dpi = 150;
                        // The page bitmap is A4 at 150 DPI after truncation: 1239 × 1754 pixels in
                        // portrait and 1754 × 1239 in landscape.
                        int pdfPageWidth = (int)(pageWidth * dpi / 72f);
                        int pdfPageHeight = (int)(pageHeight * dpi / 72f);

                        var pdfDoc = new Document();
                        var tempStreams = new List<MemoryStream>();

                        for (int i = 0; i < segmentCount; i++)
                        {
                            // Only the values for the slicing direction matter: srcY and srcH for
                            // vertical images, srcX and srcW for landscape ones. The last band is
                            // shorter, and the rest of its page stays white.
                            int srcY = i * segmentSize;
                            int srcH = isVertical ? Math.Min(segmentSize, scaledHeight - srcY) : scaledHeight;
                            int srcX = i * segmentSize;
                            int srcW = isVertical ? scaledWidth : Math.Min(segmentSize, scaledWidth - srcX);

                            using (var pageBmp = new Bitmap(pdfPageWidth, pdfPageHeight))
                            using (var g = System.Drawing.Graphics.FromImage(pageBmp))
                            {
                                g.Clear(System.Drawing.Color.White);
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                                if (isVertical)
                                {
                                    // Dividing by targetScale maps the band back to original
                                    // pixels. In the example, about 2830 original rows go into
                                    // each full band, drawn across the full page width.
                                    g.DrawImage(image, new System.Drawing.Rectangle(0, 0, pdfPageWidth, srcH), new System.Drawing.Rectangle(0, (int)(srcY / targetScale), originalWidth, (int)(srcH / targetScale)), System.Drawing.GraphicsUnit.Pixel);
                                }
                                else
                                {
                                    g.DrawImage(image, new System.Drawing.Rectangle(0, 0, srcW, pdfPageHeight), new System.Drawing.Rectangle((int)(srcX / targetScale), 0, (int)(srcW / targetScale), originalHeight), System.Drawing.GraphicsUnit.Pixel);
                                }

                                // Each PNG stays in a MemoryStream kept in tempStreams. The
                                // streams are disposed only after pdfDoc.Save, so none is closed
                                // before the document has been written.
                                var ms = new MemoryStream();
                                tempStreams.Add(ms);
                                // Tagging the bitmap as 150 DPI matches the scale used above.
                                pageBmp.SetResolution(dpi, dpi);
                                pageBmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                ms.Seek(0, SeekOrigin.Begin);

                                Aspose.Pdf.Page pdfPage = pdfDoc.Pages.Add();
                                // The page is sized in points for the chosen orientation, and the
                                // stamp is stretched over the whole page, so the 150 DPI bitmap
                                // fills it edge to edge.
                                pdfPage.PageInfo.Width = pageWidth;
                                pdfPage.PageInfo.Height = pageHeight;

                                Aspose.Pdf.ImageStamp stamp = new Aspose.Pdf.ImageStamp(ms)
                                {
                                    XIndent = 0,
                                    YIndent = 0,
                                    Width = pageWidth,
                                    Height = pageHeight
                                };
                                pdfPage.AddStamp(stamp);
                            }
                            // For example, with 3 bands this reports 16, 33 and 50.
                            progress?.Report((int)((i + 1) / (double)segmentCount * 50));
                        }

                        pdfDoc.Save(pdfFilePath);
                        progress?.Report(50);

                        foreach (var ms in tempStreams)
                        {
                            ms.Dispose();
                        }
                    }
                }).Wait();
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Makes a one-page PDF whose size is the image's pixel size read at 150 DPI, with no
        /// margins and the image stamped over the whole page. Exceptions are logged and swallowed,
        /// and the method returns nothing either way; progress reports 100 only when the save
        /// succeeds.
        /// </summary>
        public static void ConvertImageToPdf_KeepOriginalSize(string imageFilePath, string pdfFilePath, IProgress<int> progress)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    using (var image = new Bitmap(imageFilePath))
                    {
                        int originalWidth = image.Width;
                        int originalHeight = image.Height;

                        // 将像素尺寸转换为英寸(假设图片是按150dpi生成的)
                        // 1英寸 = 72pt (PDF生成时坐标单位)
                        // 先算出图片物理尺寸(英寸) = 像素尺寸 / 150
                        float widthInPt = originalWidth * 0.48f;
                        // Together with widthInPt above, 0.48 is 72 / 150. For example, a 1240 ×
                        // 1754 pixel image gives a 595.2 × 841.92 pt page, close to A4.
                        float heightInPt = originalHeight * 0.48f;
                        using (var ms = new MemoryStream())
                        {
                            // 设置图片DPI，确保打印时不被缩放
                            image.SetResolution(150, 150);
                            // SetResolution only changes the DPI stored in the PNG, not its
                            // pixels.
                            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            ms.Seek(0, SeekOrigin.Begin);

                            var pdfDoc = new Aspose.Pdf.Document();
                            Aspose.Pdf.Page page = pdfDoc.Pages.Add();

                            page.PageInfo.Margin = new Aspose.Pdf.MarginInfo(0, 0, 0, 0);
                            page.PageInfo.Width = widthInPt;
                            page.PageInfo.Height = heightInPt;

                            Aspose.Pdf.ImageStamp stamp = new Aspose.Pdf.ImageStamp(ms);
                            stamp.XIndent = 0;
                            stamp.YIndent = 0;
                            stamp.Width = widthInPt;
                            stamp.Height = heightInPt;

                            // With Background false, the stamp is drawn over the page's content;
                            // the page is new and empty here.
                            stamp.Background = false;
                            page.AddStamp(stamp);

                            pdfDoc.Save(pdfFilePath);
                            progress?.Report(100);
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.LogException(ex);
                }
            }).Wait();
        }

        /// <summary>
        /// Stitches several images into one PDF in array order, each scaled to A4 portrait width at
        /// 150 DPI and cut into A4-high bands, one band per page. Unlike ConvertImageToPdf there is
        /// no landscape case and no try/catch, so an exception comes out of Wait as an
        /// AggregateException to the caller.
        /// </summary>
        public static void ConvertImagesToPdf(string[] imagePaths, string outputPdfPath)
        {
            Task.Factory.StartNew(() =>
            {
                var pdfDoc = new Document();
                var tempStreams = new List<MemoryStream>(); // 统一管理流

                foreach (string imagePath in imagePaths)
                {
                    using (var image = new Bitmap(imagePath))
                    {
                        // 原始图片参数
                        int originalWidth = image.Width;
                        int originalHeight = image.Height;

                        // 计算A4尺寸下的缩放比例
                        float targetScale = 595f / (originalWidth * 72f / 150f);
                        // Same scale as the portrait case of ConvertImageToPdf, so the scaled
                        // width comes to about 1239 pixels whatever the original width.
                        int scaledWidth = (int)(originalWidth * targetScale);
                        int scaledHeight = (int)(originalHeight * targetScale);

                        // 分段参数
                        int segmentHeight = 1754; // 约 297mm
                        // For example, a 1000 × 2000 image scales by 595 / 480 ≈ 1.24 to about
                        // 1239 × 2479 pixels. That gives ceil(2479 / 1754) = 2 pages, with bands
                        // of 1754 and 725 pixels.
                        int segmentCount = (int)Math.Ceiling((double)scaledHeight / segmentHeight);

                        for (int i = 0; i < segmentCount; i++)
                        {
                            int srcY = i * segmentHeight;
                            int srcH = Math.Min(segmentHeight, scaledHeight - srcY);

                            // 创建规范化画布
                            using (var pageBmp = new Bitmap(scaledWidth, segmentHeight))
                            using (var g = System.Drawing.Graphics.FromImage(pageBmp))
                            {
                                // The canvas is always one full band high, so a short last band
                                // leaves white below it and every page image has the same height.
                                g.Clear(System.Drawing.Color.White);
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                                // 绘制当前段（直接绘制到正确位置）
                                g.DrawImage(
                                    image,
                                    new System.Drawing.Rectangle(0, 0, scaledWidth, srcH),
                                    new System.Drawing.Rectangle(0, (int)(srcY / targetScale), originalWidth, (int)(srcH / targetScale)),
                                    System.Drawing.GraphicsUnit.Pixel
                                );

                                // 内存流管理
                                var ms = new MemoryStream();
                                // The streams outlive the loop and are disposed only after the
                                // whole document is saved.
                                tempStreams.Add(ms);
                                pageBmp.SetResolution(150, 150);
                                pageBmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                ms.Seek(0, SeekOrigin.Begin);

                                // 添加PDF页面
                                Aspose.Pdf.Page page = pdfDoc.Pages.Add();
                                page.PageInfo.Width = 595; // A4宽度(pt)
                                page.PageInfo.Height = 842; // A4高度(pt)

                                Aspose.Pdf.ImageStamp stamp = new Aspose.Pdf.ImageStamp(ms);
                                stamp.XIndent = 0;
                                stamp.YIndent = 0;
                                // The stamp spans the page, so the roughly 1239 × 1754 bitmap
                                // fills A4 at 150 DPI.
                                stamp.Width = 595;
                                stamp.Height = 842;
                                page.AddStamp(stamp);
                            }
                        }
                    }
                }

                // 保存并清理
                pdfDoc.Save(outputPdfPath);
                foreach (var ms in tempStreams)
                {
                    ms.Dispose();
                }
            }).Wait();
        }

        /// <summary>
        /// Chains ConvertImageToPdf and ConvertPdfToOfd with isVip fixed to true, so every band
        /// page of the image reaches the OFD. Progress runs 0 to 50 from the slicing, then 50 to 90
        /// simulated.
        /// </summary>
        public static bool ConvertImageToOfd(string imageFilePath, string ofdFilePath, IProgress<int> progress)
        {
            string tempPdfPath = NewTempPdfPath();
            try
            {
                if (!ConvertImageToPdf(imageFilePath, tempPdfPath, progress))
                {
                    return false;
                }
                if (!ConvertPdfToOfd(tempPdfPath, ofdFilePath, progress, true))
                {
                    return false;
                }
                return true;
            }
            finally
            {
                if (File.Exists(tempPdfPath))
                {
                    try
                    {
                        File.Delete(tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        App.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// The intermediate PDF is named after the OFD output in the system temp folder. Returns
        /// false when the PDF to OFD step fails.
        /// </summary>
        public static bool ConvertImagesToOfd(string[] imagesFilePath, string ofdFilePath)
        {
            // Named after the output, so out.ofd uses out.pdf in the temp folder. There is no try
            // here: an exception from ConvertImagesToPdf reaches the caller, and the delete below
            // is skipped.
            string tempPdfPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(ofdFilePath) + ".pdf");
            ConvertImagesToPdf(imagesFilePath, tempPdfPath);
            // The overload without progress converts every page, and its failures come back as
            // false rather than as an exception.
            bool success = ConvertPdfToOfd(tempPdfPath, ofdFilePath, true);
            File.Delete(tempPdfPath);
            return success;
        }

        /// <summary>
        /// Appends the pages of each file, in list order, to one new Aspose.Pdf document and saves
        /// it. The task is waited on, so an error is logged as an AggregateException and gives
        /// false.
        /// </summary>
        public static bool MergePdfs(List<string> pdfFiles, string outputPdfPath)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    var mergedDoc = new Document();
                    foreach (var file in pdfFiles)
                    {
                        var doc = new Document(file);
                        // Pages.Add with a collection appends all of doc's pages after those
                        // already merged.
                        mergedDoc.Pages.Add(doc.Pages);
                    }
                    mergedDoc.Save(outputPdfPath);
                }).Wait();
                return true;
            }
            catch (Exception ex)
            {
                App.LogException(ex);
                return false;
            }
        }
    }
}
