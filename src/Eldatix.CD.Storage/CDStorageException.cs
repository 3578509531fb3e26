using System;
using System.Net;

namespace Eldatix.CD.Storage
{
    /// <summary>
    /// A storage failure with a service error code and the HTTP status that goes with it.
    /// </summary>
    public class CDStorageException : Exception
    {
        /// <summary>
        /// Wraps any other failure; it has no error code and the status InternalServerError.
        /// </summary>
        public CDStorageException(Exception innerException)
            : base(innerException?.Message, innerException)
        {
            HttpStatusCode = HttpStatusCode.InternalServerError;
        }

        public CDStorageException(string message, string errorCode, HttpStatusCode httpStatusCode)
            : this(message, errorCode, httpStatusCode, null)
        {
        }

        public CDStorageException(string message, string errorCode, HttpStatusCode httpStatusCode, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
            HttpStatusCode = httpStatusCode;
        }

        public string ErrorCode { get; }

        public HttpStatusCode HttpStatusCode { get; }
    }
}
