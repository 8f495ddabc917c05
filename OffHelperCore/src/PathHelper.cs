using System;
using System.IO;

namespace Off_Helper_Core
{
    public static class PathHelper
    {
        private static String ProgramFolder
        {
            get { return Path.GetDirectoryName(typeof(PathHelper).Assembly.Location); }
        }

        public static String ConfiguratorPath
        {
            get { return Path.Combine(ProgramFolder, "OffHelperConfigurator.exe"); }
        }

        public static String ServicePath
        {
            get { return Path.Combine(ProgramFolder, "OffHelperService.exe"); }
        }

        public static String LogPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Off-Helper", "OffHelperService.log"); }
        }

        public static String UserLogPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Off-Helper", "OffHelper.log"); }
        }
    }
}
