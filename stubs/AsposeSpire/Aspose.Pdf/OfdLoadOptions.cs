// Stand-in for Aspose.Pdf's OfdLoadOptions: marks Document(path, options) as loading an OFD file.
namespace Aspose.Pdf
{
    public class OfdLoadOptions
    {
    }
}
