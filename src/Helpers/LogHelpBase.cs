using System;
using System.IO;

namespace OFD_Prisabex
{
    /// <summary>
    /// 日志：LocalApplicationData\LocalData\Log\&lt;logName&gt;.log
    /// </summary>
    public static class LogHelpBase
    {
        private static readonly object LogLock = new object();

        /// <summary>
        /// Appends the time and the exception; called from worker threads too.
        /// </summary>
        public static void LogException(Exception ex, string logName)
        {
            string directory = Path.Combine(FileHelperBase.LocalDataDirectory, "Log");
            lock (LogLock)
            {
                Directory.CreateDirectory(directory);
                File.AppendAllText(Path.Combine(directory, logName + ".log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {ex}{Environment.NewLine}");
            }
        }
    }
}
