/*
 * Hosts the Off-Helper web server as a Windows service. The constructor sets the service name, the
 * event log and which control events the service accepts. Start is reached from OnStart or from
 * StartFromConsole; it sets the log file, adds firewall rules, turns on automatic start in the
 * application settings and starts the shared WebServer instance. OnStop and the suspend power
 * events stop that same instance, and resume events restart it, so every control path acts on one
 * WebServer.Instance.
 */
using System;
using System.ServiceProcess;
using Off_Helper_Core;
using Off_Helper_Core.SettingsService;
using System.ComponentModel;
using Hobbyist_Core;

namespace Off_Helper_Service
{
	public sealed class OffHelperService : ServiceBase
	{
        private IContainer components = null;

        #region Constructor
		public OffHelperService()
		{						
			// Runs first so that the name assigned below replaces the placeholder name set there.
			InitializeComponent();

            ServiceName = "Off-Helper Service";
            EventLog.Log = "Off-Helper";

            // Power events reach OnPowerEvent only because this flag is set, while session changes
            // and pause/continue are declined.
            this.CanHandlePowerEvent = true;
            this.CanHandleSessionChangeEvent = false;
            this.CanPauseAndContinue = false;
            this.CanShutdown = true;
            this.CanStop = true;
		}
        #endregion

        #region Public methods
        public void Start()
        {
            try
            {
                // The log file path is set before the first message so that every later entry goes
                // to it.
                LogHelper.LogFileName = PathHelper.LogPath;
                LogHelper.LogMessage("Starting Off-Helper Service");

                // Firewall failures are logged and swallowed here so that the web server still
                // starts when the rules cannot be added.
                try
                {
                    Firewall.AllowBonjour();
                    Firewall.Allow(PathHelper.ServicePath, "Off-Helper Service");
                    Firewall.Allow(ApplicationSettings.GetMDNSResponderPath(), "Off-Helper Bonjour Service");
                }
                catch (Exception ex)
                {
                    LogHelper.LogMessage("Firewall exception occured: " + ex.Message + " " + ex.StackTrace);
                }

                LogHelper.LogMessage("Firewall maintenance complete");

                ApplicationSettings.Instance.StartAutomatically = true;

                WebServer.Instance.StartServer();
                base.OnStart(new string[] { });
            }
            catch (Exception ex)
            {
                // Any other startup failure is logged and rethrown, so the caller, whether the
                // service manager or the console host, sees the start fail.
                LogHelper.LogMessage("Firewall exception occured: " + ex.Message + " " + ex.StackTrace);
                throw;
            }
        }
        #endregion
        #region Protected methods
        protected override void OnStart(string[] args)
        {
            Start();
        }

        public void StartFromConsole()
        {
            Start();
        }
             
		protected override void OnStop()
		{
            LogHelper.LogMessage("Stopping Off-Helper Service");
            WebServer.Instance.StopServer();
			base.OnStop();
		}

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            LogHelper.LogMessage("Received service power event " + powerStatus);

            switch (powerStatus)
            {
                // Both the suspend query and the suspend itself stop the server; if the query is
                // later vetoed, QuerySuspendFailed below starts it again.
                case PowerBroadcastStatus.QuerySuspend:
                case PowerBroadcastStatus.Suspend:
                    LogHelper.LogMessage("Stopping Off-Helper Service from power event");
                    WebServer.Instance.StopServer();
                    break;
                // Resume, including after a critical suspend, and a vetoed suspend query restart
                // the server through the deferred start.
                case PowerBroadcastStatus.QuerySuspendFailed:
                case PowerBroadcastStatus.ResumeCritical:
                case PowerBroadcastStatus.ResumeSuspend:
                    LogHelper.LogMessage("Starting Off-Helper Service from power event");
                    WebServer.Instance.StartServerDeferred();
                    break;
            }

            // Returning the base result leaves the answer to a suspend query to ServiceBase.
            return base.OnPowerEvent(powerStatus);
        }
        protected override void Dispose(bool disposing)
        {
            // The component container is released only on managed disposal, while the base class
            // is disposed in either case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private methods

        private void InitializeComponent()
        {
            components = new Container();
            // OffHelperService
            this.ServiceName = "Service1";
        }
        #endregion
    }
}
