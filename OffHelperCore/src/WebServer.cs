using System.Threading;
using Hobbyist_Core;
using HttpServer;
using Off_Helper_Core.Security;
using Off_Helper_Core.SettingsService;

namespace Off_Helper_Core
{
    /// <summary>
    /// The web server on the settings' port, at most one at a time.
    /// </summary>
    public class WebServer
    {
        private static WebServer _instance;
        private Server _server;

        public static WebServer Instance
        {
            get { return _instance ?? (_instance = new WebServer()); }
        }

        public void StartServer()
        {
            lock (this)
            {
                if (_server != null)
                    return;
                var authentication = new AuthenticationService();
                _server = new Server(authentication.OnAuthenticate, authentication.OnAuthenticationRequired,
                    CommandService.Answer);
                _server.Start(ApplicationSettings.Instance.NetworkPort);
                LogHelper.LogMessage("Web server listening on port " + ApplicationSettings.Instance.NetworkPort);
            }
        }

        public void StopServer()
        {
            lock (this)
            {
                if (_server == null)
                    return;
                _server.Stop();
                _server = null;
                LogHelper.LogMessage("Web server stopped");
            }
        }

        /// <summary>
        /// Starts the server 3 s later, once the network is back after a resume.
        /// </summary>
        public void StartServerDeferred()
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                Thread.Sleep(3000);
                StartServer();
            });
        }
    }
}
