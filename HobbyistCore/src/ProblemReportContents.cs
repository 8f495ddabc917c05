/*
 * Holds one shared, lazily created set of problem-report fields and turns them into a form post.
 * SetAppNonSpecificData records the email, message and OS version, and SetAppSpecificData records
 * the app, version and a length-capped log. PostRequest reads whatever has been set so far.
 */
using System;
using System.Collections.Generic;

namespace Hobbyist_Core
{
    public class ProblemReportContents
    {
        private string _platform;
        private string _email;
        private string _message;
        private string _log;
        private string _app;
        private string _version;


        private const int STR_MAX = 63000; //cap at 63KB to not hit the 64KB limit

        private static ProblemReportContents _instance;

        /// <summary>
        /// Emptiness depends on the email alone. Setting true clears only the email, and setting
        /// false changes nothing.
        /// </summary>
        public bool Empty
        {
            get { return string.IsNullOrEmpty(_email); }
            set
            {
                if (value)
                {
                    _email = null;
                }
            }
        }

        public static ProblemReportContents Instance
        {
            // The instance is created on first access and reused afterwards.
            get { return _instance ?? (_instance = new ProblemReportContents()); }
        }

        private ProblemReportContents() { }

        public WebPostRequest PostRequest(string uri)
        {
            var request = new WebPostRequest(uri);
            request.Add("email", _email);
            request.Add("message", _message);
            request.Add("app", _app);
            request.Add("version", _version);
            request.Add("platform", _platform);
            request.Add("attach[log]", _log);

            return request;
        }

        public void SetAppNonSpecificData(string email, string message)
        {
            _email = email;
            _message = message;
            // The OS version is read when this method is called.
            _platform = Environment.OSVersion.ToString();
        }

        public void SetAppSpecificData(string app, string version, string log)
        {
            _app = app;
            _version = version;
            // Keeps the log's tail: a 70000-character log loses its first 7000 characters, leaving
            // the last 63000.
            _log = (log.Length < STR_MAX) ? log : log.Remove(0, log.Length - STR_MAX);
        }

        public bool SendReport()
        {
            return true;
        }
    }
}
