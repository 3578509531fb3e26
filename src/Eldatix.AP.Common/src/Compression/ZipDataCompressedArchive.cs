/*
 * Opens a ZIP archive read-only and turns its entries into a CompressedPackageContainer. The
 * archive comes either from a caller's stream or from a byte array wrapped in this class's own
 * MemoryStream. The archive is created with leaveOpen set to true, so disposing it never closes a
 * caller's stream; only the internally made MemoryStream is disposed here.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Eldatix.AP.Common.Compression
{
    public class ZipDataCompressedArchive : Disposable, IDataCompressedArchive
    {
        private readonly ZipArchive zipFile;
        MemoryStream stream;

        public ZipDataCompressedArchive(Stream stream)
        {
            zipFile = new ZipArchive(stream, ZipArchiveMode.Read, true);
        }

        public ZipDataCompressedArchive(byte[] data)
        {
            stream = new MemoryStream(data);
            zipFile = new ZipArchive(stream, ZipArchiveMode.Read, true);
        }

        public bool ContainsEntry(string name)
        {
            // ZipArchiveEntry.Name is the file name without its folder path, so an entry with that
            // name in any folder counts as a match.
            return zipFile.Entries.Any(x => x.Name == name);
        }

        public CompressedPackageContainer Decompress(string packageName)
        {
            var package = new CompressedPackageContainer()
            {
                Name = packageName
            };

            foreach (var entry in zipFile.Entries.Select(ZipDataCompressor.ReadZipPart))
            {
                package.Parts.Add(entry);
            }

            return package;
        }

        protected override void DisposeManagedResources()
        {
            if (stream != null)
            {
                stream.Dispose();
            }

            zipFile.Dispose();
            base.DisposeManagedResources();
        }
    }
}
