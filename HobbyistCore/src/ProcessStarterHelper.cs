using System;
using System.Diagnostics;

namespace Hobbyist_Core
{
    public static class ProcessStarterHelper
    {
        /// <summary>
        /// Starts the program at path with the arguments, and waits for it up to waitMilliseconds;
        /// 0 does not wait.
        /// </summary>
        public static void StartProcessOnCurrentDesktop(String path, String arguments, int waitMilliseconds)
        {
            using (var process = Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = false }))
            {
                if (waitMilliseconds > 0)
                    process.WaitForExit(waitMilliseconds);
            }
        }
    }
}
