// Stand-in for Geckofx's Xpcom: the browser engine is not rebuilt. Initialize only makes the
// browser profile folder that WeChatScanCodeUC copies cert8.db into.
using System;
using System.IO;

namespace Gecko
{
    public static class Xpcom
    {
        public static void Initialize(string binDirectory)
        {
            Directory.CreateDirectory(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Geckofx", "DefaultProfile"));
        }
    }
}
