/*
 * Data holders: BlobDownloadModel carries a downloaded blob's stream and properties, BlobInfo one
 * listing entry; neither type validates or disposes anything.
 */
using System;
using System.IO;

namespace Eldatix.TorvaNia.Infrastructure.Storage
{
    public class BlobDownloadModel
    {
        /// <summary>
        /// The receiver of the model owns this stream and must dispose it.
        /// </summary>
        public Stream BlobStream { get; set; }
        public string BlobFileName { get; set; }
        public long BlobLength { get; set; }
        public string BlobContentType { get; set; }
        public DateTimeOffset? BlobLastModified { get; set; }
    }

    public class BlobInfo
    {
        public string Name { get; set; }
        public string Uri { get; set; }
        public DateTimeOffset? LastModified { get; set; }
    }
}
