// Stand-in for Aspose.Imaging's Sources.FileCreateSource: names the file that Image.Save()
// writes. The app always passes false for the flag, and nothing here depends on it.
namespace Aspose.Imaging.Sources
{
    public class FileCreateSource
    {
        public FileCreateSource(string filePath, bool flag)
        {
            FilePath = filePath;
        }

        internal string FilePath { get; }
    }
}
