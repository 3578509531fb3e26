using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Storage.Blob
{
    public interface ICDBlobClient
    {
        /// <summary>
        /// Returns a reference to a container that may or may not exist. Sends no request.
        /// </summary>
        ICDBlobContainer GetContainerReference(string containerName);

        Task<CDResultSegment<ICDBlobContainer>> ListContainersSegmentedAsync(CDStorageContinuationToken continuationToken, int? maxResults, CancellationToken cancellationToken);
    }
}
