// Stand-in for Aspose.Pdf's PageInfo: a page's size and margins in points. A new page is A4 with
// half-inch margins.
namespace Aspose.Pdf
{
    public class PageInfo
    {
        public double Width { get; set; } = 595;

        public double Height { get; set; } = 842;

        public MarginInfo Margin { get; set; } = new MarginInfo(36, 36, 36, 36);
    }
}
