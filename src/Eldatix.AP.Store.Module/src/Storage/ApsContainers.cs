/*
 * Resolves the blob containers the store uses: metadata, installer and installer metadata in the
 * "APS" account, and packages in the "InstalledNugets" account. Any container that does not exist
 * yet is created when the object is constructed. Callers receive BlobRef values that pair the
 * account name and container name with a blob reference, so they know which account each blob came
 * from.
 */
namespace Eldatix.AP.Store.Module.Storage
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CD.Manager.Common.Helpers;
    using CD.Storage.Blob;
    using CD.Storage.Client.Extensions;
    using Eldatix.CD.Storage;
    using RESTServer.Infrastructure.CDStorage;

    public class ApsContainers
    {
        private const string ApsAccountName = "APS";
        private const string NupkgsAccountName = "InstalledNugets";
        /// <summary>
        /// The installer blob's name, which with ".json" appended also names its metadata blob.
        /// </summary>
        private const string InstallerName = "CD.Installer.exe";

        private readonly ICDBlobContainer _metadata;
        private readonly ICDBlobContainer _installerMetadata;
        private readonly ICDBlobContainer _installer;
        private readonly ICDBlobContainer _nupkgs;

        public ApsContainers(ICDStorageManager cdStorageManager)
        {
            var apsClient = cdStorageManager.GetAccount(ApsAccountName).CreateBlobClient();
            var nugetsClient = cdStorageManager.GetAccount(NupkgsAccountName).CreateBlobClient();

            _metadata = apsClient.GetContainerReference("aps");
            _installer = apsClient.GetContainerReference("installer");
            _installerMetadata = apsClient.GetContainerReference("installermetadata");
            // The packages container is named after the platform packages folder, lower-cased with
            // the invariant culture so that the name does not depend on casing or the current
            // culture.
            _nupkgs = nugetsClient.GetContainerReference(PlatformFoldersHelper.GetFolderName(PlatformFolders.Packages).ToLowerInvariant());

            // The constructor blocks until all four containers exist. A storage failure surfaces
            // here as an AggregateException thrown by Wait.
            CreateIfNotExists().Wait();
        }

        /// <summary>
        /// The containers are created one after another, and a failure stops the ones after it from
        /// being created.
        /// </summary>
        private async Task CreateIfNotExists()
        {
            await _metadata.CreateIfNotExistsAsync();
            await _installer.CreateIfNotExistsAsync();
            await _installerMetadata.CreateIfNotExistsAsync();
            await _nupkgs.CreateIfNotExistsAsync();
        }

        public BlobRef GetMetadataBlobRef(string name)
        {
            // Only a reference is built; the named blob may not exist yet.
            return new BlobRef(ApsAccountName, _metadata.Name, _metadata.GetBlobReference(name));
        }

        public async Task<List<BlobRef>> GetMetadataBlobRefsAsync(string prefix, CancellationToken cancellationToken)
        {
            // Lists the metadata blobs whose names start with prefix and tags each one with the
            // APS account name.
            return (await _metadata.ListBlobsAsync(cancellationToken, prefix: prefix)).Select(i => new BlobRef(ApsAccountName, _metadata.Name, i)).ToList();
        }

        public BlobRef GetInstallerBlobRef()
        {
            return new BlobRef(ApsAccountName, _installer.Name, _installer.GetBlobReference(InstallerName));
        }

        public BlobRef GetInstallerMetadataBlobRef()
        {
            // For example, the metadata blob for the installer is named "CD.Installer.exe.json".
            return new BlobRef(ApsAccountName, _installerMetadata.Name, _installerMetadata.GetBlobReference($"{InstallerName}.json"));
        }

        public BlobRef GetNupkgsBlobRef(string name)
        {
            // Package blobs carry the "InstalledNugets" account name, not "APS", because their
            // container belongs to the other account.
            return new BlobRef(NupkgsAccountName, _nupkgs.Name, _nupkgs.GetBlobReference(name));
        }

        public async Task<List<BlobRef>> GetNupkgsBlobRefsAsync(CancellationToken cancellationToken)
        {
            // Lists the whole packages container, with no prefix filter.
            return (await _nupkgs.ListBlobsAsync(cancellationToken)).Select(i => new BlobRef(NupkgsAccountName, _nupkgs.Name, i)).ToList();
        }
    }
}
