/*
 * Adapts an Azure storage SDK blob client to the ICDBlobClient abstraction. The constructor parses
 * the connection string once and keeps the resulting client. Container references are name-checked
 * before being wrapped in BlobContainerAzure. Container listing translates continuation tokens in
 * both directions and routes SDK failures through ToCDStorageException.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.Azure {
  public sealed class BlobClientAzure : ICDBlobClient {
    private readonly Microsoft.WindowsAzure.Storage.Blob.CloudBlobClient _cloudBlobClient;

    public BlobClientAzure(string storageConnectionString) {
      // Parse throws on a malformed connection string, so a bad setting fails when the client is
      // constructed rather than on its first request.
      var storageAccount = CloudStorageAccount.Parse(storageConnectionString);
      _cloudBlobClient = storageAccount.CreateCloudBlobClient();
    }

    public ICDBlobContainer GetContainerReference(string containerName) {
      if (containerName == null) {
        throw new ArgumentNullException("containerName");
      }
      
      // Validation runs before the SDK is touched, so an invalid name is rejected here without any
      // call to the service.
      StorageNameValidator.ValidateContainerName(containerName);
      return new BlobContainerAzure(_cloudBlobClient.GetContainerReference(containerName));
    }

    public async Task<CDResultSegment<ICDBlobContainer>> ListContainersSegmentedAsync(CDStorageContinuationToken continuationToken, int? maxResults, CancellationToken cancellationToken) {
      var token = continuationToken.ToAzure();

      // A null prefix means no name filtering, so every container is listed. maxResults and the
      // converted token pass straight through to the SDK.
      var listContainers = await _cloudBlobClient.ListContainersSegmentedAsync(null,
        Microsoft.WindowsAzure.Storage.Blob.ContainerListingDetails.None,
        maxResults,
        token,
        null,
        null,
        cancellationToken)
        .ToCDStorageException<Microsoft.WindowsAzure.Storage.Blob.ContainerResultSegment>();

      return new CDResultSegment<ICDBlobContainer>(listContainers.Results.Select(i => new BlobContainerAzure(i) as ICDBlobContainer),
        listContainers.ContinuationToken.ToCDStorage());
    }
  }
}
