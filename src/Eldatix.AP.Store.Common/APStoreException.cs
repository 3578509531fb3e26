using System.Net;
using Eldatix.CD.Storage;

namespace Eldatix.AP.Store.Common
{
    /// <summary>
    /// A failure of the AP Store with an error code and the HTTP status to answer with. It is a storage
    /// exception, so the REST server's exception filter answers it with that status and code.
    /// </summary>
    public class APStoreException : CDStorageException
    {
        public APStoreException(string message, string errorCode, HttpStatusCode httpStatusCode)
            : base(message, errorCode, httpStatusCode)
        {
        }
    }
}
