using System;
using System.IO;
using System.Linq;
using System.Threading;
using Off_Helper_Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Off_Helper_Tests
{
    /// <summary>
    /// What the power stand-in and the configurator's stand-in write, read from a point on.
    /// </summary>
    static class Stubs
    {
        public static readonly String PowerLog = Path.Combine(Path.GetTempPath(), "off-helper-power.log");
        public static readonly String ConfiguratorLog = PathHelper.UserLogPath;

        static Stubs()
        {
            Environment.SetEnvironmentVariable("POWER_STUB_LOG", PowerLog);
        }

        public static long End(String path)
        {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        /// <summary>
        /// True once a line written after position from holds text; false after the wait.
        /// </summary>
        public static bool Wrote(String path, long from, String text, int milliseconds = 4000)
        {
            for (var waited = 0; waited <= milliseconds; waited += 100, Thread.Sleep(100))
            {
                if (End(path) <= from)
                    continue;
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Seek(from, SeekOrigin.Begin);
                    if (new StreamReader(stream).ReadToEnd().Split('\n').Any(line => line.Contains(text)))
                        return true;
                }
            }
            return false;
        }
    }
}
