/*
 * Opens an address through the shell, so the system's default handler for it is used.
 */
using System.Diagnostics;

namespace OFD_Prisabex
{
    /// <summary>
    /// 链接
    /// </summary>
    public static class LinkHelperBase
    {
        /// <summary>
        /// 在默认浏览器中打开地址
        /// </summary>
        public static void OpenLink(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
