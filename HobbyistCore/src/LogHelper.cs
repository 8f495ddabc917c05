using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Hobbyist_Core
{
    public static class LogHelper
    {
        private static readonly object Lock = new object();

        public static String LogFileName;

        /// <summary>
        /// Appends one dated line to LogFileName. Nothing is written while no file is set. The service
        /// and the configurator share a log, so the file is locked while the line goes at its end.
        /// </summary>
        public static void LogMessage(String message)
        {
            if (LogFileName == null)
                return;
            lock (Lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFileName));
                byte[] line = Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                using (var stream = new FileStream(LogFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                {
                    while (!TryLock(stream))
                        Thread.Sleep(10);
                    stream.Seek(0, SeekOrigin.End);
                    stream.Write(line, 0, line.Length);
                }
            }
        }

        private static bool TryLock(FileStream stream)
        {
            try
            {
                stream.Lock(0, long.MaxValue);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
