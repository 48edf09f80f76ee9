// Stand-in for Aspose.Slides' Export.PdfOptions: only the progress callback, which the app sets.
namespace Aspose.Slides.Export
{
    public class PdfOptions
    {
        public IProgressCallback ProgressCallback { get; set; }
    }
}
