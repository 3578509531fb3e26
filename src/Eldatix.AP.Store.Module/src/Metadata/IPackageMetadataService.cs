/*
 * Contract behind both controllers. It queries package metadata as a full list, as the latest
 * applications, as every version of an id, as one id and version, or by file name. It reacts to
 * package blobs being added or deleted, switches publishing on or off, and returns application and
 * module manifests by id and version.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Deployment.Contract.Module;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.AP.Store.Module.Metadata
{
    public interface IPackageMetadataService
    {
        Task<List<IPackageMetadata>> GetPackageMetadataAsync(CancellationToken cancellationToken);

        Task<List<IPackageMetadata>> GetPackageMetadataOfLatestApplicationsAsync(
            CancellationToken cancellationToken);

        /// <summary>
        /// DoFindAsync filters this list by version range and takes the highest match. An empty
        /// list is treated as not found.
        /// </summary>
        Task<List<IPackageMetadata>> GetPackageMetadataAsync(string id, CancellationToken cancellationToken);

        Task<IPackageMetadata> GetPackageMetadataAsync(string id, string version, CancellationToken cancellationToken);

        /// <summary>
        /// A null result makes the controllers return 404, and makes PackageController skip
        /// download tracking.
        /// </summary>
        Task<IPackageMetadata> GetPackageMetadataByFileNameAsync(string fileName, CancellationToken cancellationToken);

        Task OnPackageBlobAddedAsync(ICDBlob packageBlob, CancellationToken cancellationToken);

        Task OnPackageBlobDeletedAsync(ICDBlob packageBlob, CancellationToken cancellationToken);

        /// <summary>
        /// True publishes and false unpublishes. The controllers only pass metadata they have
        /// already fetched and checked for null.
        /// </summary>
        Task PublishPackageMetadataAsync(IPackageMetadata packageMetadata, bool publish,
            CancellationToken cancellationToken);

        Task<ApplicationManifest> GetApplicationManifestAsync(
            string id,
            string version,
            CancellationToken cancellationToken);

        Task<ModuleManifest> GetModuleManifestAsync(string id, string version, CancellationToken cancellationToken);
    }
}
