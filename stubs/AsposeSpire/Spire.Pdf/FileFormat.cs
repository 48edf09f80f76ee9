// Stand-in for Spire.Pdf's FileFormat: the format PdfDocument.SaveToFile(path, format) writes.
namespace Spire.Pdf
{
    public enum FileFormat
    {
        OFD
    }
}
