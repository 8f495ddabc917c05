using System;

namespace Off_Helper_Core.SettingsService
{
    public enum ServiceState
    {
        Disabled = 1,
        Enabled,
    }

    public class GlobalSettings
    {
        public int NetworkPort;
        public Boolean PasswordEmpty;
        public String PasswordHash;
        public Int32 Timeout;
        public Boolean LegacySettingsImported;
        public Boolean ServiceStopped;
        public ServiceState ServiceEnabled = ServiceState.Enabled;
    }
}
