using System;
using System.Net;
using System.Web;

namespace Eldatix.AP.RESTClient
{
    /// <summary>
    /// An unsuccessful answer of a REST server: its status code, the server's error code and message.
    /// </summary>
    [Serializable]
    public class RESTException : Exception
    {
        public RESTException(string message, string code, HttpStatusCode httpStatusCode)
            : base(message)
        {
            Code = code;
            HttpStatusCode = httpStatusCode;
        }

        public RESTException(HttpException httpException)
            : base(httpException?.Message, httpException)
        {
            HttpStatusCode = (HttpStatusCode)(httpException?.GetHttpCode() ?? 500);
        }

        public string Code { get; }

        public HttpStatusCode HttpStatusCode { get; }
    }
}
