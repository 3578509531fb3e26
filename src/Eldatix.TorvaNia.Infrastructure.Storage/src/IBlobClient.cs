using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.Storage
{
    /// <summary>
    /// Blob storage of a module (implemented by BlobClient on Azure and StorageClient on any CD
    /// storage provider).
    /// </summary>
    public interface IBlobClient
    {
        void UploadText(string blobName, string containerName, string data);

        string DownloadText(string blobName, string containerName);

        Task<string> DownloadTextAsync(string blobName, string containerName);

        void UploadBytes(string blobName, string containerName, byte[] data);

        void UploadBytes(string blobFolder, string blobName, string containerName, byte[] data);

        byte[] DownloadBytes(string blobFolder, string blobName, string containerName);

        byte[] DownloadBytes(string blobName, string containerName);

        Task<Stream> GetStreamAsync(string blobName, string containerName, bool createContainerIfNotExist = true);

        Task<Stream> GetUploadStreamAsync(string blobName, string containerName, bool createContainerIfNotExist = true);

        Task<BlobDownloadModel> DownloadToStream(string blobName, string containerName, bool checkBlobName = true, CancellationToken cancelToken = default);

        Task UploadStreamAsync(string blobName, string containerName, Stream data, CancellationToken cancelToken = default);

        Task<BlobInfo[]> ListAllBlobsAsync(string containerName, string prefix, CancellationToken cancellationToken = default);

        BlobInfo[] ListAllBlobs(string containerName, string prefix, CancellationToken cancelToken = default);

        Task<bool> DeleteBlobAsync(string blobName, string containerName, bool createContainerIfNotExists = true);

        void DeleteBlob(string blobName, string containerName);

        void CleanBlobs(string containerName);

        void DeleteBlobsLastModifiedBefore(string containerName, DateTimeOffset deleteOlderThan);

        string SanitizeBlobName(string name);
    }
}
