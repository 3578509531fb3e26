/*
 * Maps a root directory to a blob service in which each direct subdirectory of the root is one
 * container. Container references and listings are built as CDBlobContainerFileSystem objects over
 * those subdirectories.
 */
namespace Eldatix.CD.Storage.Blob
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    public sealed class CDBlobClientFileSystem : ICDBlobClient
    {
        private readonly DirectoryInfo _root;

        public CDBlobClientFileSystem(DirectoryInfo root)
        {
            if (root == null) throw new ArgumentNullException(nameof(root));

            _root = root;
            // Create does nothing when the directory already exists, so reusing an existing root
            // is fine.
            _root.Create();
        }

        public ICDBlobContainer GetContainerReference(string containerName)
        {
            if(containerName == null) throw new ArgumentNullException(nameof(containerName));
            // The name is validated before it is joined to the root path. The container directory
            // is not created here.
            CDStorageNameValidator.ValidateContainerName(containerName);

            return new CDBlobContainerFileSystem(new DirectoryInfo(Path.Combine(_root.FullName, containerName)));
        }

        public Task<CDResultSegment<ICDBlobContainer>> ListContainersSegmentedAsync(CDStorageContinuationToken blobContinuationToken, int? maxResults, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // Every subdirectory is returned, ordered by name, in a single segment whose
                // continuation token is null.
                return Task.FromResult(
                    new CDResultSegment<ICDBlobContainer>(_root.GetDirectories().OrderBy(x => x.Name).Select(c => new CDBlobContainerFileSystem(c), cancellationToken), null)
                );
            }
            catch (Exception x) { throw new CDStorageException(x); }
        }
    }
}
