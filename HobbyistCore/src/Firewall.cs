using System;

namespace Hobbyist_Core
{
    /// <summary>
    /// Adds inbound allow rules to Windows Firewall through netsh.
    /// </summary>
    public static class Firewall
    {
        public static void AllowBonjour()
        {
            AddRule("name=\"Bonjour\" dir=in action=allow protocol=UDP localport=5353");
        }

        public static void Allow(String path, String name)
        {
            AddRule("name=\"" + name + "\" dir=in action=allow program=\"" + path + "\" enable=yes");
        }

        private static void AddRule(String rule)
        {
            ProcessStarterHelper.StartProcessOnCurrentDesktop("netsh", "advfirewall firewall add rule " + rule, 10000);
        }
    }
}
