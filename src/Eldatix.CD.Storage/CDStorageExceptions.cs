using System;
using System.Net;

namespace Eldatix.CD.Storage
{
    /// <summary>
    /// Builds storage errors that carry a service-style error code and an HTTP status code.
    /// </summary>
    public static class CDStorageExceptions
    {
        public static CDStorageException Wrap(Exception exception)
        {
            // An existing CDStorageException is returned as is, so wrapping twice does not nest
            // it.
            return exception as CDStorageException ?? new CDStorageException(exception);
        }

        /// <summary>
        /// With no name, Quote yields null and the message reads "The specified account does not
        /// exist."
        /// </summary>
        public static CDStorageException AccountNotFound(string accountName = null)
        {
            return new CDStorageException("The specified account " + Quote(accountName) + "does not exist.", "AccountNotFound", HttpStatusCode.NotFound);
        }

        public static CDStorageException BlobNotFound(string blobName)
        {
            return new CDStorageException("The specified blob " + Quote(blobName) + "does not exist.", "BlobNotFound", HttpStatusCode.NotFound);
        }

        public static CDStorageException ConditionNotMetRead()
        {
            // A failed read condition maps to 304 Not Modified, while a failed write condition
            // maps to 409 Conflict.
            return new CDStorageException("The condition specified in the conditional header(s) was not met for a read operation.", "ConditionNotMetForRead", HttpStatusCode.NotModified);
        }

        public static CDStorageException ConditionNotMetWrite()
        {
            return new CDStorageException("The condition specified in the conditional header(s) was not met for a write operation.", "ConditionNotMetForWrite", HttpStatusCode.Conflict);
        }

        public static CDStorageException ContainerAlreadyExists(string container)
        {
            return new CDStorageException("The specified container " + Quote(container) + "already exists.", "ContainerAlreadyExists", HttpStatusCode.Conflict);
        }

        public static CDStorageException ContainerNotFound(string containerName)
        {
            return new CDStorageException("The specified container " + Quote(containerName) + "does not exist.", "ContainerNotFound", HttpStatusCode.NotFound);
        }

        public static CDStorageException InvalidBlobName()
        {
            return new CDStorageException("Invalid blob name.", "InvalidBlobName", HttpStatusCode.BadRequest);
        }

        public static CDStorageException InvalidContainerName()
        {
            return new CDStorageException("Invalid container name. Container names must be lowercase, may contain digits and non-consecutive dashes.", "InvalidContainerName", HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Quote("c1") gives "'c1' ". The trailing space separates the name from the next word in
        /// the messages above. Null returns null, which concatenation treats as empty.
        /// </summary>
        private static string Quote(string value)
        {
            if (value == null)
                return null;

            return "'" + value + "' ";
        }
    }
}
