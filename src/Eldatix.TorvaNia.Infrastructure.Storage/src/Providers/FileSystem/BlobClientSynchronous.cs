/*
 * Serves blob containers as subdirectories of a root directory. The constructor creates the root,
 * a container lookup validates the name and wraps the matching subdirectory, and a listing returns
 * every subdirectory as a container. Each result is a completed task produced synchronously.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem
{
    public sealed class BlobClientSynchronous : ICDBlobClient
    {
        private readonly IDirectoryReference _root;

        public BlobClientSynchronous(IDirectoryReference root)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }

            _root = root;
            // The root is created when the client is built, before any container is requested.
            _root.Create();
        }

        public ICDBlobContainer GetContainerReference(string containerName)
        {
            if (containerName == null)
            {
                throw new ArgumentNullException("containerName");
            }

            CDStorageNameValidator.ValidateContainerName(containerName);

            return new BlobContainerSynchronous(_root.GetSubDirectory(containerName));
        }

        public Task<CDResultSegment<ICDBlobContainer>> ListContainersSegmentedAsync(CDStorageContinuationToken blobContinuationToken, int? maxResults, CancellationToken cancellationToken)
        {
            try
            {
                // The result segment gets a null continuation token, so the whole listing arrives
                // in one segment. It is ordered by Name with the default string comparer, and
                // cancellation is checked per container as the projection is enumerated.
                return Task.FromResult(new CDResultSegment<ICDBlobContainer>(_root.EnumerateDirectories()
                    .OrderBy(x => x.Name)
                    .Select(c => new BlobContainerSynchronous(c), cancellationToken), null));
            }
            catch (Exception ex)
            {
                throw new CDStorageException(ex);
            }
        }
    }
}
