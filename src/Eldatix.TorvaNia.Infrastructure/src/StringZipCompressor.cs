/*
 * Turns a string into Base64 text made of a 4-byte length prefix and its GZip-compressed UTF-8
 * bytes, and back. CompressString writes the uncompressed UTF-8 byte count into the prefix;
 * DecompressString reads that count to size its output buffer, then decompresses the bytes after
 * the prefix.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class StringZipCompressor
    {
        public static string CompressString(string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            var memoryStream = new MemoryStream();
            // leaveOpen is true so the memory stream survives disposing the GZip stream, and that
            // disposal must come before reading, since it flushes the last compressed block and
            // the GZip footer.
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gZipStream.Write(buffer, 0, buffer.Length);
            }

            memoryStream.Position = 0;

            var compressedData = new byte[memoryStream.Length];
            if (memoryStream.Read(compressedData, 0, compressedData.Length) == 0)
                throw new InvalidOperationException();

            // Bytes 0 to 3 hold the original byte count in BitConverter's machine byte order and
            // the compressed data starts at byte 4; for "abc" the prefix is the Int32 3.
            var gZipBuffer = new byte[compressedData.Length + 4];
            Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);

            return Convert.ToBase64String(gZipBuffer);
        }

        public static string DecompressString(string compressedText)
        {
            byte[] gZipBuffer = Convert.FromBase64String(compressedText);
            using (var memoryStream = new MemoryStream())
            {
                // The prefix alone sets the output size: a prefix larger than the real text leaves
                // trailing zero characters, and a smaller one cuts the string short.
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                var buffer = new byte[dataLength];

                memoryStream.Position = 0;
                using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    // An empty original string has a zero-length buffer, so nothing is read and
                    // this throws.
                    int totalRead = 0, read;
                    // GZipStream.Read may return fewer bytes than asked for, so the loop keeps
                    // reading until the buffer is full or the stream ends.
                    while (totalRead < buffer.Length &&
                           (read = gZipStream.Read(buffer, totalRead, buffer.Length - totalRead)) > 0)
                        totalRead += read;
                    if (totalRead == 0)
                        throw new InvalidOperationException();
                }

                return Encoding.UTF8.GetString(buffer);
            }
        }
    }
}
