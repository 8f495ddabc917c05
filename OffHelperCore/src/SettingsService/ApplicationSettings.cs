using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace Off_Helper_Core.SettingsService
{
    /// <summary>
    /// The settings, read once from Settings.xml in the common application data folder; without
    /// that file, port 8765 and no password.
    /// </summary>
    public class ApplicationSettings
    {
        private static ApplicationSettings _instance;
        private readonly GlobalSettings _settings;

        private ApplicationSettings()
        {
            String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Off-Helper", "Settings.xml");
            _settings = new GlobalSettings { NetworkPort = 8765, PasswordEmpty = true };
            if (File.Exists(path))
                using (var stream = File.OpenRead(path))
                    _settings = (GlobalSettings) new XmlSerializer(typeof(GlobalSettings)).Deserialize(stream);
        }

        public static ApplicationSettings Instance
        {
            get { return _instance ?? (_instance = new ApplicationSettings()); }
        }

        public int NetworkPort
        {
            get { return _settings.NetworkPort; }
        }

        public Boolean PasswordEmpty
        {
            get { return _settings.PasswordEmpty; }
        }

        public String PasswordHash
        {
            get { return _settings.PasswordHash; }
        }

        /// <summary>
        /// Starts the configurator with /startup at log-on, or no longer.
        /// </summary>
        public Boolean StartAutomatically
        {
            set
            {
                using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                    if (value)
                        key.SetValue("Off-Helper", "\"" + PathHelper.ConfiguratorPath + "\" /startup");
                    else
                        key.DeleteValue("Off-Helper", false);
            }
        }

        public static String GetMDNSResponderPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Bonjour", "mDNSResponder.exe");
        }
    }
}
