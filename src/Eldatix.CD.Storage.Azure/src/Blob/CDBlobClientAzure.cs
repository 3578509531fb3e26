using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using AzureCloudStorageAccount = Microsoft.WindowsAzure.Storage.CloudStorageAccount;
using AzureCloudBlobClient = Microsoft.WindowsAzure.Storage.Blob.CloudBlobClient;

namespace Eldatix.CD.Storage.Blob
{
    /// <summary>
    /// Implementation wrapping Azure CloudBlobClient
    /// </summary>
    public sealed class CDBlobClientAzure : ICDBlobClient
    {
        private readonly AzureCloudBlobClient _cloudBlobClient;

        /// <summary>
        /// Create a CDBlobClient using the "storageConnectionString" constructor parameter as a connection string for Azure
        /// Storage
        /// </summary>
        /// <param name="storageConnectionString"></param>
        public CDBlobClientAzure(string storageConnectionString)
        {
            //Create a cloudBlobClient and then store it in _cloudBlobClient
            AzureCloudStorageAccount storageAccount = AzureCloudStorageAccount.Parse(storageConnectionString);
            // Parse throws for a malformed connection string, so an invalid string from
            // CDStorageAccountAzure fails here.
            _cloudBlobClient = storageAccount.CreateCloudBlobClient();
        }

        /// <summary>
        /// Create a container reference with the name "containerName".
        /// </summary>
        /// <param name="containerName"></param>
        /// <returns><see cref="CDBlobContainerAzure"/></returns>
        public ICDBlobContainer GetContainerReference(string containerName)
        {
            if(containerName == null)
                throw new ArgumentNullException(nameof(containerName));

            // Validated locally before any reference exists. GetContainerReference itself sends no
            // request, so a bad name fails here rather than on the first call.
            CDStorageNameValidator.ValidateContainerName(containerName);
            return new CDBlobContainerAzure(_cloudBlobClient.GetContainerReference(containerName));
        }

        /// <summary>
        /// Returns a list of Azure BlobContainers as a CDblobContainers
        /// </summary>
        /// <param name="continuationToken"></param>
        /// <param name="maxResults"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<CDResultSegment<ICDBlobContainer>> ListContainersSegmentedAsync(CDStorageContinuationToken continuationToken, int? maxResults, CancellationToken cancellationToken)
        {
            // A null token starts at the first page.
            var azureContinuationToken = continuationToken.ToAzure();
            // A null prefix lists every container, with no metadata. A null maxResults leaves the
            // page size to the service.
            var azureResult = await _cloudBlobClient.ListContainersSegmentedAsync(null, ContainerListingDetails.None, maxResults, azureContinuationToken, null, null, cancellationToken).ToCDStorageException();
            // Select is deferred, so wrappers are created as the results are enumerated. A null
            // returned token marks the last page.
            return new CDResultSegment<ICDBlobContainer>(
                azureResult.Results.Select(i => new CDBlobContainerAzure(i)), 
                azureResult.ContinuationToken.ToCDStorage());
        }
    }
}
