using System;
using System.Collections.Generic;
using System.Net;

namespace Hobbyist_Core
{
    /// <summary>
    /// A form post: the fields are sent form-url-encoded in the order they were added, and a
    /// name may be added more than once.
    /// </summary>
    public class WebPostRequest
    {
        private readonly String _uri;
        private readonly List<String> _fields = new List<String>();

        public WebPostRequest(String uri)
        {
            _uri = uri;
        }

        public void Add(String name, String value)
        {
            _fields.Add(WebUtility.UrlEncode(name) + "=" + WebUtility.UrlEncode(value));
        }

        /// <summary>
        /// Posts the fields to the uri and returns the answer.
        /// </summary>
        public String GetResponse()
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(_uri, "POST", String.Join("&", _fields));
            }
        }
    }
}
