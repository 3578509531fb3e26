/*
 * Reads files from Azure Blob Storage through a BlobServiceClient, treating each container as a
 * folder of files. Download fetches one blob fully into memory, and List returns the names of all
 * blobs in a container.
 */
#nullable enable

using System;
using System.Linq;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;

namespace Eldatix.TorvaNia.IdentityServer.Services.Storage;

internal sealed class CloudBlobStorageClient : IStorageClient
{
    private readonly BlobServiceClient _blobServiceClient;

    public CloudBlobStorageClient(BlobServiceClient cloudBlobClient)
    {
        _blobServiceClient = cloudBlobClient ?? throw new ArgumentNullException(nameof(cloudBlobClient));
    }

    public async Task<Stream> Download(string fileName, string containerName, bool blockBlob = true, CancellationToken cancellationToken = default)
    {
        var client = _blobServiceClient.GetBlobContainerClient(containerName);

        // blockBlob selects a block or an append blob client; both download through the shared
        // BlobBaseClient API.
        BlobBaseClient blobClient = blockBlob ? client.GetBlockBlobClient(fileName) : client.GetAppendBlobClient(fileName);

        var memoryStream = new MemoryStream();

        // The whole blob is buffered in memory, then the position is rewound so the caller reads
        // from the start.
        await blobClient.DownloadToAsync(memoryStream, cancellationToken: cancellationToken);

        memoryStream.Position = 0;

        return memoryStream;
    }

    public async Task<string[]> List(string containerName, CancellationToken cancellationToken)
    {
        var client = _blobServiceClient.GetBlobContainerClient(containerName);

        // Names come back in whatever order the bag yields them, which need not match the listing
        // order.
        var list = new System.Collections.Concurrent.ConcurrentBag<string>();

        await foreach (var item in client.GetBlobsAsync(cancellationToken: default))
        {
            list.Add(item.Name);
        }

        return list.ToArray();
    }
}
