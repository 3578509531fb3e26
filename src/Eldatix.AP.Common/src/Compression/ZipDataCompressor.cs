/*
 * Packs a container's named parts into an in-memory ZIP and unpacks a ZIP into a container of
 * in-memory parts. Compress writes one entry per readable part and returns a rewound stream, and
 * CompressToArray copies that stream into bytes. Decompress reads each entry fully into its own
 * MemoryStream, so the returned parts stay usable after the source stream or array is gone.
 */
namespace Eldatix.AP.Common.Compression
{
    using global::System;
    using global::System.IO;
    using global::System.IO.Compression;
    using global::System.Linq;

    public class ZipDataCompressor : IDataCompressor
    {
        public IDataCompressedArchive GetArchive(Stream stream)
        {
            return new ZipDataCompressedArchive(stream);
        }

        public IDataCompressedArchive GetArchive(byte[] data)
        {
            return new ZipDataCompressedArchive(data);
        }

        public Stream Compress(CompressedPackageContainer packageContainer)
        {
            if (packageContainer == null)
            {
                throw new ArgumentNullException(nameof(packageContainer));
            }
            MemoryStream memStream = new MemoryStream();
            // leaveOpen true keeps memStream open after the ZipArchive is disposed, and that
            // disposal is what writes the archive's central directory; the caller owns the
            // returned stream.
            using (ZipArchive zipStream = new ZipArchive(memStream, ZipArchiveMode.Create, true)) 
            {
                if (packageContainer.Parts != null)
                {
                    // Parts with null or unreadable content are skipped. Seekable content is
                    // rewound so that a part already read elsewhere is still copied whole, and it
                    // is left at its end afterwards.
                    foreach (var part in packageContainer.Parts.Where(p => p.Content != null && p.Content.CanRead))
                    {
                        if (part.Content.CanSeek)
                        {
                            part.Content.Seek(0, SeekOrigin.Begin);
                        }
                        using (Stream archiveStream = zipStream.CreateEntry(part.Name).Open())
                        {
                            part.Content.CopyTo(archiveStream);
                        }
                    }
                }
            }
            memStream.Seek(0, SeekOrigin.Begin);
            return memStream;
        }

        public byte[] CompressToArray(CompressedPackageContainer packageContainer)
        {
            if (packageContainer == null)
            {
                throw new ArgumentNullException(nameof(packageContainer));
            }
            byte[] resultArray;
            using (var sourceData = Compress(packageContainer))
            {
                sourceData.Seek(0, SeekOrigin.Begin);
                using (var result = new MemoryStream())
                {
                    sourceData.CopyTo(result);
                    result.Seek(0, SeekOrigin.Begin);
                    resultArray = result.ToArray();
                }
            }
            return resultArray;
        }

        public CompressedPackageContainer Decompress(string packageName, Stream compressedArchive)
        {
            if (compressedArchive == null)
            {
                throw new ArgumentNullException(nameof(compressedArchive));
            }
            CompressedPackageContainer resultContainer = new CompressedPackageContainer
            {
                Name = packageName
            };
            // leaveOpen true leaves the caller's stream undisposed; parts are added in archive
            // order, and entry.Name drops any folder path.
            using (ZipArchive archive = new ZipArchive(compressedArchive, ZipArchiveMode.Read, true))
            {
                foreach (var part in from ZipArchiveEntry entry in archive.Entries select ReadZipPart(entry))
                {
                    resultContainer.Parts.Add(part);
                }
            }
            return resultContainer;
        }

        internal static CompressedPackagePart ReadZipPart(ZipArchiveEntry entry)
        {
            MemoryStream partStream = new MemoryStream();
            using (Stream entryStream = entry.Open())
            {
                entryStream.CopyTo(partStream);
            }
            if (partStream.CanSeek)
            {
                partStream.Seek(0, SeekOrigin.Begin);
            }
            return new CompressedPackagePart
            {
                Name = entry.Name,
                Content = partStream
            };
        }

        /// <summary>
        /// Each entry is copied out before the wrapping stream is disposed, so the returned parts
        /// remain readable; a null array makes the MemoryStream constructor throw.
        /// </summary>
        public CompressedPackageContainer Decompress(string packageName, byte[] compressedArchive)
        {
            using (Stream stream = new MemoryStream(compressedArchive))
            {
                return Decompress(packageName, stream);
            }
        }
    }
}
