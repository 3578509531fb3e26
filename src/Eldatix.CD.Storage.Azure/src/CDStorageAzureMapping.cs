/*
 * Converts CD storage types to and from their Azure SDK counterparts and turns Azure failures into
 * CDStorageException. The ToAzure and ToCDStorage extensions serve the blob wrapper classes, and
 * the ToCDStorageException task extensions wrap their asynchronous Azure calls.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Eldatix.CD.Storage.Blob;
using AzureAccessCondition = Microsoft.WindowsAzure.Storage.AccessCondition;
using AzureBlobContinuationToken = Microsoft.WindowsAzure.Storage.Blob.BlobContinuationToken;
using AzureBlobContainerPublicAccessType = Microsoft.WindowsAzure.Storage.Blob.BlobContainerPublicAccessType;

namespace Eldatix.CD.Storage
{
    internal static class CDStorageAzureMapping
    {
        /// <summary>
        /// Null maps to null, which Azure treats as a request for the first page; only NextMarker
        /// is carried across.
        /// </summary>
        public static AzureBlobContinuationToken ToAzure(this CDStorageContinuationToken token)
        {
            if (token == null)
                return null;

            return new AzureBlobContinuationToken()
            {
                NextMarker = token.NextMarker
            };
        }

        /// <summary>
        /// Only Off and Blob are mapped; any other value throws before a request is sent.
        /// </summary>
        public static AzureBlobContainerPublicAccessType ToAzure(this CDBlobContainerPublicAccessType accessType)
        {
            switch (accessType)
            {
                case CDBlobContainerPublicAccessType.Off:
                    return AzureBlobContainerPublicAccessType.Off;
                case CDBlobContainerPublicAccessType.Blob:
                    return AzureBlobContainerPublicAccessType.Blob;
                default:
                    throw new InvalidEnumArgumentException(nameof(accessType), (int) accessType, typeof(CDBlobContainerPublicAccessType));
            }
        }

        /// <summary>
        /// Starts from an empty Azure condition and copies the two ETag checks and the two time
        /// checks. The argument must be non-null, so CDBlobAzure calls this with ?.
        /// </summary>
        public static AzureAccessCondition ToAzure(this CDAccessCondition accessCondition)
        {
            var azureAccessCondition = AzureAccessCondition.GenerateEmptyCondition();
            azureAccessCondition.IfMatchETag = accessCondition.IfMatchETag;
            azureAccessCondition.IfNoneMatchETag = accessCondition.IfNoneMatchETag;
            azureAccessCondition.IfModifiedSinceTime = accessCondition.IfModifiedSinceTime;
            azureAccessCondition.IfNotModifiedSinceTime = accessCondition.IfNotModifiedSinceTime;
            return azureAccessCondition;
        }

        public static CDStorageContinuationToken ToCDStorage(this AzureBlobContinuationToken token)
        {
            if (token == null)
                return null;

            return new CDStorageContinuationToken(token.NextMarker);
        }

        /// <summary>
        /// Throws for any non-null exception: a single exception is wrapped in an
        /// AggregateException so that both entry points share the aggregate overload.
        /// </summary>
        public static void TranslateException(Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));

            TranslateException(exception as AggregateException ?? new AggregateException(exception));
        }

        private static void TranslateException(AggregateException exception)
        {
            if (exception != null)
            {
                var innerException = exception.Flatten();

                var storageException = innerException.InnerExceptions
                    .OfType<Microsoft.WindowsAzure.Storage.StorageException>()
                    .FirstOrDefault();

                var reqInfo = storageException?.RequestInformation;
                if (reqInfo == null)
                    throw new CDStorageException(innerException);
                // For example, a StorageException with status 404 yields HttpStatusCode.NotFound;
                // the error code is null when no extended error information was returned.
                HttpStatusCode httpStatusCode = (HttpStatusCode)reqInfo.HttpStatusCode;
                var errorCode = reqInfo.ExtendedErrorInformation?.ErrorCode;
                throw new CDStorageException(storageException.Message, errorCode, httpStatusCode);
            }
        }

        /// <summary>
        /// Runs after the task ends. If the task faulted, Exception is non-null and
        /// TranslateException throws, faulting the returned task with a CDStorageException.
        /// Otherwise the aggregate overload gets null, does nothing, and Result passes through.
        /// </summary>
        public static Task<T> ToCDStorageException<T>(this Task<T> task)
        {
            return task.ContinueWith(t =>
            {
                TranslateException(t.Exception);
                return t.Result;
            });
        }

        public static Task ToCDStorageException(this Task task)
        {
            return task.ContinueWith(t => { TranslateException(t.Exception); t.GetAwaiter().GetResult(); });
        }
    }
}
