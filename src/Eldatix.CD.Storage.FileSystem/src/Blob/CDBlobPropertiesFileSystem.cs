/*
 * Exposes blob metadata derived from the file itself. The content type is guessed from the file
 * name, and length and last-modified time are read fresh on each access. The ETag is derived from
 * the path and the write time.
 */
namespace Eldatix.CD.Storage.Blob
{
    using System;
    using System.IO;
    using System.Text;
    using HeyRed.Mime;

    internal sealed class CDBlobPropertiesFileSystem : ICDBlobProperties
    {
        private readonly FileInfo _blobFile;

        public CDBlobPropertiesFileSystem(FileInfo blobFile)
        {
            _blobFile = blobFile;
        }

        public string CacheControl { get; }
        public string ContentDisposition { get; }
        public string ContentEncoding { get; }
        public string ContentLanguage { get; }

        public string ContentType
        {
            get
            {
                try
                {
                    return MimeTypesMap.GetMimeType(_blobFile.FullName);
                }
                catch
                {
                    // Any failure to resolve a MIME type falls back to the generic binary type.
                    return "application/octet-stream";
                }
            }
        }

        /// <summary>
        /// This is Base64 of the UTF-8 text made of the full path followed by the last-write UTC
        /// ticks. It therefore changes whenever the file is rewritten or moved.
        /// </summary>
        public string ETag => Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_blobFile.FullName}{LastModified?.UtcTicks}"));

        public DateTimeOffset? LastModified => Refresh().LastWriteTimeUtc;

        /// <summary>
        /// Refresh is needed because FileInfo caches length and times from its last query.
        /// </summary>
        public long ContentLength => Refresh().Length;

        private FileInfo Refresh()
        {
            _blobFile.Refresh();
            return _blobFile;
        }
    }
}
