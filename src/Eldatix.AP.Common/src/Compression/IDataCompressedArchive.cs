namespace Eldatix.AP.Common.Compression
{
    using global::System;

    /// <summary>
    /// Wraps one opened archive and must be disposed when done. It is obtained from
    /// IDataCompressor.GetArchive.
    /// </summary>
    public interface IDataCompressedArchive : IDisposable
    {
        /// <summary>
        /// Checks if archive contains an entry with a given name.
        /// </summary>
        /// <param name="name">File name to look for</param>
        /// <returns>True when an entry if found in archive</returns>
        bool ContainsEntry(string name);

        /// <summary>
        /// Decompress all files containded in archive using default IDataCompressor achniecture.
        /// </summary>
        /// <param name="packageName">Name od the package to set</param>
        /// <returns>CompressedPackageContainer class containing all pakage files</returns>
        CompressedPackageContainer Decompress(string packageName);
    }
}
