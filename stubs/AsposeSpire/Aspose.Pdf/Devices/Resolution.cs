// Stand-in for Aspose.Pdf.Devices' Resolution: pixels per inch for rendering a page.
namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        public Resolution(int dpi)
        {
            Dpi = dpi;
        }

        internal int Dpi { get; }
    }
}
