/*
 * Reads and writes small text files in one folder under LocalApplicationData; the user-data and
 * binding-code helpers store their files through it.
 */
using System;
using System.IO;

namespace OFD_Prisabex
{
    /// <summary>
    /// 文件操作；本地数据是LocalApplicationData\LocalData下的小文件
    /// </summary>
    public static class FileHelperBase
    {
        public static readonly string LocalDataDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AssemblyInfoHelpBase.LocalData);

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static void WriteLocalData(string fileName, string data)
        {
            Directory.CreateDirectory(LocalDataDirectory);
            // Any old file is overwritten; null is written as an empty file, so a later read gives
            // an empty string, as for a missing file.
            File.WriteAllText(Path.Combine(LocalDataDirectory, fileName), data ?? string.Empty);
        }

        /// <summary>
        /// 读取本地数据，不存在时为空字符串
        /// </summary>
        public static string ReadLocalData(string fileName)
        {
            string path = Path.Combine(LocalDataDirectory, fileName);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }
    }
}
