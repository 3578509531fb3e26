/*
 * Builds CDStorageException instances from the CD.Storage namespace for storage failures. Each one
 * pairs a fixed message with an error code string and an HTTP status, so callers always throw one
 * exception type. Wrap passes an existing CDStorageException through unchanged and wraps any other
 * exception. The remaining factories create new exceptions whose messages may embed a name through
 * Quote.
 */
using System;
using System.Net;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers
{
    public static class CDStorageExceptions
    {
        /// <summary>
        /// An exception that already is a CDStorageException comes back as the same instance, so
        /// wrapping twice never nests it. Any other exception is handed to the CDStorageException
        /// constructor.
        /// </summary>
        public static CD.Storage.CDStorageException Wrap(Exception exception)
        {
            return exception as CD.Storage.CDStorageException ?? new CD.Storage.CDStorageException(exception);
        }

        /// <summary>
        /// With no name, Quote returns null and string concatenation treats it as empty, so the
        /// message reads "The specified account does not exist." with a single space.
        /// </summary>
        public static CD.Storage.CDStorageException AccountNotFound(string accountName = null)
        {
            return new CD.Storage.CDStorageException("The specified account " + Quote(accountName) + "does not exist.", "AccountNotFound", HttpStatusCode.NotFound);
        }

        public static CD.Storage.CDStorageException BlobAlreadyExists()
        {
            return new CD.Storage.CDStorageException("The specified blob already exists.", "BlobAlreadyExists", HttpStatusCode.Conflict);
        }

        public static CD.Storage.CDStorageException BlobNotFound(Exception innerException)
        {
            // The inner exception's message is reused, so innerException is dereferenced here and
            // must not be null.
            return new CD.Storage.CDStorageException(innerException.Message, "BlobNotFound", HttpStatusCode.NotFound, innerException);
        }

        public static CD.Storage.CDStorageException BlobNotFound(string blobName)
        {
            return new CD.Storage.CDStorageException("The specified blob " + Quote(blobName) + "does not exist.", "BlobNotFound", HttpStatusCode.NotFound);
        }

        public static CD.Storage.CDStorageException ConditionNotMetRead()
        {
            // A failed read condition maps to 304 Not Modified, while the write variant below maps
            // to 409 Conflict.
            return new CD.Storage.CDStorageException("The condition specified in the conditional header(s) was not met for a read operation.", "ConditionNotMetForRead", HttpStatusCode.NotModified);
        }

        public static CD.Storage.CDStorageException ConditionNotMetWrite()
        {
            return new CD.Storage.CDStorageException("The condition specified in the conditional header(s) was not met for a write operation.", "ConditionNotMetForWrite", HttpStatusCode.Conflict);
        }

        public static CD.Storage.CDStorageException ContainerAlreadyExists(string container)
        {
            return new CD.Storage.CDStorageException("The specified container " + Quote(container) + "already exists.", "ContainerAlreadyExists", HttpStatusCode.Conflict);
        }

        public static CD.Storage.CDStorageException ContainerNotFound(string containerName)
        {
            return new CD.Storage.CDStorageException("The specified container " + Quote(containerName) + "does not exist.", "ContainerNotFound", HttpStatusCode.NotFound);
        }

        public static CD.Storage.CDStorageException InvalidQueryParameterValue()
        {
            return new CD.Storage.CDStorageException("An invalid value was specified for one of the query parameters in the request URI.", "InvalidQueryParameterValue", HttpStatusCode.BadRequest);
        }

        public static CD.Storage.CDStorageException InvalidRange()
        {
            return new CD.Storage.CDStorageException("Range header value must contain range start byte!", "InvalidRange", HttpStatusCode.RequestedRangeNotSatisfiable);
        }

        public static CD.Storage.CDStorageException InvalidBlobName()
        {
            return new CD.Storage.CDStorageException("Invalid blob name.", "InvalidBlobName", HttpStatusCode.BadRequest);
        }

        public static CD.Storage.CDStorageException InvalidContainerName()
        {
            return new CD.Storage.CDStorageException("Invalid container name. Container names must be lowercase, may contain digits and non-consecutive dashes.", "InvalidContainerName", HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Adds quotes and a trailing space so callers can concatenate without spacing of their
        /// own: Quote("logs") gives "'logs' ", which makes "The specified container 'logs' does not
        /// exist."
        /// </summary>
        private static string Quote(string value)
        {
            if (value == null)
                return null;

            return "'" + value + "' ";
        }
    }
}
