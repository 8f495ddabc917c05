// Stand-in for the HttpServer web server library, which no registry serves: a small server on the
// framework's HttpListener, with only what Off-Helper calls, and Basic authentication.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace HttpServer
{
    public interface IHttpRequest
    {
        Uri Uri { get; }
    }

    /// <summary>
    /// Hands back the password that the user must give; a null login refuses the user.
    /// </summary>
    public delegate void AuthenticationHandler(string realm, string userName, ref string password, out object login);

    /// <summary>
    /// True when the request must carry credentials.
    /// </summary>
    public delegate bool AuthenticationRequiredHandler(IHttpRequest request);

    public class Server
    {
        private const string Realm = "HttpServer";
        private readonly HttpListener _listener = new HttpListener();
        private readonly AuthenticationHandler _authenticate;
        private readonly AuthenticationRequiredHandler _authenticationRequired;
        private readonly Func<IHttpRequest, string> _process;
        private int _answering;
        private bool _stopped;

        /// <param name="process">Gives the XML answer to a request.</param>
        public Server(AuthenticationHandler authenticate, AuthenticationRequiredHandler authenticationRequired,
            Func<IHttpRequest, string> process)
        {
            _authenticate = authenticate;
            _authenticationRequired = authenticationRequired;
            _process = process;
        }

        public void Start(int port)
        {
            _listener.Prefixes.Add("http://+:" + port + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening; requests being answered, even the one that calls this, are answered first.
        /// </summary>
        public void Stop()
        {
            lock (_listener)
            {
                _stopped = true;
                if (_answering == 0)
                    _listener.Close();
            }
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                lock (_listener)
                    _answering++;
                ThreadPool.QueueUserWorkItem(state => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = new Request { Uri = context.Request.Url };
            HttpListenerResponse response = context.Response;
            try
            {
                if (_authenticationRequired(request) && !Authenticated(context.Request.Headers["Authorization"]))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"" + Realm + "\"");
                    response.Close();
                }
                else
                {
                    byte[] body = Encoding.UTF8.GetBytes(_process(request));
                    response.ContentType = "text/xml; charset=utf-8";
                    response.Close(body, false);
                }
            }
            catch (Exception)
            {
                response.Abort();
            }
            lock (_listener)
                if (--_answering == 0 && _stopped)
                    _listener.Close();
        }

        private bool Authenticated(string header)
        {
            if (header == null || !header.StartsWith("Basic "))
                return false;
            string[] credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
            string password = null;
            object login;
            _authenticate(Realm, credentials[0], ref password, out login);
            return login != null && credentials.Length == 2 && credentials[1] == password;
        }

        private class Request : IHttpRequest
        {
            public Uri Uri { get; set; }
        }
    }
}
