// Stand-in for Aspose.Cells' PdfSaveOptions: the app sets nothing on it, so it carries no
// settings; Workbook.Save writes PDF with or without it.
namespace Aspose.Cells
{
    public class PdfSaveOptions
    {
    }
}
