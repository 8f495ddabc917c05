// Stand-in for the desktop configurator that the service starts: it parses its arguments as the real
// one does and writes what a desktop would show as one line to its log, instead of a window.
using Hobbyist_Core;
using Off_Helper_Core;

namespace Off_Helper_Configurator
{
    static class Program
    {
        static void Main(string[] args)
        {
            StartupArgumentsParser parser = StartupArgumentsParser.Instance;
            parser.ParseArguments(args);
            LogHelper.LogFileName = PathHelper.UserLogPath;
            LogHelper.LogMessage("Configurator action=" + parser.StartupAction + " " + parser.ProgressCommand +
                                 " delay=" + parser.Delay + " message=" + parser.Message);
        }
    }
}
