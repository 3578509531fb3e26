namespace Eldatix.AP.Common.Compression
{
    using System.IO;

    /// <summary>
    /// In ZipDataCompressor, Compress returns a stream at position 0 that the caller disposes.
    /// Decompress leaves the input stream open, skips nothing, and strips folder paths from part
    /// names. When compressing, parts with null or unreadable content are dropped.
    /// </summary>
    public interface IDataCompressor
    {
        /// <summary>
        /// Compresses package container and returns StreamReader that holds the data.
        /// </summary>
        /// <param name="packageContainer"></param>
        /// <returns>StreamReader containing a compressed <pararef name="packageContainer" /> data.</returns>
        Stream Compress(CompressedPackageContainer packageContainer);

        /// <summary>
        /// Compresses package container and returns byte array that holds the data.
        /// </summary>
        /// <param name="packageContainer"></param>
        /// <returns>byte[] containing a compressed <pararef name="packageContainer" /> data.</returns>
        byte[] CompressToArray(CompressedPackageContainer packageContainer);

        /// <summary>
        /// Decompresses the data into the package container.
        /// </summary>
        /// <param name="packageName">Tha name of the package to decompress.
        /// It will be the name of the container.</param>
        /// <param name="compressedArchive">Stream with compressed data.</param>
        /// <returns>CompressedPackageContainer containing all the archive parts.</returns>
        CompressedPackageContainer Decompress(string packageName, Stream compressedArchive);

        /// <summary>
        /// Decompresses the data into the package container.
        /// </summary>
        /// <param name="packageName">Tha name of the package to decompress.
        /// It will be the name of the container.</param>
        /// <param name="compressedArchive">byte[] with compressed data.</param>
        /// <returns>CompressedPackageContainer containing all the archive parts.</returns>
        CompressedPackageContainer Decompress(string packageName, byte[] compressedArchive);

        /// <summary>
        /// Returns IDataCompressedArchive using defined compression algorithm.
        /// </summary>
        /// <param name="stream">Stream with compressed data.</param>
        /// <returns>IDataCompressedArchive implementation</returns>
        IDataCompressedArchive GetArchive(Stream stream);

        /// <summary>
        /// Returns IDataCompressedArchive using defined compression algorithm.
        /// </summary>
        /// <param name="data">byte[] with compressed data.</param>
        /// <returns>IDataCompressedArchive implementation</returns>
        IDataCompressedArchive GetArchive(byte[] data);
    }
}
