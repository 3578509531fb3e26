/*
 * Tells whether a byte array or a stream starts with the four-byte ZIP signature. It formats the
 * leading bytes as hyphen-separated hex and compares them as a string. The stream overload copies
 * the stream into memory and passes the bytes to the array overload, so both share the same
 * checks. Null input throws ArgumentException, and input shorter than four bytes returns false.
 */
using System;
using System.IO;
using System.Linq;

namespace Eldatix.AP.Common.Compression
{
    public static class ZipChecker
    {
        public static bool IsValidZip(Stream data)
        {
            return CheckSignature(data, 4, "50-4B-03-04");
        }

        public static bool IsValidZip(byte[] data)
        {
            return CheckSignature(data, 4, "50-4B-03-04");
        }

        private static bool CheckSignature(byte[] sourceByteArray, int signatureSize, string expectedSignature)
        {
            if (sourceByteArray == null)
            {
                throw new ArgumentException("Must specify a filepath");
            }
            if (string.IsNullOrEmpty(expectedSignature))
            {
                throw new ArgumentException("Must specify a value for the expected file signature");
            }
            if (sourceByteArray.Length < signatureSize)
            {
                return false;
            }
            // BitConverter.ToString gives uppercase hex pairs joined by hyphens, so four bytes
            // become an eleven-character string in the same format as expectedSignature.
            var actualSignature = BitConverter.ToString(sourceByteArray.Take(signatureSize).ToArray());
            if (actualSignature == expectedSignature)
            {
                return true;
            }
            return false;
        }

        private static bool CheckSignature(Stream sourceStream, int signatureSize, string expectedSignature)
        {
            if (sourceStream == null)
            {
                throw new ArgumentException("Must specify a filepath");
            }
            if (string.IsNullOrEmpty(expectedSignature))
            {
                throw new ArgumentException("Must specify a value for the expected file signature");
            }
            // Non-seekable streams have no Length, so for them the short-input case is left to the
            // array overload's length check.
            if (sourceStream.CanSeek && sourceStream.Length < signatureSize)
            {
                return false;
            }
            using (var memory = new MemoryStream())
            {
                // Rewinding means the check always reads from the start. The stream's position is
                // left moved afterwards, so a caller must reposition a seekable stream before
                // reading it again.
                if (sourceStream.CanSeek)
                {
                    sourceStream.Seek(0, SeekOrigin.Begin);
                }
                sourceStream.CopyTo(memory, signatureSize);
                return CheckSignature(memory.ToArray(), signatureSize, expectedSignature);
            }
        }
    }
}
