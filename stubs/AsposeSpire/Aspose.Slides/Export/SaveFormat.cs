// Stand-in for Aspose.Slides' Export.SaveFormat: PDF is the only format the app saves to.
namespace Aspose.Slides.Export
{
    public enum SaveFormat
    {
        Pdf
    }
}
