using System;
using System.IO;

namespace Hobbyist_Core
{
    public static class LogHelper
    {
        private static readonly object Lock = new object();

        public static String LogFileName;

        /// <summary>
        /// Appends one dated line to LogFileName. Nothing is written while no file is set.
        /// </summary>
        public static void LogMessage(String message)
        {
            if (LogFileName == null)
                return;
            lock (Lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFileName));
                File.AppendAllText(LogFileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }
    }
}
