using System;
using System.Net;

namespace Eldatix.TorvaNia.Infrastructure.OData
{
    /// <summary>
    /// An OData request the service refused. The message starts with the status name ("NotFound",
    /// "BadRequest", ...) and goes on with the service's answer.
    /// </summary>
    public class ODataException : Exception
    {
        public ODataException(HttpStatusCode statusCode, string response, Exception innerException)
            : base(string.IsNullOrEmpty(response) ? statusCode.ToString() : $"{statusCode}: {response}", innerException)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    /// <summary>
    /// The OData service found no such entity (404).
    /// </summary>
    public class NotFoundException : ODataException
    {
        public NotFoundException(string response, Exception innerException)
            : base(HttpStatusCode.NotFound, response, innerException)
        {
        }
    }
}
