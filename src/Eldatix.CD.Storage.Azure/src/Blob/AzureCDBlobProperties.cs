/*
 * Exposes a read-only view of an Azure blob's properties through ICDBlobProperties. Each getter
 * reads the wrapped object when called, so values follow any later refresh of that object rather
 * than being copied at construction.
 */
using System;
using Microsoft.WindowsAzure.Storage.Blob;
using AzureBlobProperties = Microsoft.WindowsAzure.Storage.Blob.BlobProperties;

namespace Eldatix.CD.Storage.Blob
{
    internal sealed class AzureCDBlobProperties : ICDBlobProperties
    {
        private readonly AzureBlobProperties _blobProperties;

        public AzureCDBlobProperties(AzureBlobProperties blobProperties)
        {
            _blobProperties = blobProperties;
        }

        public string CacheControl => _blobProperties.CacheControl;
        public string ContentDisposition => _blobProperties.ContentDisposition;
        public string ContentEncoding => _blobProperties.ContentEncoding;
        public string ContentLanguage => _blobProperties.ContentLanguage;
        public string ContentType => _blobProperties.ContentType;
        public string ETag => _blobProperties.ETag;
        public DateTimeOffset? LastModified => _blobProperties.LastModified;
        /// <summary>
        /// Azure's Length is surfaced under the name ContentLength.
        /// </summary>
        public long ContentLength => _blobProperties.Length;
    }
}
