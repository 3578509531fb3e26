/*
 * Reads an HTTP response body as a stream and unzips it when the content type says it is a zip. A
 * zip body must hold exactly one entry, which is copied in full into memory and handed back
 * rewound.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage.Extensions
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task<Stream> DecompressContentStreamIfNecessary(this HttpResponseMessage response)
        {
            string mediaType = response.Content.Headers.ContentType.MediaType;
            // Only the exact media type "application/zip" counts as compressed, and any other type
            // returns the raw stream.
            bool isCompressed = mediaType == "application/zip";
            Stream contentStream = await response.Content.ReadAsStreamAsync();
            return isCompressed
                ? DecompressStream(contentStream)
                : contentStream;
        }
        private static MemoryStream DecompressStream(Stream archive)
        {
            if (archive == null)
            {
                return null;
            }
            // Rewinds a seekable stream so the archive is read from its start.
            if (archive.CanSeek)
            {
                archive.Seek(0, SeekOrigin.Begin);
            }
            var uncompressedStream = new MemoryStream();
            // With leaveOpen set to false, disposing the archive also closes the response stream.
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Read, false))
            {
                // Single() throws unless the archive has exactly one entry.
                using (Stream compressedStream = zip.Entries.Single().Open())
                {
                    compressedStream.CopyTo(uncompressedStream);
                    // Rewinds the copy so the caller reads it from its first byte.
                    uncompressedStream.Seek(0, SeekOrigin.Begin);
                    return uncompressedStream;
                }
            }
        }
    }
}
