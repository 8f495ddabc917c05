using HttpServer;
using System;
using System.Web;
using Hobbyist_Core;
using Off_Helper_Core.SettingsService;

namespace Off_Helper_Core.Security
{
    class AuthenticationService
    {
        public void OnAuthenticate(string realm, string userName, ref string password, out object login)
        {
            if (userName == "user")
            {
                LogHelper.LogMessage("Authenticating a connection");
                password = ApplicationSettings.Instance.PasswordEmpty ? "" : ApplicationSettings.Instance.PasswordHash;
                login = new Session();
                return;
            }
            login = null;
        }
                
        public bool OnAuthenticationRequired(IHttpRequest request)
        {
            if (request != null)
            {
                // test should be able to run without user/pass
                if (CommandService.IsTestCommand(request.Uri.Query))
                    return false;

                if (ApplicationSettings.Instance.PasswordEmpty)
                    return false;

                if (!CommandService.IsSecureCommand(request.Uri.AbsolutePath))
                    return false;
            }
            return true; // send the auth
        }
    }

    class Session
    {
        public Session()
        {
        }
    }
}
