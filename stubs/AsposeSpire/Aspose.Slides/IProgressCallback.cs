// Stand-in for Aspose.Slides' IProgressCallback, which src/ProgressReporter.cs implements:
// Presentation.Save calls Reporting with the percentage of slides written so far.
namespace Aspose.Slides
{
    public interface IProgressCallback
    {
        void Reporting(double progressValue);
    }
}
