using System.Net;
using Eldatix.AP.Store.Common;

namespace Eldatix.AP.Store.Module
{
    /// <summary>
    /// This class helps to create consistent exceptions when needed.
    /// </summary>
    public static class APStoreExceptions
    {
        /// <summary>
        /// Invalid aprams range
        /// </summary>
        /// <returns></returns>
        public static APStoreException InvalidRange()
        {
            // Uses status 416 and the method name as the error code, so clients can match on a
            // fixed identifier.
            return new APStoreException(
                "Range header value must contain range start byte!", 
                nameof(InvalidRange), HttpStatusCode.RequestedRangeNotSatisfiable);
        }
    }
}
